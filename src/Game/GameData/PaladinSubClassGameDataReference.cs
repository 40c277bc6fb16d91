/*
 * Resolves a holy-warrior subclass record from its ID on first use, caching it and falling back to
 * the shared empty subclass record when the lookup fails. It exposes both the inherited
 * character-subclass component and the subclass's own component, and it passes the order and order
 * ID through the latter. An implicit conversion lets the reference stand wherever the record
 * itself is expected.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	[Serializable]
	public class PaladinSubClassGameDataReference : Onyx.GameDataReference
	{
		private readonly static System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new Guid("503ac556-334d-4a06-abae-aea9556fd302"),
		};

		private PaladinSubClassGameData m_data = null;

		public PaladinSubClassGameDataReference()
		{
		}

		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public PaladinSubClassGameData Data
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
		/// Goes through Data, so converting triggers the lookup; converting a null reference throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator PaladinSubClassGameData(PaladinSubClassGameDataReference reference)
		{
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as PaladinSubClassGameData;
			if(m_data == null)
			{
				m_data = PaladinSubClassGameData.Empty;
				// During play the ID is cleared to Guid.Empty after a failed lookup; in the editor
				// it is left as authored.
				if(UnityEngine.Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}


		/// <summary>
		/// Comes from the character-subclass record type the subclass record inherits, not from the
		/// subclass component.
		/// </summary>
		public CharacterSubClassComponent CharacterSubClassComponent
		{
			get
			{
				if(m_data != null)
				{
					return m_data.CharacterSubClassComponent;
				}

				AssignReference();
				return m_data.CharacterSubClassComponent;
			}
		}
		
		public PaladinSubClassComponent PaladinSubClassComponent
		{
			get
			{
				if(m_data != null)
				{
					return m_data.PaladinSubClassComponent;
				}

				AssignReference();
				return m_data.PaladinSubClassComponent;
			}
		}



        
        public PaladinOrderGameData PaladinOrder
        {
		    get
		    {
		        return this.PaladinSubClassComponent.PaladinOrder;
		    }
		}
		
		public System.Guid PaladinOrderID
		{
		    get
		    {
		        return this.PaladinSubClassComponent.PaladinOrderID;
		    }
		}
        

	}
}
