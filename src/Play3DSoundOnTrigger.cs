/*
 * Logs each trigger entry. When the entering collider is tagged Player, it also plays the
 * "beehive-idle" sound in 3D at this object's transform.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Play3DSoundOnTrigger : MonoBehaviour 
{
    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Entered");

        if (other.CompareTag("Player")) 
        {
            MasterAudio.PlaySound3DAtTransform("beehive-idle", this.transform);
            Debug.Log("Played");
        } 
    }
}
