/*
 * Holds a character progression table game data object, extending the base progression table,
 * whose component supplies the default class, a multiclass entry, skill choices, subclasses and an
 * ignore-resources flag. AssignComponentLinks first runs the base linking, then looks up this
 * type's component and falls back to the component's Empty instance, and each accessor reads
 * through that component. Empty is a lazily created shared object used where no real table is
 * found.
 */
using System;
using System.Collections.Generic;

namespace Game.GameData
{
	public class CharacterProgressionTableGameData : BaseProgressionTableGameData
	{
		public const string DataTypeID = "641e50f5-6e18-4a0a-ac34-217b1ae7474d";
        public const string BundleName = "progressiontables";

		// singleton to signify empty
		private static CharacterProgressionTableGameData s_empty;
		public static CharacterProgressionTableGameData Empty
		{
			get
			{ 
				if (s_empty == null)
				{ 
					s_empty = new CharacterProgressionTableGameData(); 
					s_empty.InitEmptyGameDataObject();
				} 
				return s_empty; 
			}
		}

		// data management interface impl
        public CharacterProgressionTableComponent CharacterProgressionTableComponent { get; private set; }

		// accessor
		public CharacterClassGameData DefaultClass { get { return CharacterProgressionTableComponent.DefaultClass; } }

		// accessor
		public Guid DefaultClassID { get { return CharacterProgressionTableComponent.DefaultClassID; } }

		// accessor
		public CharacterClassGameData MultiClass { get { return CharacterProgressionTableComponent.MultiClass; } }

		// accessor
		public Guid MultiClassID { get { return CharacterProgressionTableComponent.MultiClassID; } }

		// accessor
		public ProgressionSkillChoice[] Skills { get { return CharacterProgressionTableComponent.Skills; } }

		// accessor
		public List<CharacterSubClassGameData> Subclasses { get { return CharacterProgressionTableComponent.Subclasses; } }

		/// <summary>
		/// Reads the component's flag the same way as the accessors above, so it depends on
		/// AssignComponentLinks having run.
		/// </summary>
		public bool IgnoreResources { get { return CharacterProgressionTableComponent.IgnoreResources; } }

		// required implementation for inheriting from IGameDataComponentContainer		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			CharacterProgressionTableComponent = GetComponent(typeof(CharacterProgressionTableComponent)) as CharacterProgressionTableComponent;
			if (CharacterProgressionTableComponent == null) { CharacterProgressionTableComponent = Game.GameData.CharacterProgressionTableComponent.Empty; }
		}
	}
}
