/*
 * Shows one status-effect bundle as a name line plus a list of affliction labels. Load stores the
 * bundle and fills the populator with one UIStatusEffectAfflictionLabel per affliction whose name
 * differs from the bundle's. It hides the list when it is empty and sets the icon. RefreshDynamic
 * rebuilds the name text with the remaining duration and counter keywords. It runs every update
 * while ShowDuration is set, so the time counts down. HasAdvancedContent gathers whether any label
 * or keyword would change in advanced mode.
 */
using GuiDataStringIds = Game.GuiStrings;
using Game.GameData;
using Onyx;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIStatusEffectBundleLine : OnyxBehavior, IAdvancedModeContent
    {
        public bool HasAdvancedContent { get; private set; }

        [Tooltip("Display the duration of the bundle?")]
        public bool ShowDuration = true;

        [SerializeField]
        private UIPopulator m_afflictionPopulator;

        [SerializeField]
        private UISprite m_icon;

        [SerializeField]
        private TextMeshPro m_nameLabel;

        public Color DurationColor;

        /// <summary>
        /// Built from DurationColor in OnyxAwake and again on inspector edits during play, so the
        /// per-frame refresh only concatenates it.
        /// </summary>
        private string m_durationColorTag;

        private StatusEffectBundle m_bundle;

        private IAdvancedModeCapable m_advancedModeParent;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_advancedModeParent = GetComponentInParent<IAdvancedModeCapable>();
            CacheColorTags();
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();

            // Edits made outside play mode are picked up by OnyxAwake when play starts.
            if (Application.isPlaying)
            {
                CacheColorTags();
            }
        }

        private void CacheColorTags()
        {
            m_durationColorTag = TextTagging.CreateColorTag(DurationColor);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (ShowDuration)
            {
                RefreshDynamic();
            }
        }

        private void RefreshDynamic()
        {
            // A null or empty bundle leaves the label text and color unchanged.
            if (m_bundle != null && !m_bundle.IsEmpty)
            {
                string newName = IDisplayNameUtilities.GetName(m_bundle);

                if (ShowDuration)
                {
                    float durationLeft = m_bundle.GetMaxDurationLeft(StatusEffectFormatMode.PartyBar, true);
                    // Example: 12 seconds left appends the SBDuration text inside the cached color
                    // tag and a closing tag; 0 or less appends nothing.
                    if (durationLeft > 0)
                    {
                        newName += m_durationColorTag + GuiStringTable.Format(GuiDataStringIds.SBDuration, GuiStringTable.CombatTime(durationLeft)) + "</color>";
                    }
                }

                // Keywords that oppose the bundle's own keywords, limited to those with a name or
                // icon, go on a second line after a counter icon, joined by commas.
                var relatedKeywords = AbilitySettingsGameData.Instance.GetOpposingKeywords(m_bundle.GetKeywords()).Where(KeywordGameData.HasNameOrIconLambda);
                if (relatedKeywords.Any())
                {
                    newName += "\n" + TextTagging.CreateSpriteTag("Tooltip_counterIcon");
                    if (m_advancedModeParent != null && m_advancedModeParent.IsAdvancedMode)
                    {
                        // display the name
                        newName += TextUtils.FuncJoin(KeywordGameData.GetInlineIconAndNameLambda, relatedKeywords, GuiStringTable.Comma());
                    }
                    else
                    {
                        newName += TextUtils.FuncJoin(KeywordGameData.GetInlineIconLambda, relatedKeywords, GuiStringTable.Comma());
                    }
                }

                // Can only turn true between loads; Load resets it to false.
                HasAdvancedContent = HasAdvancedContent || relatedKeywords.Any(KeywordGameData.HasAdvancedModeLambda);

                m_nameLabel.text = newName;

                // The color follows only the first effect, so StatusEffects must hold at least one
                // entry here.
                m_nameLabel.color = m_bundle.StatusEffects[0].IsSuspended ? UIGlobalColor.Instance.SuppressedEffect : Color.white;
            }
        }

        public void Load(StatusEffectBundle bundle)
        {
            gameObject.name = bundle.GetName();
            m_bundle = bundle;
            HasAdvancedContent = false;

            int index = 0;
            for (int i = 0; i < m_bundle.StatusEffects.Count; i++)
            {
                // Afflictions named the same as the bundle are skipped, so that name is not shown
                // twice.
                if (m_bundle.StatusEffects[i].AfflictionComponent != null &&
                    !m_bundle.StatusEffects[i].AfflictionComponent.GetName().Equals(bundle.GetName()))
                {
                    UIStatusEffectAfflictionLabel clone = m_afflictionPopulator.ActivateClone<UIStatusEffectAfflictionLabel>(index++);
                    clone.Load(m_bundle.StatusEffects[i]);
                    HasAdvancedContent = HasAdvancedContent || clone.HasAdvancedContent;
                }
            }


            // index now counts the labels loaded; the populator is given that count and hidden
            // entirely when it is zero.
            m_afflictionPopulator.Populate(index);
            m_afflictionPopulator.gameObject.SetActive(index > 0);
            // Refreshing here sets the name even when ShowDuration is false and OnyxUpdate never
            // refreshes.
            RefreshDynamic();
            InGameHUD.SetWidgetIcon(null, m_icon, bundle);
        }
    }
}
