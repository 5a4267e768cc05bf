/*
 * Derives from BaseNPC and adds only an empty Start method.
 */
using UnityEngine;

public class ProjectileNPC : BaseNPC 
{
	void Start () 
    {

	}
}
