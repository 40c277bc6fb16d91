/*
 * Lazily resolves a serialized ID into an AnchorPointAttachmentListDataType and exposes its
 * attachment list. The first read of Data or of the component shortcut runs AssignReference. That
 * call caches the ResourceManager result in m_data, or the shared Empty instance when the ID gives
 * no object of this type. Empty creates its object on first access, so m_data is set once that
 * call returns.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class AnchorPointAttachmentListDataTypeReference : Onyx.GameDataReference
	{
		public AnchorPointAttachmentListDataTypeReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) AnchorPointAttachmentList 
		/// GameDataReference struct in AnchorPointAttachmentListDataTypeReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("2acdc4f4-3e74-45ac-b3cd-242160ebb17d"),
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private AnchorPointAttachmentListDataType m_data;

		public AnchorPointAttachmentListDataType Data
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
			

			m_data = ResourceManager.GetGameDataObject(ID) as AnchorPointAttachmentListDataType;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				m_data = AnchorPointAttachmentListDataType.Empty;

				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}


		public AnchorPointAttachmentListComponent AnchorPointAttachmentListComponent { get { if (m_data!=null) { return m_data.AnchorPointAttachmentListComponent; } AssignReference(); return m_data.AnchorPointAttachmentListComponent; } }

		/// <summary>
		/// Reads through the component shortcut, so the first access of this list can trigger the
		/// lookup; after a fallback it returns whatever the empty component holds.
		/// </summary>
		public AnchorPointAttachmentItem[] AnchorPointAttachmentList { get { return AnchorPointAttachmentListComponent.AnchorPointAttachmentList; } }
	}
}
