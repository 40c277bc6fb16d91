using System.Collections.Generic;
using System.Text;
using Game.GameData;

namespace Game.GameData
{
	public class ApplyOnDamageThresholdAbilityGameData : GenericAbilityGameData
	{
		// DataTypeID defined in the model-editor in modeleditor/Data/_Game/game_code.json
		public const string DataTypeID = "8f019138-6628-48ef-88d9-038356ab4d57";

		public const string BundleName = "abilities";

		private static ApplyOnDamageThresholdAbilityGameData s_empty;

		/// Access to the empty data object. This object contains the proper data and components, all set
		/// to component defaults. It can be used when expected data asset is not found/loaded.
		public static new ApplyOnDamageThresholdAbilityGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new ApplyOnDamageThresholdAbilityGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		public ApplyOnDamageThresholdAbilityComponent ApplyOnDamageThresholdAbilityComponent { get; private set; }



		/// The percent of damage to apply
		public float Threshold
		{
			get
			{
				return ApplyOnDamageThresholdAbilityComponent.Threshold;
			} 
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ApplyOnDamageThresholdAbilityComponent = GetComponent(typeof(ApplyOnDamageThresholdAbilityComponent)) as ApplyOnDamageThresholdAbilityComponent;
			if (ApplyOnDamageThresholdAbilityComponent == null)
			{
				ApplyOnDamageThresholdAbilityComponent = Game.GameData.ApplyOnDamageThresholdAbilityComponent.Empty;
			}
		}

		public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, UnityEngine.GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
		{
			base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

			string format = GuiStringTable.Format(2243, "{0}", FloatUtils.ToStringObfuscate(Threshold, "#0.#"));
			foreach (string key in stringEffects.Effects.Keys)
			{
				List<StringEffect> list = stringEffects[key];
				for (int i = 0; i < list.Count; i++)
				{
					StringEffect value = list[i];
					value.EffectPostFormat = Onyx.StringUtility.Format(format, list[i].EffectPostFormat);
					list[i] = value;
				}
			}
		}

	}
}
