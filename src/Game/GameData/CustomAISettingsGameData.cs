/*
 * Holds the AI settings record: the default conditional script set and its GUID, read from the
 * attached CustomAISettingsComponent. Besides the shared Empty placeholder, Instance returns the
 * first settings object ResourceManager yields, so code can reach the settings without holding a
 * reference.
 */
using System;
using Onyx;

namespace Game.GameData
{
    public class CustomAISettingsGameData : GameDataObject
    {
        public const string DataTypeID = "571684f9-7f01-462a-8ab2-2e66491738ff";
        public const string BundleName = "ai";
        private static CustomAISettingsGameData s_empty = null;

        public static CustomAISettingsGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAISettingsGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        private static CustomAISettingsGameData s_instance = null;
        /// <summary>
        /// Only a non-null result stays cached. If the lookup returns null, the field stays null
        /// and the next access searches again.
        /// </summary>
        public static CustomAISettingsGameData Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = ResourceManager.GetFirstGameDataObject<CustomAISettingsGameData>();

                return s_instance;
            }
        }
        public CustomAISettingsComponent CustomAISettingsComponent { get; private set; }
        public CustomAIConditionalScriptSetGameData DefaultConditional
        {
            get { return CustomAISettingsComponent.DefaultConditional; }
        }

        public Guid DefaultConditionalID
        {
            get { return CustomAISettingsComponent.DefaultConditionalID; }
        }
        /// <summary>
        /// Falls back to CustomAISettingsComponent.Empty when no matching component is attached, so
        /// DefaultConditional and DefaultConditionalID still have an object to read.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CustomAISettingsComponent = GetComponent(typeof(CustomAISettingsComponent)) as CustomAISettingsComponent;
            if (this.CustomAISettingsComponent == null)
                this.CustomAISettingsComponent = CustomAISettingsComponent.Empty;
        }
    }
}
