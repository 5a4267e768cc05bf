/*
 * An empty MonoBehaviour base with no fields or behaviour of its own.
 */
using UnityEngine;

public class BaseNPC : MonoBehaviour
{
}
