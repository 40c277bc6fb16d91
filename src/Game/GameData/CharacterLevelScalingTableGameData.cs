/*
 * Holds a level scaling table game data object whose component exposes an array of
 * LevelScalingRule entries through ExpectedCharacterLevelAdjustments. AssignComponentLinks looks
 * up the component on the object, and the accessor reads through it, so linking has to happen
 * before the accessor is read.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class CharacterLevelScalingTableGameData : GameDataObject
	{
		public const string DataTypeID = "7c8f7cab-4b3f-41d8-a397-3988fe42adce";
		public const string BundleName = "progressiontables";

		// singleton to signify empty
		private static CharacterLevelScalingTableGameData s_empty;
		public static CharacterLevelScalingTableGameData Empty
		{
			get
			{ 
				if (s_empty == null)
				{ 
					s_empty = new CharacterLevelScalingTableGameData(); 
					s_empty.InitEmptyGameDataObject();
				} 
				return s_empty; 
			}
		}

		// data management interface impl
		public CharacterLevelScalingTableComponent CharacterLevelScalingTableComponent { get; private set; }

		// accessor
		public LevelScalingRule[] ExpectedCharacterLevelAdjustments { get { return CharacterLevelScalingTableComponent.ExpectedCharacterLevelAdjustments; } }	

		// required implementation for inheriting from IGameDataComponentContainer		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			CharacterLevelScalingTableComponent = GetComponent(typeof(CharacterLevelScalingTableComponent)) as CharacterLevelScalingTableComponent;
			// A missing component is replaced with the component type's Empty instance, so the
			// accessor reads an object rather than null.
			if (CharacterLevelScalingTableComponent == null) { CharacterLevelScalingTableComponent = Game.GameData.CharacterLevelScalingTableComponent.Empty; }
		}
	}
}
