/*
 * Holds an array of per-strength lightning VFX settings and defines no Parse override of its own.
 */
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LightningVFXSettingsStruct : GameDataStructure
	{
		public LightningVFXSettingsStruct()
		{
		}

		
		public IndividualLightningVFXSettingsStruct[] StrengthSettings { get; set; }
	}
}
