/*
 * Produces display text for an ability's target, drawn either from GUI string-table entries or
 * from literal override strings. GetText(TargetType) combines the requested target type with the
 * instance's layer type and picks one of three outputs: the standalone pattern filled with the
 * target description, a fixed self-target string, or the qualified pattern. Any other case falls
 * back to the plain standalone text. An ExtraFormatParameter is rendered recursively as the second
 * pattern argument, and AdditionalFormatCall, when set, wraps the final text as its {0}.
 */
namespace Game
{
    using Game.GameData;
    using Onyx;

    public class FormattableTarget
    {
        /// <summary>
        /// Nested target, rendered with the same layered target type and passed as argument {1}; an
        /// empty string is used when it is null.
        /// </summary>
        public FormattableTarget ExtraFormatParameter;
        /// <summary>
        /// Optional outer pattern; ApplyAdditionalFormat inserts the finished text as its {0}.
        /// </summary>
        public string AdditionalFormatCall;
        private readonly DatabaseString m_Standalone;
        private readonly DatabaseString m_Qualified;
        /// <summary>
        /// Literal texts that, when non-empty, take precedence over the string-table entries.
        /// </summary>
        private readonly string m_StandaloneOverride;
        private readonly string m_QualifiedOverride;
        private readonly TargetType m_LayerType;

        /// <summary>
        /// Shallow copy: ExtraFormatParameter and the string-table objects are shared with other,
        /// not cloned.
        /// </summary>
        public FormattableTarget(FormattableTarget other)
        {
            this.m_Standalone = other.m_Standalone;
            this.m_Qualified = other.m_Qualified;
            this.m_StandaloneOverride = other.m_StandaloneOverride;
            this.m_QualifiedOverride = other.m_QualifiedOverride;
            this.m_LayerType = other.m_LayerType;
            this.ExtraFormatParameter = other.ExtraFormatParameter;
            this.AdditionalFormatCall = other.AdditionalFormatCall;
        }

        /// <summary>
        /// A qualified ID of -1 is stored as well, so HasQualifiedString then depends on whether
        /// that GUIDatabaseString reports IsValidString.
        /// </summary>
        public FormattableTarget(int standalone) : this(standalone, -1)
        {
        }

        public FormattableTarget(int standalone, int qualified) : this(standalone, qualified, TargetType.All)
        {
        }

        public FormattableTarget(int standalone, int qualified, TargetType layerType)
        {
            this.m_Standalone = new GUIDatabaseString(standalone);
            this.m_Qualified = new GUIDatabaseString(qualified);
            this.m_LayerType = layerType;
        }

        /// <summary>
        /// Leaves m_Qualified null, so HasQualifiedString is false and GetText(TargetType) falls
        /// back to the standalone text wherever the qualified pattern would be used.
        /// </summary>
        public FormattableTarget(int standalone, TargetType layerType)
        {
            this.m_Standalone = new GUIDatabaseString(standalone);
            this.m_LayerType = layerType;
        }

        public FormattableTarget(DatabaseString standalone, TargetType layerType)
        {
            this.m_Standalone = standalone;
            this.m_LayerType = layerType;
        }

        public FormattableTarget(string standalone, string qualified)
        {
            this.m_StandaloneOverride = standalone;
            this.m_QualifiedOverride = qualified;
        }

        private string ApplyAdditionalFormat(string str)
        {
            if (!string.IsNullOrEmpty(this.AdditionalFormatCall))
            {
                return StringUtility.Format(this.AdditionalFormatCall, new object[] { str });
            }
            return str;
        }

        public string GetText() => 
            this.ApplyAdditionalFormat(this.StandaloneString);

        public string GetText(TargetType targetType)
        {
            string str;
            targetType = TargetTypeUtils.LayerTargetTypes(targetType, this.m_LayerType);
            if (TargetTypeUtils.ValidTargetAny(targetType))
            {
                str = StringUtility.Format(this.StandaloneString, new object[] { TargetTypeUtils.GetValidTargetString(targetType), (this.ExtraFormatParameter == null) ? string.Empty : this.ExtraFormatParameter.GetText(targetType) });
            }
            else if (TargetTypeUtils.ValidTargetSelf(targetType))
            {
                str = GuiStringTable.GetText(0x649);
            }
            else
            {
                // Returns early because GetText() already applies AdditionalFormatCall; falling
                // through to the last line would wrap the text twice.
                if (!this.HasQualifiedString || TargetTypeUtils.ValidTargetNone(targetType))
                {
                    return this.GetText();
                }
                str = StringUtility.Format(this.QualifiedString, new object[] { TargetTypeUtils.GetValidTargetString(targetType), (this.ExtraFormatParameter == null) ? string.Empty : this.ExtraFormatParameter.GetText(targetType) });
            }
            return this.ApplyAdditionalFormat(str);
        }

        public bool HasQualifiedString =>
            (!string.IsNullOrEmpty(this.m_QualifiedOverride) || ((this.m_Qualified != null) && this.m_Qualified.IsValidString));

        /// <summary>
        /// With no qualified string this yields the standalone text, so callers always get a
        /// pattern.
        /// </summary>
        public string QualifiedString =>
            (this.HasQualifiedString ? (string.IsNullOrEmpty(this.m_QualifiedOverride) ? this.m_Qualified.GetText() : this.m_QualifiedOverride) : this.StandaloneString);

        public string StandaloneString =>
            (string.IsNullOrEmpty(this.m_StandaloneOverride) ? this.m_Standalone.GetText() : this.m_StandaloneOverride);

        public static implicit operator string(FormattableTarget target) => 
            target.GetText();
    }
}
