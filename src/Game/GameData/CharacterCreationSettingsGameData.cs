/*
 * Global character creation settings: multiclass star thresholds, a default equipment set,
 * loadouts and per-gender default appearances, all read from a CharacterCreationSettingsComponent.
 * Instance finds the first object of this type through ResourceManager, while Empty is a separate
 * placeholder. AssignComponentLinks must run before the pass-through members are used, because the
 * component is null until then. GetMatchingDefaultAppearance picks the appearance list by gender
 * and returns the first entry that matches the subrace's type.
 */
namespace Game.GameData
{
    using Onyx;
    using System;
    using UnityEngine;

    public class CharacterCreationSettingsGameData : GameDataObject
    {
		public new const string DataTypeID = "303b2795-e240-489d-8c46-8103b3ad2fb3";
		public new const string BundleName = "global";

		private static CharacterCreationSettingsGameData s_empty;
		private static CharacterCreationSettingsGameData s_instance;

        public CharacterCreationSettingsGameData()
        {
        }

        public static CharacterCreationSettingsGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CharacterCreationSettingsGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

		public static CharacterCreationSettingsGameData Instance
		{
			get
			{
				// A null result is stored without any fallback, so as long as no such object is
				// loaded, every read repeats the search and returns null.
				if (s_instance == null)
				{
					s_instance = ResourceManager.GetFirstGameDataObject<CharacterCreationSettingsGameData>();
				}
				return s_instance;
			}
		}

        public CharacterCreationSettingsComponent CharacterCreationSettingsComponent
        {
            get;
            private set;
        }

        public int MulticlassAttributeSilverStarThreshold =>
            this.CharacterCreationSettingsComponent.MulticlassAttributeSilverStarThreshold;

        public int MulticlassAttributeGoldStarThreshold =>
            this.CharacterCreationSettingsComponent.MulticlassAttributeGoldStarThreshold;

        public EquipmentSetData DefaultEquipmentSet =>
            this.CharacterCreationSettingsComponent.DefaultEquipmentSet;

        public Guid DefaultEquipmentSetID =>
            this.CharacterCreationSettingsComponent.DefaultEquipmentSetID;

        public CharacterCreationLoadout[] Loadouts =>
            this.CharacterCreationSettingsComponent.Loadouts;

        public CharacterCreationAppearanceStructure[] MaleAppearances =>
            this.CharacterCreationSettingsComponent.MaleAppearances;

        public CharacterCreationAppearanceStructure[] FemaleAppearances =>
            this.CharacterCreationSettingsComponent.FemaleAppearances;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CharacterCreationSettingsComponent = base.GetComponent(typeof(CharacterCreationSettingsComponent)) as CharacterCreationSettingsComponent;
            if (this.CharacterCreationSettingsComponent == null)
            {
                // The Empty fallback keeps the threshold, loadout and appearance members from
                // dereferencing null.
                this.CharacterCreationSettingsComponent = Game.GameData.CharacterCreationSettingsComponent.Empty;
            }
        }

        public CharacterCreationAppearanceStructure GetMatchingDefaultAppearance(SubraceGameData subrace, Gender gender)
        {
            CharacterCreationAppearanceStructure[] structureArray;
            // Male selects MaleAppearances; every other Gender value selects FemaleAppearances.
            if (gender == Gender.Male)
            {
                structureArray = this.MaleAppearances;
            }
            else
            {
                structureArray = this.FemaleAppearances;
            }
            // A missing array returns null just like a missed match, so callers have to handle
            // null in both cases.
            if (structureArray == null)
            {
                return null;
            }
            foreach (CharacterCreationAppearanceStructure structure in structureArray)
            {
                // subrace is dereferenced for each entry, so it must be non-null whenever the
                // array has entries; the first entry whose Subrace equals subrace.Type wins.
                if (structure.Subrace == subrace.Type)
                {
                    return structure;
                }
            }
            return null;
        }
    }
}
