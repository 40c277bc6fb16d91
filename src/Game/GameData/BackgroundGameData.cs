/*
 * Holds the data for one character background and exposes its name, summary, description, icon and
 * skill bonuses. It also renders that data for tooltips and the inspect window. Every value is
 * read through the attached BackgroundComponent. AssignComponentLinks must run before any of the
 * delegating members are used, because until then that component is null. Once linked, the
 * component is never null, because a missing component is replaced by BackgroundComponent.Empty.
 */
using Onyx;
using UnityEngine;
using Game.UI;

namespace Game.GameData
{
    public class BackgroundGameData : GameDataObject, IAbilityTooltipContent, IInspectableWithShort, IDisplayName, IIcon, IInspectable
    {
        public const string DataTypeID = "ee60e785-dd39-48ee-a8b1-a63c6a6be146";
        public const string BundleName = "characters";

        public BackgroundGameData() { }
        
        /// <summary>
        /// Lazily built shared placeholder, returned by references whose ID does not resolve. The
        /// first read creates it and runs InitEmptyGameDataObject, and later reads return that same
        /// instance.
        /// </summary>
        public static BackgroundGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BackgroundGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        private static BackgroundGameData s_empty = null;

        /// <summary>
        /// Set only by AssignComponentLinks. Every name, text, icon and skill member below reads
        /// through it.
        /// </summary>
        public BackgroundComponent BackgroundComponent { get; private set; }

        #region Name

        public int DisplayName { get { return BackgroundComponent.DisplayName; } }
        public string GetDisplayName() { return BackgroundComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return BackgroundComponent.GetDisplayName(gender); }

        #endregion

        #region Summary

        public int SummaryText { get { return BackgroundComponent.SummaryText; } }
        public string GetSummaryText() { return BackgroundComponent.GetSummaryText(); }
        public string GetSummaryText(Gender gender) { return BackgroundComponent.GetSummaryText(gender); }

        #endregion

        #region Description

        public int DescriptionText { get { return BackgroundComponent.DescriptionText; } }
        public string GetDescriptionText() { return BackgroundComponent.GetDescriptionText(); }
        public string GetDescriptionText(Gender gender) { return BackgroundComponent.GetDescriptionText(gender); }

        #endregion

        #region Icon

        public string Icon { get { return BackgroundComponent.Icon; } }

        #endregion

        public SkillValue[] SkillsList { get { return BackgroundComponent.SkillsList; } }

        /// <summary>
        /// Looks up the BackgroundComponent among the object's components. When none is attached,
        /// it falls back to BackgroundComponent.Empty so the delegating members have something to
        /// read.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            BackgroundComponent = GetComponent(typeof(BackgroundComponent)) as BackgroundComponent;
            if (BackgroundComponent == null)
                BackgroundComponent = Game.GameData.BackgroundComponent.Empty;
        }

        /// <summary>
        /// Scans SkillsList in order and returns the Value of the first entry whose Skill matches,
        /// or 0 when none does. For entries (A,1),(B,2), the skill B gives 2 and an unlisted skill
        /// C gives 0.
        /// </summary>
        public int GetSkillBonus(SkillGameData skill)
        {
            for (int i = 0; i < SkillsList.Length; ++i)
            {
                if(SkillsList[i].Skill == skill)
                    return SkillsList[i].Value;
            }
            return 0;
        }

        #region IAbilityTooltipContent Implementation

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            // The Icon path is reduced to its bare file name before the atlas lookup, so
            // "ui/icons/bg_x.png" becomes "bg_x" in the GameSystemIcons atlas.
            return new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, System.IO.Path.GetFileNameWithoutExtension(Icon));
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // Tooltip text is the skill block followed by the summary, separated by a blank line.
            // advancedMode and owner do not change the result.
            return TextUtils.Join("\n\n", GetStatBlock(owner), GetSummaryText());
        }

        public string GetStatBlock(GameObject owner)
        {
            return IInspectableUtility.GenerateSkillBlock(SkillsList);
        }

        public string GetTypeBlock()
        {
            return GuiStringTable.GetText(307);
        }

        public string GetFlavorText()
        {
            // A negative DescriptionText id is treated as "no description", and the summary is
            // shown instead.
            return DescriptionText < 0 ? GetSummaryText() : GetDescriptionText();
        }

        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }

        #endregion

        #region IInspectableWithShort Implementation

        public string GetShortDescription()
        {
            // A negative SummaryText id yields an empty string rather than a lookup.
            return SummaryText < 0 ? string.Empty : GetSummaryText();
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }

        #endregion
    }
}
