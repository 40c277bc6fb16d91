/*
 * Renders one affliction line. It shows a bullet, the affliction's icon as a sprite tag when the
 * atlas has it, and the affliction's name, colored when the effect is suspended. When the
 * affliction type hard-counters another type, it adds a counter icon and that type's icon, plus
 * its name in advanced mode. The advanced-mode parent is found once in OnyxAwake, and
 * HasAdvancedContent reports whether this line would differ in advanced mode.
 */
using System;
using System.IO;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(TextMeshPro))]
    public class UIStatusEffectAfflictionLabel : OnyxBehavior, IAdvancedModeContent
    {
        public bool HasAdvancedContent { get; private set; }

        private TextMeshPro m_label;

        private IAdvancedModeCapable m_advancedModeParent;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_advancedModeParent = GetComponentInParent<IAdvancedModeCapable>();
        }

        public void Load(StatusEffectInstance instance)
        {
            // Fetched on the first Load and reused afterwards.
            if (m_label == null)
                m_label = GetComponent<TextMeshPro>();

            Game.GameData.AfflictionComponent affliction = instance.AfflictionComponent;

            // Only afflictions can be loaded; any other status effect throws ArgumentException.
            if (affliction == null)
                throw new ArgumentException("Status Effect is not an affliction.", "instance");

            m_label.text = '•' + " " + GetAfflictionString(affliction) + " " + GetStatusEffectString(instance);
            if (!affliction.AfflictionType.HardCountersType.IsNullOrEmpty())
            {
                m_label.text += " " + TextTagging.CreateSpriteTag("Tooltip_counterIcon") + " "
                                + GetAfflictionTypeString(affliction.AfflictionType.HardCountersType);
            }

            HasAdvancedContent = affliction.AfflictionType.HasAdvancedMode;
        }

        private static string GetAfflictionString(Game.GameData.AfflictionComponent affliction)
        {
            // Icons missing from the atlas give no tag at all. The tag uses the bare file name,
            // e.g. a path "Icons/stun.png" becomes "stun".
            if (UIAtlasManager.Instance.GameSystemIcons.Contains(affliction.Icon))
            {
                return TextTagging.CreateSpriteTag(Path.GetFileNameWithoutExtension(affliction.Icon));
            }
            else
            {
                return string.Empty;
            }
        }

        private static string GetStatusEffectString(StatusEffectInstance instance)
        {
            string result = instance.AfflictionComponent.GetName();
            if (instance.IsSuspended)
            {
                result = TextTagging.ColorizeText(result, UIGlobalColor.Instance.SuppressedEffect);
            }
            return result;
        }

        string GetAfflictionTypeString(Game.GameData.AfflictionTypeGameData affliction)
        {
            // The mode is read when Load runs, so the text does not follow a later mode change
            // until Load is called again.
            if (m_advancedModeParent != null && m_advancedModeParent.IsAdvancedMode)
            {
                return TextTagging.CreateSpriteTag(Path.GetFileNameWithoutExtension(affliction.Icon)) + " " + affliction.GetName();
            }
            else
            {
                return TextTagging.CreateSpriteTag(Path.GetFileNameWithoutExtension(affliction.Icon));
            }
        }
    }
}
