/*
 * Serializable reference to an AttributeGameData by GUID, resolved on first use of Data or
 * AttributeComponent through AssignReference and then cached in m_data. A failed lookup, or an
 * object of another type, yields AttributeGameData.Empty and, during play, also clears the stored
 * ID. The attribute fields at the end all go through the AttributeComponent property, so reading
 * any of them resolves the reference first.
 */
using System;
using Onyx;
using Game.GameData;

namespace Game.GameData
{
	[Serializable]
	public class AttributeGameDataReference : GameDataReference
	{
		/// <summary>
		/// Built from AttributeGameData.DataTypeID so the reference and the data class share one
		/// type ID constant.
		/// </summary>
		private static readonly Guid[] s_dataTypeIDs =
		{
			new Guid(AttributeGameData.DataTypeID)
		};
		
		private AttributeGameData m_data = null;
		
		public AttributeGameDataReference() : base () { }
		
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public AttributeGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				
				// AssignReference leaves m_data as either the found object or
				// AttributeGameData.Empty, which is never null, so the return below needs no
				// second check.
				AssignReference();
				
				return m_data;
			}
		}
		

		/// <summary>
		/// base.AssignReference runs before the lookup. The result stays cached until this method
		/// runs again, so Data does not reflect a later change to ID until then.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as AttributeGameData;
			if (m_data == null)
			{
				m_data = AttributeGameData.Empty;
				// Clearing the ID only in play mode keeps the authored value intact in the editor.
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public AttributeComponent AttributeComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AttributeComponent;
				}
				
				AssignReference();
				
				return m_data.AttributeComponent;
			}
		}
		
		public AttributeType Type { get { return this.AttributeComponent.Type; } }
		public int DisplayName { get { return this.AttributeComponent.DisplayName; } }
		public string GetDisplayName() { return this.AttributeComponent.GetDisplayName(); }
		public string GetDisplayName(Gender gender) { return this.AttributeComponent.GetDisplayName(gender); }
		public int ShortName { get { return this.AttributeComponent.ShortName; } }
		public string GetShortName() { return this.AttributeComponent.GetShortName(); }
		public string GetShortName(Gender gender) { return this.AttributeComponent.GetShortName(gender); }
		public int Description { get { return this.AttributeComponent.Description; } }
		public string GetDescription() { return this.AttributeComponent.GetDescription(); }
		public string GetDescription(Gender gender) { return this.AttributeComponent.GetDescription(gender); }
		public int BonusesFormatString { get { return this.AttributeComponent.BonusesFormatString; } }
		public string GetBonusesFormatString() { return this.AttributeComponent.GetBonusesFormatString(); }
		public string GetBonusesFormatString(Gender gender) { return this.AttributeComponent.GetBonusesFormatString(gender); }
		public string Icon { get { return this.AttributeComponent.Icon; } }
		public GlossaryEntryGameData GlossaryEntry { get { return this.AttributeComponent.GlossaryEntry; } }
		public Guid GlossaryEntryID { get { return this.AttributeComponent.GlossaryEntryID; } }
	}
}
