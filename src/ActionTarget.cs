/*
 * Declares an empty serializable class with no fields or behavior of its own.
 */
using UnityEngine;

[System.Serializable]
public class ActionTarget
{
}
