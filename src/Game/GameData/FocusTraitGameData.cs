/*
 * Holds a focus trait, a generic ability whose four focus values are forwarded from a
 * FocusTraitComponent linked in AssignComponentLinks. Until that method runs the component is
 * null, and afterwards a missing component is replaced by FocusTraitComponent.Empty.
 * FocusTraitGameDataReference resolves a serialized ID into this data the first time Data or a
 * component property is read and caches it. It falls back to the shared FocusTraitGameData.Empty
 * when the ID matches nothing of this type. The reference can also be converted implicitly to the
 * data.
 */
namespace Game.GameData
{
	using UnityEngine;
	using Onyx;
	using System;

	public class FocusTraitGameData : GenericAbilityGameData
	{
		public const string DataTypeID = "5eae7752-38e8-4d91-b0e8-146366f11898";

		public const string BundleName = "abilities";

		private static FocusTraitGameData s_empty;

		#region Construction

			public FocusTraitGameData()
			{

			}

		#endregion

		#region Static Properties

			/// <summary>
			/// Created on the first read and returned unchanged afterwards.
			/// </summary>
			public static new FocusTraitGameData Empty
				{
				get {
					if( s_empty == null ) {
						s_empty = new FocusTraitGameData();
						s_empty.InitEmptyGameDataObject();
						}

					return s_empty;
					}

				}
		#endregion

		#region Public Properties

			public FocusTraitComponent FocusTraitComponent { get; private set; }


			public float DamageToFocusRatio { get { return FocusTraitComponent.DamageToFocusRatio; } }

			public int BaseMaxFocus { get { return FocusTraitComponent.BaseMaxFocus; } }

			public float MaxFocusPerLevel { get { return FocusTraitComponent.MaxFocusPerLevel; } }

			public float StartingFocusRatio { get { return FocusTraitComponent.StartingFocusRatio; } }


		#endregion

		#region Public Methods

			public override void	AssignComponentLinks()
			{
				base.AssignComponentLinks();
				// The as cast gives null for both an absent component and one of another type; the
				// check below covers both.
				FocusTraitComponent = GetComponent(typeof(FocusTraitComponent)) as FocusTraitComponent;
				if (FocusTraitComponent == null)
				{
					FocusTraitComponent = FocusTraitComponent.Empty;
				}
			}

		#endregion
		}

	[Serializable]
	public class FocusTraitGameDataReference : GameDataReference
	{
		#region Fields

			/// <summary>
			/// GetDataTypes returns this one shared array to every caller rather than a copy.
			/// </summary>
			static	System.Guid[] s_dataTypeIDs = new System.Guid[] { new System.Guid(FocusTraitGameData.DataTypeID) };

			private FocusTraitGameData m_data;

		#endregion

		#region Construction

			public FocusTraitGameDataReference()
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

			/// <summary>
			/// After the first AssignReference, m_data is never null again, so later reads skip the
			/// lookup.
			/// </summary>
			public FocusTraitGameData Data { get {
				if (m_data != null)
					return m_data;

				AssignReference();
				return m_data;
			} }


			/// <summary>
			/// Delegates to Data; a null reference throws a NullReferenceException instead of
			/// converting to null.
			/// </summary>
			public static implicit operator FocusTraitGameData( FocusTraitGameDataReference reference)
			{
				return reference.Data;
			}

			public GenericAbilityComponent GenericAbilityComponent { get {
				if (m_data != null)
					return m_data.GenericAbilityComponent;

				AssignReference();
				return m_data.GenericAbilityComponent;
			} }


			public ProgressionUnlockableComponent ProgressionUnlockableComponent { get {
				if (m_data != null)
					return m_data.ProgressionUnlockableComponent;

				AssignReference();
				return m_data.ProgressionUnlockableComponent;
			} }


			/// <summary>
			/// Resolves on first read like Data, so the four forwarding properties below trigger
			/// the lookup too.
			/// </summary>
			public FocusTraitComponent FocusTraitComponent { get {
				if (m_data != null)
					return m_data.FocusTraitComponent;

				AssignReference();
				return m_data.FocusTraitComponent;
			} }


			public float DamageToFocusRatio { get { return FocusTraitComponent.DamageToFocusRatio; } }

			public int BaseMaxFocus { get { return FocusTraitComponent.BaseMaxFocus; } }

			public float MaxFocusPerLevel { get { return FocusTraitComponent.MaxFocusPerLevel; } }

			public float StartingFocusRatio { get { return FocusTraitComponent.StartingFocusRatio; } }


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

					// The as cast makes an ID of another data type fall back just like an unknown
					// one.
					m_data = ResourceManager.GetGameDataObject(ID) as FocusTraitGameData;
					if (m_data == null)
					{
						m_data = FocusTraitGameData.Empty;

						// Only in play mode is the unresolved ID cleared to Guid.Empty.
						if (UnityEngine.Application.isPlaying)
							ID = Guid.Empty;
					}
				}

			#endregion
		#endregion
	}
}
