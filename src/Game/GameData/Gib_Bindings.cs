/*
 * Defines gib data tagged with the attacks bundle name: an attach point and an array of keyword
 * effects held on a GibComponent. It also defines a serializable reference that resolves to that
 * data. The data object links the component in AssignComponentLinks, falling back to the
 * component's Empty instance, and both classes expose AttachPoint and Effects by reading through
 * that component. The reference looks up its ID on first use, caches the result, and substitutes
 * the shared Empty object when the ID does not resolve to this type.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData 
{
	public class GibGameData : GameDataObject
	{
		public const string DataTypeID = "f5b2fb3b-3617-4dba-ba55-da9f3ff9fa31";
		public const string BundleName = "attacks";
		
		
		static GibGameData s_empty;
		
		public GibGameData()
		{
		}
		
		
		public static GibGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GibGameData();
					s_empty.InitEmptyGameDataObject();
				}
			
				return s_empty;
			}
		}
		
		
		public GibComponent GibComponent
		{
			get;
			private set;
		}
		public EffectAttachType AttachPoint
		{
			get { return this.GibComponent.AttachPoint; }
		}
		public KeywordEffect[] Effects
		{
			get { return this.GibComponent.Effects; }
		}
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			// The as-cast gives null both when no component is found and when the one found is
			// another type; either way Empty is stored.
			GibComponent = GetComponent(typeof(GibComponent)) as GibComponent;
			if (GibComponent == null)
			{
				GibComponent = Game.GameData.GibComponent.Empty;
			}
		}
	}




	[Serializable]
	public class GibGameDataReference : GameDataReference
	{
		GibGameData m_data;
		
		public GibGameDataReference()
			: base()
		{
		}
		
		
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		
		public GibGameData Data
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
		
		
		/// <summary>
		/// After the base call, the typed lookup replaces any cached object, so calling this again
		/// re-reads the current ID.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as GibGameData;
			
			if (m_data == null)
			{
				// generic empty for invalid id
				m_data = GibGameData.Empty;
				
				// invalid id
				if (Application.isPlaying)
				{
					// Only during play; in the editor the unresolved ID is kept.
					ID = System.Guid.Empty;
				}
			}
		}
		
		
		public GibComponent GibComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.GibComponent;
				}
				
				AssignReference();
				return m_data.GibComponent;
			}
		}
		
		
		public EffectAttachType AttachPoint
		{
			get { return this.GibComponent.AttachPoint; }
		}
		public KeywordEffect[] Effects
		{
			get { return this.GibComponent.Effects; }
		}


		
		static private System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new System.Guid("f5b2fb3b-3617-4dba-ba55-da9f3ff9fa31")
		};
	}

}
