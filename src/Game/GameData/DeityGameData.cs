/*
 * Wraps a deity record from the "factions" bundle and forwards its name and disposition lists to
 * the attached DeityComponent. A serializable reference turns a stored ID into that record on
 * first use. AssignComponentLinks must run before any forwarding member is read, because
 * DeityComponent stays null until then. The reference caches the object it resolves and falls back
 * to the shared Empty instance when the lookup fails.
 */
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
	public class DeityGameData : GameDataObject, IDisplayName, IStatCheckDisplayName
	{
		public new const string DataTypeID = "be41c6c3-8071-4008-995c-2f0b117b8979";

		public new const string BundleName = "factions";

		private static DeityGameData s_empty;

		/// <summary>
		/// Built lazily on the first read and shared after that, so every failed reference lookup
		/// for this type returns this same object.
		/// </summary>
		public new static DeityGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DeityGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public DeityComponent DeityComponent
		{
			get;
			private set;
		}

		public int DisplayName => DeityComponent.DisplayName;

		public List<DispositionGameData> PositiveDispositions => DeityComponent.PositiveDispositions;

		public List<DispositionGameData> NegativeDispositions => DeityComponent.NegativeDispositions;

		public string GetDisplayName()
		{
			return DeityComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return DeityComponent.GetDisplayName(gender);
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// When no DeityComponent is attached, the component type's Empty instance is used
			// instead, and the forwarding members read from it.
			DeityComponent = (GetComponent(typeof(DeityComponent)) as DeityComponent);
			if (DeityComponent == null)
			{
				DeityComponent = Game.GameData.DeityComponent.Empty;
			}
		}

		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}

		public string GetNameForStatCheck(Gender gender)
		{
			// Formats GUI string 2586 with two arguments: the priest class name for this gender
			// first, then this deity's gendered name.
			return GuiStringTable.Format(2586, new object[2]
			{
				GlobalReferencesGameData.Instance.PriestClass.GetName(gender),
				GetName(gender)
			});
		}
	}
	[Serializable]
	public class DeityGameDataReference : GameDataReference
	{
		private DeityGameData m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("be41c6c3-8071-4008-995c-2f0b117b8979")
		};

		public DeityGameData Data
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

		public DeityComponent DeityComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.DeityComponent;
				}
				AssignReference();
				return m_data.DeityComponent;
			}
		}

		public int DisplayName => DeityComponent.DisplayName;

		public List<DispositionGameData> PositiveDispositions => DeityComponent.PositiveDispositions;

		public List<DispositionGameData> NegativeDispositions => DeityComponent.NegativeDispositions;

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			// The as-cast yields null both when the lookup returns nothing and when it returns
			// another type. In play mode the ID is then cleared to Guid.Empty, while in the editor
			// the authored ID is left alone.
			m_data = (ResourceManager.GetGameDataObject(ID) as DeityGameData);
			if (m_data == null)
			{
				m_data = DeityGameData.Empty;
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public string GetDisplayName()
		{
			return DeityComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return DeityComponent.GetDisplayName(gender);
		}
	}
}
