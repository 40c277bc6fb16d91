/*
 * Empty marker attribute for fields, deriving from Unity's PropertyAttribute so the editor can
 * recognise tagged fields.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class ConversationPathAttribute : PropertyAttribute
{
    #region Constructors
    public ConversationPathAttribute()
    {
    }
    #endregion
}
