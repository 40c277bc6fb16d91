/*
 * Resolves a serialized ID into an AmbientAnimationGameData object on first use and forwards its
 * animation settings through typed properties. Reading Data, AmbientAnimationComponent or the
 * implicit conversion runs AssignReference when nothing is cached yet. AssignReference asks
 * ResourceManager for the object by ID and caches it in m_data. When the lookup gives nothing of
 * the right type, it falls back to AmbientAnimationGameData.Empty. Every settings property reads
 * through AmbientAnimationComponent, so reading any of them can cause the load.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class AmbientAnimationGameDataReference : Onyx.GameDataReference
	{
		public AmbientAnimationGameDataReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) AmbientAnimation 
		/// GameDataReference struct in AmbientAnimationGameDataReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("08dd336e-7abe-4af9-a538-786b9f31c3d9"),
		};

		public override Guid[] GetDataTypes()
		{
			// Every instance returns the same static array, so writing into its elements would
			// change the result for all references of this type.
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private AmbientAnimationGameData m_data;

		public AmbientAnimationGameData Data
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

		public static implicit operator AmbientAnimationGameData(AmbientAnimationGameDataReference reference)
		{
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			

			// The as-cast turns an object of another data type into null, so an ID naming the
			// wrong kind of data takes the same fallback path as an ID that finds nothing.
			m_data = ResourceManager.GetGameDataObject(ID) as AmbientAnimationGameData;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				m_data = AmbientAnimationGameData.Empty;

				if (Application.isPlaying)
				{
					// In play mode the ID is cleared once the fallback is used; outside play mode
					// the ID is left as it was set.
					ID = Guid.Empty;
				}
			}
		}


		public AmbientAnimationComponent AmbientAnimationComponent { get { if (m_data!=null) { return m_data.AmbientAnimationComponent; } AssignReference(); return m_data.AmbientAnimationComponent; } }

		public string Controller { get { return AmbientAnimationComponent.Controller; } }
		public float ExitTime { get { return AmbientAnimationComponent.ExitTime; } }
		public bool ClearProps { get { return AmbientAnimationComponent.ClearProps; } }
		public bool ShowPropsOnInstant { get { return AmbientAnimationComponent.ShowPropsOnInstant; } }
		public PropInfoGameData Props { get { return AmbientAnimationComponent.Props; } }
		public Guid PropsID { get { return AmbientAnimationComponent.PropsID; } }
		public bool KithAnimation { get { return AmbientAnimationComponent.KithAnimation; } }
		public CreatureRigTypeGameData ValidCreatureRig { get { return AmbientAnimationComponent.ValidCreatureRig; } }
		public Guid ValidCreatureRigID { get { return AmbientAnimationComponent.ValidCreatureRigID; } }
		public WeaponHideType HideWeapons { get { return AmbientAnimationComponent.HideWeapons; } }
		public AmbientAnimationConversationSetting AnimationConversationSetting { get { return AmbientAnimationComponent.AnimationConversationSetting; } }
		public bool DisableStealthDetection { get { return AmbientAnimationComponent.DisableStealthDetection; } }
	}
}
