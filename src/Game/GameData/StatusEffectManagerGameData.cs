/*
 * Holds the status effect manager data: tables of per-type data, per-event text metadata and
 * keyword-to-chatter mappings, plus a reference type that resolves to it lazily. The data object
 * links its component when components are assigned, falling back to a shared empty component. Its
 * forwarding properties read through that component. A static Instance gives a shared entry point,
 * and the two string helpers use the event type's integer value as an index into the event
 * metadata array.
 */
namespace Game.GameData
{
	using System;
	using Onyx;
	using UnityEngine;

	public class StatusEffectManagerGameData : GameDataObject 
	{
		public const string DataTypeID = "6c2b3a41-081e-44e9-87bd-6746dd0cdf3a";
		public const string BundleName = "statuseffects";
		private static StatusEffectManagerGameData s_empty;
		public static StatusEffectManagerGameData Empty 
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new StatusEffectManagerGameData();

					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// Cached result of the first lookup. If the lookup returns null, the field stays null and
		/// the next access looks up again.
		/// </summary>
		private static StatusEffectManagerGameData s_instance;
		public static StatusEffectManagerGameData Instance
		{
			get
			{
				if(s_instance == null)
				{
					s_instance = ResourceManager.GetFirstGameDataObject<StatusEffectManagerGameData>();
				}
				
				return s_instance;
			}
		}
		
		public StatusEffectManagerComponent StatusEffectManagerComponent { get; private set; }
		public StatusEffectTypeData[] StatusEffectTypeData { get { return StatusEffectManagerComponent.StatusEffectTypeData; } }
		public StatusEffectEventTypeMetadata[] StatusEffectEventTypeData { get { return StatusEffectManagerComponent.StatusEffectEventTypeData; } }
		public StatusEffectKeywordToChatter[] KeywordToChatter { get { return StatusEffectManagerComponent.KeywordToChatter; } }

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			// The "as" cast gives null when no matching component is attached. The fallback below
			// replaces that null, so the forwarding properties have a component to read.
			StatusEffectManagerComponent = GetComponent( typeof(StatusEffectManagerComponent) ) as StatusEffectManagerComponent;
			
			if(StatusEffectManagerComponent == null)
			{
				StatusEffectManagerComponent = GameData.StatusEffectManagerComponent.Empty;	
			}
		}

		/// <summary>
		/// Precondition: StatusEffectEventTypeData has an entry at index (int)eventType, otherwise
		/// the indexer throws. A negative FormatString marks that no string is set. For example, an
		/// entry holding -1 returns string.Empty instead of looking up text.
		/// </summary>
		public string GetStatusEffectEventFormatString(StatusEffectEventType eventType)
		{
			if(StatusEffectEventTypeData[(int)eventType].FormatString >= 0)
			{
				return StatusEffectEventTypeData[(int)eventType].GetFormatString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Follows the same indexing rule and negative-ID check as the format string, but reads the
		/// standalone string ID.
		/// </summary>
		public string GetStatusEffectEventStandaloneString(StatusEffectEventType eventType)
		{
			if(StatusEffectEventTypeData[(int)eventType].StandaloneString >= 0)
			{
				return StatusEffectEventTypeData[(int)eventType].GetStandaloneString();
			}
			return string.Empty;
		}
	}
	
	[Serializable]
	public class StatusEffectManagerGameDataReference : GameDataReference
	{
		/// <summary>
		/// Null until the first AssignReference call, then reused.
		/// </summary>
		private StatusEffectManagerGameData m_data;
	
		public	StatusEffectManagerGameDataReference() : base() {}
	
		private static Guid[] s_dataTypeIDs = new Guid[] {
			new Guid( StatusEffectManagerGameData.DataTypeID )
		};
	
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
	
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
	
		public StatusEffectManagerGameData Data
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
		/// Calls the base first, then resolves the ID through ResourceManager. A missing or wrongly
		/// typed object becomes the shared Empty instance.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();	
			
			m_data = ResourceManager.GetGameDataObject( ID ) as StatusEffectManagerGameData;					
				
			if(m_data == null)
			{
				m_data = StatusEffectManagerGameData.Empty;
				
				if(Application.isPlaying)
				{
					ID = Guid.Empty;//Fail future lookups. Don't try to find it every time one of this type is accessed.		
				}
			}			
		}
	
		/// <summary>
		/// Resolves lazily like Data, so the three properties below can be read on a fresh
		/// reference.
		/// </summary>
		public StatusEffectManagerComponent StatusEffectManagerComponent
		{
			get 
			{ 
				if (m_data != null)
                {
					return m_data.StatusEffectManagerComponent;
                }

				AssignReference();

				return m_data.StatusEffectManagerComponent;
			}
		}

		public StatusEffectTypeData[] StatusEffectTypeData { get { return StatusEffectManagerComponent.StatusEffectTypeData; } }
		public StatusEffectEventTypeMetadata[] StatusEffectEventTypeData { get { return StatusEffectManagerComponent.StatusEffectEventTypeData; } }
		public StatusEffectKeywordToChatter[] KeywordToChatter { get { return StatusEffectManagerComponent.KeywordToChatter; } }
	}
}
