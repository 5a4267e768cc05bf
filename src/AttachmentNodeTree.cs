/*
 * A MonoBehaviour holding a serializable list of named transforms, each tagged with a type.
 * GetAttachmentPoint returns the first entry whose type matches, or null when none does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AttachmentNodeEnum
{
    NONE
}

[Serializable]
public class AttachmentNode
{
	public string Name;
	public AttachmentNodeEnum Type;
	public Transform Point;
}

public class AttachmentNodeTree : MonoBehaviour
{
	public List<AttachmentNode> Points = new List<AttachmentNode>();

	public AttachmentNode GetAttachmentPoint(AttachmentNodeEnum type)
	{
		// List.Find scans in list order, so if two entries share a type, the earlier one is
		// returned.
		return Points.Find(p => p.Type == type);
	}
}
