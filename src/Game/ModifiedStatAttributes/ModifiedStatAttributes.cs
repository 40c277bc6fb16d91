/*
 * Declares thirteen attributes that may be placed only on fields. Eleven are empty markers whose
 * only information is whether a field carries them. ValueUsageAttribute stores a UsageType, and
 * DisplayStringAttribute stores a Gui string-table entry.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;

namespace Game.ModifiedStatAttributes
{
    /// <summary>
    /// Has no state, so attaching it to a field is all it records; AttributeUsage makes the
    /// compiler reject it on anything but a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesDmgTypeParamAttribute : Attribute
    {
        public UsesDmgTypeParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesExtraValueParamAttribute : Attribute
    {
        public UsesExtraValueParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesTrapParamAttribute : Attribute
    {
        public UsesTrapParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesEquippableParamAttribute : Attribute
    {
        public UsesEquippableParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesConsumableParamAttribute : Attribute
    {
        public UsesConsumableParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesAttackParamAttribute : Attribute
    {
        public UsesAttackParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesAfflictionParamAttribute : Attribute
    {
        public UsesAfflictionParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesRaceParamAttribute : Attribute
    {
        public UsesRaceParamAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UsesKeywordParamAttribute : Attribute
    {
        public UsesKeywordParamAttribute()
        { }
    }

    /// <summary>
    /// This is the first attribute here whose constructor argument is kept for later reading.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ValueUsageAttribute : Attribute
    {
        /// <summary>
        /// Usage only returns this field, and the field is public too, so both always read the same
        /// value.
        /// </summary>
        public UsageType m_Usage;
        public ValueUsageAttribute(UsageType usage)
        {
            m_Usage = usage;
        }
        public UsageType Usage { get { return m_Usage; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NotRevokedAttribute : Attribute
    {
        public NotRevokedAttribute()
        {}
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class IgnoresValueAttribute : Attribute
    {
        public IgnoresValueAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DisplayStringAttribute : Attribute
    {
        /// <summary>
        /// Always refers to the Gui string table; the attribute argument supplies only the id
        /// within it.
        /// </summary>
        public DatabaseString String;
        public DisplayStringAttribute(int id)
        {
            String = new DatabaseString(StringTableType.Gui, id);
        }
    }

}//namespace Game.ModifiedStatAttributes
