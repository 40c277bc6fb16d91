/*
 * Holds stealth detection settings, namely a hearing radius and a vision angle and distance, and a
 * reference type that resolves to them lazily. When components are linked, the data object
 * attaches its component, falling back to a shared empty one if none is present. The reference
 * resolves its ID through ResourceManager on first read, substitutes the shared empty data when
 * nothing matches, and forwards the same three values.
 */
namespace Game.GameData
{
	using System;
	using Onyx;
	using UnityEngine;

	public class StealthDetectionGameData : GameDataObject 
	{
		public const string DataTypeID = "19a1bf94-3754-46d0-81a9-ef152733b7be";
		public const string BundleName = "characters";
		private static StealthDetectionGameData s_empty;
		public static StealthDetectionGameData Empty 
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new StealthDetectionGameData();

					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public StealthDetectionComponent StealthDetectionComponent { get; private set; }
		public float HearingRadius { get { return StealthDetectionComponent.HearingRadius; } }
		public float VisionAngle { get { return StealthDetectionComponent.VisionAngle; } }
		public float VisionDistance { get { return StealthDetectionComponent.VisionDistance; } }

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			// A missing component is replaced by the shared empty component, so the three
			// forwarding properties have something to read.
			StealthDetectionComponent = GetComponent( typeof(StealthDetectionComponent) ) as StealthDetectionComponent;
			
			if(StealthDetectionComponent == null)
			{
				StealthDetectionComponent = GameData.StealthDetectionComponent.Empty;	
			}
		}
	}
	
	[Serializable]
	public class StealthDetectionGameDataReference : GameDataReference
	{
		/// <summary>
		/// Filled by the first AssignReference call, after which Data and the forwarding properties
		/// return it without another lookup.
		/// </summary>
		private StealthDetectionGameData m_data;
	
		public	StealthDetectionGameDataReference() : base() {}
	
		private static Guid[] s_dataTypeIDs = new Guid[] {
			new Guid( StealthDetectionGameData.DataTypeID )
		};
	
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
	
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
	
		public StealthDetectionGameData Data
		{
			get
			{
				if(m_data != null)
				{
					return m_data;
				}	
				
				AssignReference();
				
				return m_data;
			}
		}
	
		/// <summary>
		/// Calls the base first, then looks up the ID. The "as" cast turns both a missing object
		/// and one of another type into the Empty fallback.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();	
			
			m_data = ResourceManager.GetGameDataObject( ID ) as StealthDetectionGameData;					
				
			if(m_data == null)
			{
				m_data = StealthDetectionGameData.Empty;
				
				if(Application.isPlaying)
				{
					ID = Guid.Empty;//Fail future lookups. Don't try to find it every time one of this type is accessed.		
				}
			}			
		}
	
		/// <summary>
		/// Triggers resolution on first read, so the three properties below work on a fresh
		/// reference.
		/// </summary>
		public StealthDetectionComponent StealthDetectionComponent
		{
			get 
			{ 
				if (m_data != null)
                {
					return m_data.StealthDetectionComponent;
                }

				AssignReference();

				return m_data.StealthDetectionComponent;
			}
		}
		public float HearingRadius { get { return StealthDetectionComponent.HearingRadius; } }
		public float VisionAngle { get { return StealthDetectionComponent.VisionAngle; } }
		public float VisionDistance { get { return StealthDetectionComponent.VisionDistance; } }
	}
}
