/*
 * Holds a flanking ability's data on top of the generic ability data, reading CombatStartTime from
 * a FlankingAbilityComponent linked in AssignComponentLinks. It wraps the ability's effect text in
 * a string that also names the sneak-attack affliction types from the global combat settings.
 * FlankingAbilityGameDataReference resolves a serialized ID into this data on first access. It
 * falls back to the shared Empty instance when the ID matches nothing of this type.
 */
namespace Game.GameData
{
	using UnityEngine;
	using Onyx;
	using System;

	public class FlankingAbilityGameData : GenericAbilityGameData
	{
		public const string DataTypeID = "bd469ca6-8b57-4293-9751-2a187ed7a4f6";

		public const string BundleName = "abilities";

		private static FlankingAbilityGameData s_empty;

		#region Construction

			public FlankingAbilityGameData()
			{

			}

		#endregion

		#region Static Properties

			/// <summary>
			/// Lazily created placeholder, shared by every reference whose ID cannot be resolved.
			/// </summary>
			public static new FlankingAbilityGameData Empty
				{
				get {
					if( s_empty == null ) {
						s_empty = new FlankingAbilityGameData();
						s_empty.InitEmptyGameDataObject();
						}

					return s_empty;
					}

				}
		#endregion

		#region Public Properties

			public FlankingAbilityComponent FlankingAbilityComponent { get; private set; }


			public float CombatStartTime { get { return FlankingAbilityComponent.CombatStartTime; } }


		#endregion

		#region Public Methods

			public override void	AssignComponentLinks()
			{
				base.AssignComponentLinks();
				// A missing or mistyped component is swapped for FlankingAbilityComponent.Empty,
				// so CombatStartTime can still be read.
				FlankingAbilityComponent = GetComponent(typeof(FlankingAbilityComponent)) as FlankingAbilityComponent;
				if (FlankingAbilityComponent == null)
				{
					FlankingAbilityComponent = FlankingAbilityComponent.Empty;
				}
			}


			/// <summary>
			/// Joins the affliction display names with GuiStringTable.Comma() placed before every
			/// name but the first. Types A, B and C give A, comma, B, comma, C, and an empty list
			/// gives an empty string.
			/// </summary>
			protected override string FormatAbilityStringEffects( StringEffects stringEffects )
			{
				string afflictions = string.Empty;
				for( int i = 0; i < GlobalGameSettingsGameData.Instance.CombatSettingsComponent.SneakAttackAfflictionTypes.Count; ++i )
				{
					if( i > 0 )
						afflictions += GuiStringTable.Comma();

					afflictions += GlobalGameSettingsGameData.Instance.CombatSettingsComponent.SneakAttackAfflictionTypes[ i ].GetDisplayName();
				}

				// The base text, the joined names and CombatStartTime rendered by
				// GuiStringTable.CombatTime are passed in this order as the arguments of table
				// entry 2180.
				return GuiStringTable.Format( 2180, base.FormatAbilityStringEffects( stringEffects ), afflictions, GuiStringTable.CombatTime( CombatStartTime ) );
			}
		#endregion
		}

	[Serializable]
	public class FlankingAbilityGameDataReference : GameDataReference
	{
		#region Fields

			static	System.Guid[] s_dataTypeIDs = new System.Guid[] { new System.Guid(FlankingAbilityGameData.DataTypeID) };

			private FlankingAbilityGameData m_data;

		#endregion

		#region Construction

			public FlankingAbilityGameDataReference()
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

			public FlankingAbilityGameData Data { get {
				if (m_data != null)
					return m_data;

				AssignReference();
				return m_data;
			} }


			/// <summary>
			/// Goes through Data, so the first conversion resolves the ID; converting a null
			/// reference throws a NullReferenceException.
			/// </summary>
			public static implicit operator FlankingAbilityGameData( FlankingAbilityGameDataReference reference)
			{
				return reference.Data;
			}

			public GenericAbilityComponent GenericAbilityComponent { get {
				if (m_data != null)
					return m_data.GenericAbilityComponent;

				AssignReference();
				return m_data.GenericAbilityComponent;
			} }


			/// <summary>
			/// Resolves the reference on first read just as Data does, then returns the linked
			/// component.
			/// </summary>
			public FlankingAbilityComponent FlankingAbilityComponent { get {
				if (m_data != null)
					return m_data.FlankingAbilityComponent;

				AssignReference();
				return m_data.FlankingAbilityComponent;
			} }


			public ProgressionUnlockableComponent ProgressionUnlockableComponent { get {
				if (m_data != null)
					return m_data.ProgressionUnlockableComponent;

				AssignReference();
				return m_data.ProgressionUnlockableComponent;
			} }


			public float CombatStartTime { get { return FlankingAbilityComponent.CombatStartTime; } }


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

					// A failed lookup or a match of another type leaves m_data null and triggers
					// the fallback.
					m_data = ResourceManager.GetGameDataObject(ID) as FlankingAbilityGameData;
					if (m_data == null)
					{
						m_data = FlankingAbilityGameData.Empty;

						// The ID is cleared only while playing; in the editor it is kept as
						// serialized.
						if (UnityEngine.Application.isPlaying)
							ID = Guid.Empty;
					}
				}

			#endregion
		#endregion
	}
}
