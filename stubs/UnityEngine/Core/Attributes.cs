// Stand-in for the engine's script attributes (UnityEngine.SerializeField, Tooltip, Range, RequireComponent, ...).
using System;
namespace UnityEngine {
public sealed class SerializeField : Attribute { }
public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)] public abstract class PropertyAttribute : Attribute { }
public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
public class TextAreaAttribute : PropertyAttribute { public readonly int minLines, maxLines; public TextAreaAttribute() { minLines = 3; maxLines = 3; } public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; } }
public sealed class ColorUsageAttribute : PropertyAttribute { public readonly bool showAlpha; public ColorUsageAttribute(bool showAlpha) { this.showAlpha = showAlpha; } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute {
  public Type m_Type0, m_Type1, m_Type2;
  public RequireComponent(Type t) { m_Type0 = t; } public RequireComponent(Type t, Type t1) : this(t) { m_Type1 = t1; } public RequireComponent(Type t, Type t1, Type t2) : this(t, t1) { m_Type2 = t2; } }
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public readonly string componentMenu; public AddComponentMenu(string menuName) { componentMenu = menuName; } }
/// <summary>
/// Empty in this stub, whereas Unity's CreateAssetMenuAttribute carries fileName, menuName and
/// order properties that asset menus read.
/// </summary>
[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute {
  public RuntimeInitializeLoadType loadType { get; }
  /// <summary>
  /// Only the parameterless constructor exists here, so loadType is always AfterSceneLoad; Unity
  /// also has a constructor that takes a RuntimeInitializeLoadType.
  /// </summary>
  public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; } }
public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
}
namespace UnityEngine.Serialization {
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class FormerlySerializedAsAttribute : Attribute { public string oldName { get; } public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; } }
}
