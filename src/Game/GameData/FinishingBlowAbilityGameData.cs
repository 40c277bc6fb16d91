/*
 * Holds the data of a finishing-blow ability, which extends the weapon-attack ability data. Its
 * three values come from a FinishingBlowAbilityComponent linked in AssignComponentLinks. It also
 * adds two entries built from those values to the ability's effect text.
 * FinishingBlowAbilityGameDataReference turns a serialized ID into this data on first use and
 * caches it. The reference can be converted implicitly to the data itself. A lookup that finds
 * nothing of this type yields the shared Empty instance rather than null.
 */
namespace Game.GameData
{
	using UnityEngine;
	using Onyx;
	using System;
	using System.Text;

	public class FinishingBlowAbilityGameData : WeaponAttackAbilityGameData
	{
		public const string DataTypeID = "31f5ae49-613b-4e91-9ed2-abb408c6cff4";

		public const string BundleName = "abilities";

		private static FinishingBlowAbilityGameData s_empty;

		#region Construction

			public FinishingBlowAbilityGameData()
			{

			}

		#endregion

		#region Static Properties

			/// <summary>
			/// Created on first read and shared afterwards; the reference below returns it when its
			/// ID cannot be resolved.
			/// </summary>
			public static new FinishingBlowAbilityGameData Empty
				{
				get {
					if( s_empty == null ) {
						s_empty = new FinishingBlowAbilityGameData();
						s_empty.InitEmptyGameDataObject();
						}

					return s_empty;
					}

				}
		#endregion

		#region Public Properties

			public FinishingBlowAbilityComponent FinishingBlowAbilityComponent { get; private set; }


			public float BaseDamageMultiplier { get { return FinishingBlowAbilityComponent.BaseDamageMultiplier; } }

			public float TargetHealthRatio { get { return FinishingBlowAbilityComponent.TargetHealthRatio; } }

			public float BonusDamageMultiplierPerPercent { get { return FinishingBlowAbilityComponent.BonusDamageMultiplierPerPercent; } }


		#endregion

		#region Public Methods

			public override void	AssignComponentLinks()
			{
				base.AssignComponentLinks();
				// The fallback to FinishingBlowAbilityComponent.Empty lets the three forwarding
				// properties be read even when the data has no such component.
				FinishingBlowAbilityComponent = GetComponent(typeof(FinishingBlowAbilityComponent)) as FinishingBlowAbilityComponent;
				if (FinishingBlowAbilityComponent == null)
				{
					FinishingBlowAbilityComponent = FinishingBlowAbilityComponent.Empty;
				}
			}


			/// <summary>
			/// Lets the base class write its effects first. It then adds two entries keyed by the
			/// ability target's text, both tied to Attack: one from BaseDamageMultiplier and one
			/// from the health-based bonus.
			/// </summary>
			public override void GetAdditionalEffects( StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode )
			{
				base.GetAdditionalEffects( stringBuilder, instance, owner, stringEffects, mode );

				string formatString = GuiStringTable.Format( 1144, TextUtils.MultiplierAsPercentBonus( BaseDamageMultiplier ) );
				StatBlockUtils.AddStringEffect( GetAbilityTarget().GetText(), new StringEffect( formatString, Attack ), stringEffects );

				// TargetHealthRatio is scaled by 100 into percentage points before the per-percent
				// multiplier applies. For example, 0.25 with 0.02 per percent gives 0.25 * 100 *
				// 0.02 = 0.5, which is then passed to MultiplierAsPercentBonus.
				formatString = GuiStringTable.Format( 1154, TextUtils.MultiplierAsPercentBonus( TargetHealthRatio * 100 * BonusDamageMultiplierPerPercent  ) );
				StatBlockUtils.AddStringEffect( GetAbilityTarget().GetText(), new StringEffect( formatString, Attack ), stringEffects );
			}
		#endregion
		}

	[Serializable]
	public class FinishingBlowAbilityGameDataReference : GameDataReference
	{
		#region Fields

			static	System.Guid[] s_dataTypeIDs = new System.Guid[] { new System.Guid(FinishingBlowAbilityGameData.DataTypeID) };

			private FinishingBlowAbilityGameData m_data;

		#endregion

		#region Construction

			public FinishingBlowAbilityGameDataReference()
			{

			}

		#endregion

		#region Public Methods

			public override System.Guid[] GetDataTypes()
			{
				return s_dataTypeIDs;
			}

			protected override GameDataObject GetGameDataObject()
			{
				return Data;
			}

		#endregion

		#region Public Properties

			public FinishingBlowAbilityGameData Data { get {
				if (m_data != null)
					return m_data;

				AssignReference();
				return m_data;
			} }


			/// <summary>
			/// Returns reference.Data, so a null reference throws a NullReferenceException, while
			/// an unresolved ID converts to FinishingBlowAbilityGameData.Empty.
			/// </summary>
			public static implicit operator FinishingBlowAbilityGameData( FinishingBlowAbilityGameDataReference reference)
			{
				return reference.Data;
			}

			/// <summary>
			/// Each component getter resolves the reference itself when m_data is still null, so
			/// whichever property is read first performs the lookup.
			/// </summary>
			public GenericAbilityComponent GenericAbilityComponent { get {
				if (m_data != null)
					return m_data.GenericAbilityComponent;

				AssignReference();
				return m_data.GenericAbilityComponent;
			} }


			public WeaponAttackAbilityComponent WeaponAttackAbilityComponent { get {
				if (m_data != null)
					return m_data.WeaponAttackAbilityComponent;

				AssignReference();
				return m_data.WeaponAttackAbilityComponent;
			} }


			public FinishingBlowAbilityComponent FinishingBlowAbilityComponent { get {
				if (m_data != null)
					return m_data.FinishingBlowAbilityComponent;

				AssignReference();
				return m_data.FinishingBlowAbilityComponent;
			} }


			public ProgressionUnlockableComponent ProgressionUnlockableComponent { get {
				if (m_data != null)
					return m_data.ProgressionUnlockableComponent;

				AssignReference();
				return m_data.ProgressionUnlockableComponent;
			} }


			public float BaseDamageMultiplier { get { return FinishingBlowAbilityComponent.BaseDamageMultiplier; } }

			public float TargetHealthRatio { get { return FinishingBlowAbilityComponent.TargetHealthRatio; } }

			public float BonusDamageMultiplierPerPercent { get { return FinishingBlowAbilityComponent.BonusDamageMultiplierPerPercent; } }


		#endregion

		#region Private Properties
		#endregion

		#region Functions

			#region Static Functions
			#endregion

			#region Private Functions

				public override void AssignReference()
				{
					base.AssignReference();

					// The as cast treats an ID that names data of another type the same as an
					// unknown ID.
					m_data = ResourceManager.GetGameDataObject(ID) as FinishingBlowAbilityGameData;
					if (m_data == null)
					{
						m_data = FinishingBlowAbilityGameData.Empty;

						// Clearing the ID happens only during play; outside play mode the
						// unresolved ID is kept as stored.
						if (UnityEngine.Application.isPlaying)
							ID = Guid.Empty;
					}
				}

			#endregion
		#endregion
	}
}
