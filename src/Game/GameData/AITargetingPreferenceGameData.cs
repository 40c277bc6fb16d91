/*
 * Represents an AI targeting preference as a game data object. Its display string id, targeting
 * script calls and supported targeting filters are all read from an
 * AITargetingPreferenceComponent. AssignComponentLinks finds that component and substitutes the
 * component's Empty instance when none is attached. The class also implements the tooltip,
 * display-name and icon interfaces. It returns an empty tooltip and an empty sprite key, and
 * routes names through the component's localized display string.
 */
using OEIFormats.FlowCharts;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
	public class AITargetingPreferenceGameData : GameDataObject, IAbilityTooltipContent, IDisplayName, IIcon
	{
		public const string DataTypeID = "9186ab65-ea4c-4ccc-91ba-c2c97a00aead";
		public const string BundleName = "gui";

		private static AITargetingPreferenceGameData s_empty;
		public static AITargetingPreferenceGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AITargetingPreferenceGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AITargetingPreferenceGameData()
		{
		}

		public AITargetingPreferenceComponent AITargetingPreferenceComponent
		{
			get;
			private set;
		}

		/// <summary>
		/// Integer string-table id; GetDisplayString returns the resolved text.
		/// </summary>
		public int DisplayString
		{
			get
			{
				return AITargetingPreferenceComponent.DisplayString;
			}
		}

		public string GetDisplayString()
		{
			return AITargetingPreferenceComponent.GetDisplayString();
		}

		public string GetDisplayString(Gender gender)
		{
			return AITargetingPreferenceComponent.GetDisplayString(gender);
		}

		public List<ScriptCall> TargetingPreference
		{
			get
			{
				return AITargetingPreferenceComponent.TargetingPreference;
			}
		}

		public List<CustomAITargetingFilterGameData> SupportedTargetingFilters
		{
			get
			{
				return AITargetingPreferenceComponent.SupportedTargetingFilters;
			}
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			AITargetingPreferenceComponent = GetComponent(typeof(AITargetingPreferenceComponent)) as AITargetingPreferenceComponent;

			if (AITargetingPreferenceComponent == null)
			{
				AITargetingPreferenceComponent = GameData.AITargetingPreferenceComponent.Empty;
			}
		}

		public override string ToString()
		{
			// ToString returns the localized display text rather than the type name.
			return GetDisplayString();
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// owner and advancedMode are ignored; this type never produces tooltip text.
			return string.Empty;
		}

		public string GetName(Gender gender)
		{
			// Satisfies IDisplayName by delegating to the gender-aware display string overload.
			return GetDisplayString(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			// No icon is provided; callers always receive SpriteKey.Empty.
			return SpriteKey.Empty;
		}
	}
}
