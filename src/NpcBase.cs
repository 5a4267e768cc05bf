/*
 * Registers itself with GameManager.gameManager._npcBase in Awake and holds a reference to a
 * chaser.
 */
using UnityEngine;

public class NpcBase : MonoBehaviour 
{
    public TailCharacter chaser;

    void Awake() 
    {
        GameManager.gameManager._npcBase = this;
    }

    void Start () 
    {
	}
}
