/*
 * Draws a small white sphere (radius 0.05) at this object's position in the editor Scene view.
 */
using UnityEngine;

public class GizmoBarrel : MonoBehaviour 
{
	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawSphere(transform.position,0.05f);
	}
}
