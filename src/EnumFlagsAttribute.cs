/*
 * Field-only Unity property attribute with no data, used only as a marker.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class EnumFlagsAttribute : PropertyAttribute {
  public EnumFlagsAttribute() {}
}
