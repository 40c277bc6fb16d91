/*
 * Wraps a list of button audio items in a data object and a serializable reference.
 * ButtonAudioEventListGameData reads AudioEventList through the ButtonAudioEventList component
 * found in AssignComponentLinks, or through ButtonAudioEventList.Empty when none is attached. The
 * reference fetches the object from ResourceManager by ID, caches it, and forwards the same list.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class ButtonAudioEventListGameData : GameDataObject
	{
		public const string DataTypeID = "182f1516-36d7-4150-ab3e-bea63dcb7600";
		public const string BundleName = "audio";
		
		private static ButtonAudioEventListGameData s_empty;
		public static ButtonAudioEventListGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ButtonAudioEventListGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		/// <summary>
		/// Null until AssignComponentLinks runs; AudioEventList reads through it without a null
		/// check.
		/// </summary>
		public ButtonAudioEventList ButtonAudioEventList { get; private set; }
		public ButtonAudioItem[] AudioEventList		{ get { return ButtonAudioEventList.AudioEventList; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			ButtonAudioEventList = GetComponent(typeof(ButtonAudioEventList)) as ButtonAudioEventList;
			if (ButtonAudioEventList == null)
			{
				ButtonAudioEventList = Game.GameData.ButtonAudioEventList.Empty;
			}
		}
	}
	
	
	[System.Serializable]
	public class ButtonAudioEventListGameDataReference : GameDataReference
	{
		/// <summary>
		/// Returns the shared static array itself, so every caller gets the same one-entry array.
		/// </summary>
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("182f1516-36d7-4150-ab3e-bea63dcb7600")		// ButtonAudioEventList GameData
		};
		
		private ButtonAudioEventListGameData m_data;
		public ButtonAudioEventListGameData Data
		{
			get
			{
				if (m_data != null)
				{
						return m_data;
				}
				
				AssignReference();
				
				return m_data;
			}
		}
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as ButtonAudioEventListGameData;
			
			if (m_data == null)
			{
				m_data = ButtonAudioEventListGameData.Empty;
				
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		/// <summary>
		/// Resolves on demand as Data does, but reads m_data directly. After AssignReference,
		/// m_data is never null because Empty is the fallback.
		/// </summary>
		public ButtonAudioEventList ButtonAudioEventList { get { if (m_data != null) { return m_data.ButtonAudioEventList; } else { AssignReference(); return m_data.ButtonAudioEventList; } } }
		public ButtonAudioItem[] AudioEventList		{ get { return ButtonAudioEventList.AudioEventList; } }	
	}
}
