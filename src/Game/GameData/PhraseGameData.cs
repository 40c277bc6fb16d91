/*
 * A chanter's phrase: a verse with a level, the defense it is rolled against, the status effects
 * (or hostile attack) it applies while it is sung, and its chanter effect. Its settings are in its
 * PhraseComponent.
 */
using System;
using System.IO;
using Onyx;

namespace Game.GameData
{
    public class PhraseGameData : ProgressionUnlockableGameData, IDisplayName, IIcon
    {
        public const string DataTypeID = "a25d164c-20bc-4381-ab3f-bb11219d67f4";
        public const string BundleName = "abilities";

        private static PhraseGameData s_empty;

        public static PhraseGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new PhraseGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public PhraseComponent PhraseComponent { get; private set; }

        public int Level { get { return PhraseComponent.Level; } }
        public CharacterClassGameData AbilityClass { get { return PhraseComponent.AbilityClass; } }
        public string GetDisplayName() { return PhraseComponent.GetDisplayName(); }
        public string GetName(Gender gender) { return PhraseComponent.GetDisplayName(gender); }

        public SpriteKey GetSpriteIcon()
        {
            return SingletonBehavior<Game.UI.UIAtlasManager>.Instance.GetKeyForDynamicSprite(Game.UI.DynamicAtlasType.SpellAbilityIcons, Path.GetFileNameWithoutExtension(PhraseComponent.Icon));
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            PhraseComponent = GetComponent(typeof(PhraseComponent)) as PhraseComponent ?? PhraseComponent.Empty;
        }
    }
}
