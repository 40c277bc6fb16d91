using Onyx;
using Newtonsoft.Json;
using UnityEngine;
using System;

namespace Game.GameData
{
	/// <summary>
	/// Component containing names for items that can be clicked on to talk to
	/// </summary>
	public class TalkingItemComponent : Onyx.GameDataComponent
	{
		private static TalkingItemComponent s_empty = null;

		public TalkingItemComponent() { }

		public static TalkingItemComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new TalkingItemComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// The guid string for this item (guid shared with ClickableMaterial in the Materials asset).
		/// Clickable items should always have this wired up in prefab.
		/// </summary>
		private string m_itemGuidString = null;
		public string ItemGuidString
		{
			get { return m_itemGuidString; }
			private set { m_itemGuidString = value; }
		}

		/// <summary>
		/// Optional name of the script to run when this item is clicked on
		/// </summary>
		private string m_scriptName = null;
		public string ScriptName
		{
			get { return m_scriptName; }
			private set { m_scriptName = value; }
		}

		/// <summary>
		/// Optional prefab name of the object holding this clickable item.
		/// </summary>
		private string m_talkingItemPrefab = null;
		public string TalkingItemPrefab
		{
			get { return m_talkingItemPrefab; }
			private set { m_talkingItemPrefab = value; }
		}

		private SpeakerGameData m_speaker = null;
		public SpeakerGameData Speaker
		{
			get { return m_speaker; }
			private set { m_speaker = value; }
		}
		
		System.Guid m_speakerID;
		public System.Guid SpeakerID
		{
			get { return m_speakerID; }
			private set { m_speakerID = value; }
		}

		/// <summary>
		/// This ID comes from the actual TalkingItem game data.
		/// </summary>
		private System.Guid m_talkingItemGuid = System.Guid.Empty;
		public System.Guid TalkingItemGuid
		{
			get
			{
				if (m_talkingItemGuid == System.Guid.Empty)
				{
					m_talkingItemGuid = new System.Guid(ItemGuidString);
				}
				return m_talkingItemGuid;
			}
		}

		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			Speaker = gameDataManager.GetGameDataObject(SpeakerID) as SpeakerGameData;
			if (Speaker == null)
			{
				Speaker = SpeakerGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			Speaker = SpeakerGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("ItemGuidString"))
					{
						ItemGuidString = jsonReader.ReadAsString();
					}					
					else if (propName.Equals("ScriptName"))
					{
						ScriptName = jsonReader.ReadAsString();
					}					
					else if (propName.Equals("TalkingItemPrefab"))
					{
						TalkingItemPrefab = jsonReader.ReadAsString();
					}	
					else if (propName.Equals("SpeakerID"))
					{
						SpeakerID = new System.Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
