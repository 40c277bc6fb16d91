/*
 * Field-only Unity property attribute that keeps the Type passed to its constructor in
 * AllowedType.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class AssetByNameAttribute : PropertyAttribute {
  public readonly Type AllowedType;

  public AssetByNameAttribute(Type type) {
    this.AllowedType = type;
  }
}
