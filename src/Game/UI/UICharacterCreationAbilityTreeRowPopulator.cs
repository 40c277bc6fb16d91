/*
 * Builds one background row for each power level from 0 up to maxPowerLevel inclusive, passing
 * each row the character level at which that power level is gained.
 */
using Game.GameData;

namespace Game.UI
{
	[ClassTooltip( "Populates background rows for each power level in the Character Creation ability tree." )]
	public class UICharacterCreationAbilityTreeRowPopulator : UIPopulator
	{
		public void Set( int maxPowerLevel, int currentPowerLevel, bool newPowerLevel, bool isMulticlassed )
		{
			for( int i = 0; i <= maxPowerLevel; ++i )
			{
				int classLevel = CharacterProgressionGameData.Instance.PowerLevelIncreasesAtWhatCharacterLevel( i, isMulticlassed );

				var clone = ActivateClone< UICharacterCreationAbilityTreeBackgroundRow >();
				// For multiclassed characters, rows 8 and 9 are marked locked.
				clone.Set( i, currentPowerLevel, newPowerLevel,
						   isMulticlassed && ((i == 9) 
											  || (i == 8)), 
						   isMulticlassed, classLevel );
			}
		}
	}
}
