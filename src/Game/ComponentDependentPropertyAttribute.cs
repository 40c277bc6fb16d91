using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Indicates that the field this attribute has been placed on is only relevant if particular components exist on the same object.
    ///     All component types specified in this attribute must be present on the object for the field to be emphasized in the inspector.
    /// Using 'hide' as well, will attempt to hid the field from the inspector if the conditions to display it are not met.
    /// This will only affect the inspector display of a component, not the component itself and a script can still attempt to use
    ///     this information.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ComponentDependentPropertyAttribute : PropertyAttribute
    {
        // The type of component that needs to exist on the object to get enabled.
        public readonly Type ComponentType;

        public readonly bool Hide;

        public ComponentDependentPropertyAttribute(Type componentType, bool hide = false)
        {
            this.ComponentType = componentType;
            this.Hide = hide;
        }
    }
}
