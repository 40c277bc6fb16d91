using System;
using System.Text;

namespace Game.GameData
{
	public class SoulMirrorAbilityGameData : GenericAbilityGameData
	{
		#region Private Data
		public const System.String DataTypeID = "283a60df-1657-4f08-8efc-13be63fdd30f";
		public const System.String BundleName = "abilities";

		private static SoulMirrorAbilityGameData s_empty;
		#endregion

		#region Public Properties
		public static SoulMirrorAbilityGameData Empty
		{
			get
			{
				// The empty instance is built once on first access and then shared by every
				// caller.
				if (!SoulMirrorAbilityGameData.s_empty)
				{
					SoulMirrorAbilityGameData.s_empty = new SoulMirrorAbilityGameData();
					SoulMirrorAbilityGameData.s_empty.InitEmptyGameDataObject();
				}
				return SoulMirrorAbilityGameData.s_empty;
			}
		}

		public SoulMirrorAbilityComponent SoulMirrorAbilityComponent
		{
			get;
			private set;
		}

		///<summary>
		///This allows any ranged melee attack on the character to potentially be reflected back at the
		///attacker as an ability to the attacker.
		///</summary>
		public System.Single ReflectChance
		{
			get
			{
				return this.SoulMirrorAbilityComponent.ReflectChance;
			}
		}
		#endregion

		#region Public Methods
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			this.SoulMirrorAbilityComponent = GetComponent(typeof(SoulMirrorAbilityComponent)) as SoulMirrorAbilityComponent;
			// Falling back to the component's Empty value keeps ReflectChance from dereferencing
			// null when the data has no such component.
			if (this.SoulMirrorAbilityComponent == null)
				this.SoulMirrorAbilityComponent = Game.GameData.SoulMirrorAbilityComponent.Empty;
		}

		public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, UnityEngine.GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
		{
			base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

			// The reflect line goes into stringEffects under the self target rather than straight
			// into stringBuilder.
			StatBlockUtils.AddStringEffect(GetSelfTarget(), new StringEffect(GuiStringTable.Format(1988, TextUtils.RatioAsPercent(ReflectChance))), stringEffects);
		}
		#endregion
	}
}
