/*
 * Describes what a component does, for the editor's inspector; the game itself never reads it.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class ClassTooltipAttribute : Attribute {
    public readonly string Tooltip;

    public ClassTooltipAttribute(string tooltip) {
        Tooltip = tooltip;
    }
}
