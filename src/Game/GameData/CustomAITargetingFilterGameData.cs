/*
 * Holds one AI targeting filter: an AutoTargetingType value plus display-string fields, read from
 * the attached CustomAITargetingFilterComponent. Besides the plain pass-throughs, it fills the
 * tooltip, name and icon members. It answers with the display string for the name and ToString,
 * and with empty values for the tooltip and icon. AssignComponentLinks must run first so the
 * component property is set.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class CustomAITargetingFilterGameData : GameDataObject, IAbilityTooltipContent, IDisplayName, IIcon
    {
        public const string DataTypeID = "4d6ca5ff-acc7-4685-9be5-a7bfbddfc7e0";
        public const string BundleName = "gui";
        private static CustomAITargetingFilterGameData s_empty = null;

        public static CustomAITargetingFilterGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAITargetingFilterGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public CustomAITargetingFilterComponent CustomAITargetingFilterComponent { get; private set; }
        public int DisplayString
        {
            get { return CustomAITargetingFilterComponent.DisplayString; }
        }
        public string GetDisplayString()
        {
            return CustomAITargetingFilterComponent.GetDisplayString();
        }
        public string GetDisplayString(Gender gender)
        {
            return CustomAITargetingFilterComponent.GetDisplayString(gender);
        }
        public int DisplayStringOld
        {
            get { return CustomAITargetingFilterComponent.DisplayStringOld; }
        }
        public string GetDisplayStringOld()
        {
            return CustomAITargetingFilterComponent.GetDisplayStringOld();
        }
        public string GetDisplayStringOld(Gender gender)
        {
            return CustomAITargetingFilterComponent.GetDisplayStringOld(gender);
        }
        public AutoTargetingType TargetingFilter
        {
            get { return CustomAITargetingFilterComponent.TargetingFilter; }
        }
        /// <summary>
        /// Swaps in CustomAITargetingFilterComponent.Empty when no matching component is found.
        /// This keeps ToString and GetName from reading a null component.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CustomAITargetingFilterComponent = GetComponent(typeof(CustomAITargetingFilterComponent)) as CustomAITargetingFilterComponent;
            if (this.CustomAITargetingFilterComponent == null)
                this.CustomAITargetingFilterComponent = CustomAITargetingFilterComponent.Empty;
        }
        /// <summary>
        /// Uses the non-gendered display string, so string conversion shows the display text rather
        /// than the type name.
        /// </summary>
        public override string ToString()
        {
            return GetDisplayString();
        }

        /// <summary>
        /// Both arguments are ignored; every filter returns string.Empty, so no tooltip text is
        /// produced.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return string.Empty;
        }

        /// <summary>
        /// Passes the gender on to GetDisplayString(gender), so the name is the gendered display
        /// string.
        /// </summary>
        public string GetName(Gender gender)
        {
            return this.GetDisplayString(gender);
        }

        /// <summary>
        /// Returns no icon; the result is always SpriteKey.Empty.
        /// </summary>
        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }
    }
}
