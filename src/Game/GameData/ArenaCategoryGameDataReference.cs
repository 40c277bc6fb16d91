/*
 * Lazily resolves a serialized ID into an ArenaCategoryGameData and forwards the category's name,
 * description and priority. The first read of Data or of the component shortcut runs
 * AssignReference. That call caches the ResourceManager result in m_data, or the shared Empty
 * object when the ID gives no object of this type. Every forwarded member reads through the
 * component shortcut.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class ArenaCategoryGameDataReference : Onyx.GameDataReference
	{
		public ArenaCategoryGameDataReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) ArenaCategory 
		/// GameDataReference struct in ArenaCategoryGameDataReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("44b3022c-5bfd-492f-aa71-f48ad2076c3e"),
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private ArenaCategoryGameData m_data;

		public ArenaCategoryGameData Data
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

		public override void AssignReference()
		{
			base.AssignReference();
			

			m_data = ResourceManager.GetGameDataObject(ID) as ArenaCategoryGameData;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				m_data = ArenaCategoryGameData.Empty;

				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}


		public ArenaCategoryComponent ArenaCategoryComponent { get { if (m_data!=null) { return m_data.ArenaCategoryComponent; } AssignReference(); return m_data.ArenaCategoryComponent; } }

		/// <summary>
		/// This is a GuiStringTable ID, not text; the GetDisplayName overloads below return the
		/// text.
		/// </summary>
		public int DisplayName { get { return ArenaCategoryComponent.DisplayName; } }
		public string GetDisplayName() { return ArenaCategoryComponent.GetDisplayName(); }
		public string GetDisplayName(Gender gender) { return ArenaCategoryComponent.GetDisplayName(gender); }

		public int Description { get { return ArenaCategoryComponent.Description; } }
		public string GetDescription() { return ArenaCategoryComponent.GetDescription(); }
		public string GetDescription(Gender gender) { return ArenaCategoryComponent.GetDescription(gender); }

		/// <summary>
		/// ArenaCategoryGameData.CompareTo sorts higher priority first and breaks ties by
		/// DisplayName ID ascending; for example, priorities 5 and 2 order the 5 first.
		/// </summary>
		public int Priority { get { return ArenaCategoryComponent.Priority; } }
	}
}
