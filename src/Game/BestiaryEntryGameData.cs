/*
 * A bestiary entry: the creature it describes (its character stats), its picture and description,
 * the entry it sits under, how many kills master it and what it reveals at each step, and the
 * experience its mastery gives. The journal asks it for the creature's stats and abilities.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class BestiaryEntryGameData : GameDataObject, ITreeListContent
    {
        public const string DataTypeID = "fc1cbcae-4d42-44bd-a8a0-cae9fb2cc9ce";
        public const string BundleName = "characters";

        private static BestiaryEntryGameData s_empty;

        public static BestiaryEntryGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BestiaryEntryGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public BestiaryEntryComponent BestiaryEntryComponent { get; private set; }

        public CharacterStatsGameData CharacterStats { get { return BestiaryEntryComponent.CharacterStats; } }
        public int KillsToMaster { get { return Mathf.Max(1, BestiaryEntryComponent.KillsToMaster); } }
        public BestiaryEntryGameData ParentObject { get { return BestiaryEntryComponent.ParentObject; } }
        public string PicturePath { get { return BestiaryEntryComponent.PicturePath; } }
        public BestiaryRevealPointOverride[] OverrideRevealPoints { get { return BestiaryEntryComponent.OverrideRevealPoints; } }
        public string GetDescription() { return BestiaryEntryComponent.GetDescription(); }

        /// <summary>An entry with no parent heads a group in the journal.</summary>
        public bool IsTopLevel { get { return DataObject.IsNullOrEmpty(ParentObject); } }

        public bool IsVisible() { return BestiaryManager.Instance != null && BestiaryManager.Instance.GetEntryVisible(this); }

        /// <summary>Experience for mastering the entry: the table's bestiary experience scaled by the entry.</summary>
        public int TotalExperienceGained
        {
            get
            {
                ExperienceTableGameData table = ExperienceTableGameData.Instance;
                return DataObject.IsNullOrEmpty(table) ? 0 : Mathf.RoundToInt(table.BestiaryExperience * BestiaryEntryComponent.ExperienceMultiplier);
            }
        }

        public string GetTreeListDisplayName() { return GetStatByIndex(IndexableStat.Name); }

        public string GetStatByIndex(IndexableStat stat)
        {
            return DataObject.IsNullOrEmpty(CharacterStats) ? string.Empty : CharacterStats.GetPropertyByIndex(stat);
        }

        /// <summary>The abilities the creature's progression table gives it, when the journal may show them.</summary>
        public List<ProgressionUnlockableGameData> GetEntryAbilities(bool exclusive, IndexableStat include)
        {
            List<ProgressionUnlockableGameData> abilities = new List<ProgressionUnlockableGameData>();
            if (DataObject.IsNullOrEmpty(CharacterStats) || DataObject.IsNullOrEmpty(CharacterStats.CharacterProgressionTable)) return abilities;
            foreach (UnlockableAbility unlock in CharacterStats.CharacterProgressionTable.GetAbilities())
                if (unlock != null && !DataObject.IsNullOrEmpty(unlock.AddAbility) && !abilities.Contains(unlock.AddAbility)) abilities.Add(unlock.AddAbility);
            return abilities;
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            BestiaryEntryComponent = GetComponent(typeof(BestiaryEntryComponent)) as BestiaryEntryComponent ?? BestiaryEntryComponent.Empty;
        }
    }
}
