/*
 * Places a world-map icon that starts a configured encounter when the player arrives. Once the
 * icon is identified on the map, it shows the encounter's name, a hostile marker and a difficulty
 * icon. Arrive fires the encounter through the world-map global singleton, or logs an on-screen
 * design warning when none is set. The label is rebuilt on every visibility update and on each
 * language change, through an event subscription held only while the component is enabled.
 * Hovering shows the encounter's own tooltip when it has difficulty info, otherwise this icon's
 * description.
 */
namespace Game
{
    using Game.GameData;
    using Game.UI;
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.IO;
    using System.Text;
    using UnityEngine;

    [Serializable, ClassTooltip("A world map icon that launches a random encounter.")]
    public class WorldMapEncounterUsable : WorldMapPersistentUsable
    {
        public static readonly Guid TypeID = new Guid("8EF9E8E8-2D07-4135-AC1E-12F8CF1D5E9B");
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;
        [Tooltip("The encounter associated with this icon.")]
        [SerializeField]
        private WorldMapEncounterGameDataReference m_encounter = new WorldMapEncounterGameDataReference();
        [SerializeField]
        private GameObject m_difficultyParent;
        [SerializeField]
        private UISprite m_difficultySprite;

        public override bool Arrive(WorldMapInteractionPoint interactionPoint)
        {
            if (!base.Arrive(interactionPoint))
            {
                return false;
            }
            // A missing encounter does not stop the arrival: Arrive still returns true after
            // logging the warning.
            if (DataReference.IsNullOrEmpty(this.m_encounter))
            {
                UIDebug.LogOnScreenWarning("WorldMapEncounterUsable '" + base.name + "' has no encounter specified.", this, UIDebug.Department.Design, 10f);
            }
            else
            {
                SingletonBehavior<WorldMapGlobal>.Instance.FireEncounter(this.m_encounter.Data);
            }
            return true;
        }

        public override Guid GetTypeID() => 
            TypeID;

        public override int GetSaveVersion() => 
            1;

        public override void Save(BinaryWriter writer)
        {
            // Layout matches LoadVersion1: the base class's save version, then the base data.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            // Only version 1 is accepted; anything else throws.
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    return;
            }
            throw new Exception("Invalid version number " + version + " passed into WorldMapEncounterUsable.");
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // Pairs with the subscription in OnyxEnable, so the static event holds no handler
            // while this icon is disabled.
            StringTableManager.OnLanguageChanged -= new StringTableManager.LanguageChanged(this.OnLanguageChanged);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            StringTableManager.OnLanguageChanged += new StringTableManager.LanguageChanged(this.OnLanguageChanged);
        }

        private void OnHover(bool over)
        {
            if (over)
            {
                // Encounters with difficulty info supply the tooltip content themselves; otherwise
                // the icon's own description is used, and if that is not a valid string no tooltip
                // is shown.
                if (this.m_encounter.Data.GetDifficultyInfo() != null)
                {
                    UIAbilityTooltip.GlobalShow(base.gameObject, new IAbilityTooltipContent[] { this.m_encounter.Data });
                }
                else if (base.TooltipDescription.IsValidString)
                {
                    UIAbilityTooltip.GlobalShow(base.gameObject, new IAbilityTooltipContent[] { this });
                }
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        private void OnLanguageChanged(Language language)
        {
            this.UpdateLabel();
        }

        public override string GetName(Gender gender) => 
            this.m_encounter.GetMapIconName(gender);

        protected override void UpdateVisibility()
        {
            base.UpdateVisibility();
            this.UpdateLabel();
            // Difficulty icons refresh only while the icon is identified; an unidentified icon
            // keeps whatever state they last had.
            if(base.IsIdentifiedOnMap)
                this.UpdateDifficultyIcons();
            // When the scroll object is present, it is shown exactly when the icon is identified.
            if (m_scroll != null)
            {
                m_scroll.SetActive(base.IsIdentifiedOnMap);
            }
        }

        private void UpdateDifficultyIcons()
        {
            LevelDifficultyIcons difficultyInfo = this.m_encounter.Data.GetDifficultyInfo();
            // The parent is hidden when the encounter has no difficulty info, and in that case the
            // sprite is left as it was.
            this.m_difficultyParent.SetActive(difficultyInfo != null);
            if (difficultyInfo != null)
            {
                this.m_difficultySprite.spriteName = difficultyInfo.IconName;
                // After the sprite name changes, the sprite is resized to its source pixel size.
                this.m_difficultySprite.MakePixelPerfect();
            }
        }

        private void UpdateLabel()
        {
            if (m_label != null)
            {
                // Unidentified icons get an empty label rather than the encounter's name.
                if (base.IsIdentifiedOnMap)
                {
                    string mapIconName = this.m_encounter.GetMapIconName();
                    if (this.m_encounter.IsHostile)
                    {
                        // For a hostile encounter the label becomes the tinted hostile sprite tag,
                        // a space, and then the name.
                        mapIconName = TextTagging.CreateTintedSpriteTag("hostile") + " " + mapIconName;
                    }
                    m_label.text = mapIconName;
                }
                else
                {
                    m_label.text = string.Empty;
                }
            }
        }

        [Serializable]
        private class PersistentData
        {
        }
    }
}
