/*
 * Resolves a serialized GUID to a ship-duel image data object on first access and forwards its
 * images and ship type. A failed or mistyped lookup caches ShipDuelImageGameData.Empty, whose
 * getter builds it on demand, so Data is non-null after resolution; ID is cleared only while
 * playing.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipDuelImageGameDataReference : GameDataReference
	{
		static Guid[] s_dataTypeIDs = new Guid[] { new Guid(ShipDuelImageGameData.DataTypeID) };

		ShipDuelImageGameData m_data;

		public ShipDuelImageGameDataReference()
		{
		}
		
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		public ShipDuelImageGameData Data
		{
			get
			{
				if (m_data != null)
					return m_data;

				AssignReference();
									
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();

			// GetGameDataObject and the image properties all reach this lookup through Data or the
			// component property when nothing is cached yet.
			m_data = ResourceManager.GetGameDataObject(ID) as ShipDuelImageGameData;
			if (m_data == null)
			{
				m_data = ShipDuelImageGameData.Empty;

				if (Application.isPlaying)
					ID = Guid.Empty;
			}
		}
		
		public ShipDuelImageComponent ShipDuelImageComponent
		{
			get
			{
								if (m_data != null)
					return m_data.ShipDuelImageComponent;
				
				AssignReference();
				return m_data.ShipDuelImageComponent;
			}
		}
		
						public ShipDuelDamageImage[] Images
		{
			get { return ShipDuelImageComponent.Images; }
		}
		
				
								public ShipType ShipType
		{
			get { return ShipDuelImageComponent.ShipType; }
		}
		
				
					}
}
