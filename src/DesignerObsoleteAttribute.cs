/*
 * Property attribute for classes or fields that keeps the constructor's message in the read-only
 * Message field.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
public sealed class DesignerObsoleteAttribute : PropertyAttribute {
  public readonly string Message;

  public DesignerObsoleteAttribute(string message) {
    this.Message = message;
  }
}
