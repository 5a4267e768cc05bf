/*
 * Draws a tiny green sphere (radius 0.01) at this object's position in the editor Scene view.
 */
using UnityEngine;

public class JointHookGizmo : MonoBehaviour 
{
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(transform.position,0.01f);
	}
}
