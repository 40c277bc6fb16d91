/*
 * Holds one custom AI definition record and forwards its names, description, supported classes and
 * conditional action sets from the attached CustomAIDefinitionComponent. AssignComponentLinks
 * fills that component property. It must run before any pass-through member is read, because the
 * auto-property starts out null. A shared Empty instance stands in wherever a lookup finds no
 * record.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    public class CustomAIDefinitionGameData : GameDataObject
    {
        public const string DataTypeID = "9b4d7b92-13ba-413d-b4fd-c2950741be2b";
        public const string BundleName = "ai";
        private static CustomAIDefinitionGameData s_empty = null;

        /// <summary>
        /// Created on first access and initialized with InitEmptyGameDataObject before it is
        /// returned; every caller then shares this one object.
        /// </summary>
        public static CustomAIDefinitionGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIDefinitionGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public CustomAIDefinitionComponent CustomAIDefinitionComponent { get; private set; }
        public int DisplayName
        {
            get { return CustomAIDefinitionComponent.DisplayName; }
        }
        public string GetDisplayName()
        {
            return CustomAIDefinitionComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return CustomAIDefinitionComponent.GetDisplayName(gender);
        }
        /// <summary>
        /// The Old members read fields of the component that are separate from DisplayName and
        /// Description. Each int property has matching string getters, with and without a Gender.
        /// </summary>
        public int DisplayNameOld
        {
            get { return CustomAIDefinitionComponent.DisplayNameOld; }
        }
        public string GetDisplayNameOld()
        {
            return CustomAIDefinitionComponent.GetDisplayNameOld();
        }
        public string GetDisplayNameOld(Gender gender)
        {
            return CustomAIDefinitionComponent.GetDisplayNameOld(gender);
        }
        public int Description
        {
            get { return CustomAIDefinitionComponent.Description; }
        }
        public string GetDescription()
        {
            return CustomAIDefinitionComponent.GetDescription();
        }
        public string GetDescription(Gender gender)
        {
            return CustomAIDefinitionComponent.GetDescription(gender);
        }
        public List<CharacterClassGameData> SupportedClasses
        {
            get { return CustomAIDefinitionComponent.SupportedClasses; }
        }
        public CustomAIConditionalActionSet[] ConditionalActionSets
        {
            get { return CustomAIDefinitionComponent.ConditionalActionSets; }
        }
        /// <summary>
        /// Base links are assigned first. If no component of this type is attached, or the match is
        /// of another type, the component's Empty is used, so the pass-through members always have
        /// an object to read.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CustomAIDefinitionComponent = GetComponent(typeof(CustomAIDefinitionComponent)) as CustomAIDefinitionComponent;
            if (this.CustomAIDefinitionComponent == null)
                this.CustomAIDefinitionComponent = CustomAIDefinitionComponent.Empty;
        }
    }
}
