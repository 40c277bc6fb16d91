/*
 * Builds a live tooltip for one class's casts at a single spell level. The class, character and
 * level are fixed at construction and re-read on each GetTooltipContent call, so the remaining
 * count stays current. Its name is the class's power pool name, and it offers an empty icon.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
	public class SpellcastsTooltip : IAbilityTooltipContentLive, IDisplayName, IIcon
	{
		public readonly CharacterClassGameData	CharacterClass;
		public readonly CharacterStats			Character;
		public readonly int						SpellLevel;

		public SpellcastsTooltip( GameData.CharacterClassGameData characterClass, CharacterStats character, int spellLevel )
		{
			CharacterClass	= characterClass;
			Character		= character;
			SpellLevel		= spellLevel;
		}

		public string GetTooltipContent( GameObject owner, bool advancedMode )
		{
			string		castTooltip		= GuiStringTable.Format( 451, Character.GetSpellCastsRemaining( CharacterClass, SpellLevel ).ToStringObfuscate(), SpellMax.GetSpellCastMax( Character, CharacterClass, SpellLevel ).ToStringObfuscate() );
			
			

			// The power level shown is the class power level plus any status-effect bonuses; for
			// example, 5 from the class and 1 from effects shows 6.
			int			combinedPowerLevel	= IHasCharacterClassesUtility.GetClassPowerLevel( Character, CharacterClass ) + Character.GetStatusEffectPowerLevelBonuses();
			return				GuiStringTable.Format( 4569, CharacterClass.GetDisplayName() ) + 
								"\n" + StatBlockUtils.FormatPropertyWC( GuiStringTable.GetText( 3067 ), StatBlockUtils.StringKeyColors.Default, IntUtils.ToStringObfuscate( combinedPowerLevel ) ) + 
								"\n" + TextTagging.CreateColorTag( CharacterClass.LightColor.Color() ) + castTooltip + "</color>";
		}

		public string GetName( Gender gender )
		{
			return CharacterClass.GetPowerPoolName( gender );
		}

		public SpriteKey GetSpriteIcon()
		{
			return SpriteKey.Empty;
		}
	}

} // Game
