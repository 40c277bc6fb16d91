/*
 * Base of the game's plain (non-component) objects that are saved and referenced by ID: items,
 * abilities, attacks, status effects, mods. Each gets a unique ID when created, keeps it through
 * saving and loading, and can be found again by it with FindObjectByID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Onyx
{
	[Serializable]
	public class OnyxObject : IPersistentData, IPersistentDataJson, IUniqueID
	{
		public static readonly Guid TypeID = new Guid("0c4f5e2a-9b7d-4e61-8a3f-6d2b1e9c7a50");
		public const int SaveVersion = 1;

		/// <summary>
		/// Every live object by its unique ID; weak, so the registry doesn't keep objects alive.
		/// </summary>
		private static readonly Dictionary<Guid, WeakReference<OnyxObject>> s_objectsByID = new Dictionary<Guid, WeakReference<OnyxObject>>();

		private Guid m_uniqueID;

		public OnyxObject()
		{
			SetUniqueID(Guid.NewGuid());
		}

		public Guid GetUniqueID()
		{
			return m_uniqueID;
		}

		private void SetUniqueID(Guid uniqueID)
		{
			lock (s_objectsByID)
			{
				WeakReference<OnyxObject> reference;
				OnyxObject registered;
				if (m_uniqueID != Guid.Empty && s_objectsByID.TryGetValue(m_uniqueID, out reference)
					&& reference.TryGetTarget(out registered) && registered == this)
				{
					s_objectsByID.Remove(m_uniqueID);
				}
				m_uniqueID = uniqueID;
				s_objectsByID[uniqueID] = new WeakReference<OnyxObject>(this);
			}
		}

		public static OnyxObject FindObjectByID(Guid uniqueID)
		{
			lock (s_objectsByID)
			{
				WeakReference<OnyxObject> reference;
				OnyxObject onyxObject;
				if (s_objectsByID.TryGetValue(uniqueID, out reference))
				{
					if (reference.TryGetTarget(out onyxObject))
					{
						return onyxObject;
					}
					s_objectsByID.Remove(uniqueID);
				}
				return null;
			}
		}

		/// <summary>
		/// Forgets every object, when a game is reset.
		/// </summary>
		public static void ClearInstanceList()
		{
			lock (s_objectsByID)
			{
				s_objectsByID.Clear();
			}
		}

		/// <summary>
		/// How many objects are alive, by type, most numerous first (for the debug overlay).
		/// </summary>
		public static string GetCountDebug()
		{
			Dictionary<string, int> counts = new Dictionary<string, int>();
			int total = 0;
			lock (s_objectsByID)
			{
				foreach (WeakReference<OnyxObject> reference in s_objectsByID.Values)
				{
					OnyxObject onyxObject;
					if (reference.TryGetTarget(out onyxObject))
					{
						string typeName = onyxObject.GetType().Name;
						int count;
						counts.TryGetValue(typeName, out count);
						counts[typeName] = count + 1;
						++total;
					}
				}
			}
			StringBuilder text = new StringBuilder();
			text.AppendLine("-- Total OnyxObjects " + total + " --");
			foreach (KeyValuePair<string, int> pair in counts.OrderByDescending(pair => pair.Value))
			{
				text.AppendLine(pair.Key + " " + pair.Value);
			}
			return text.ToString();
		}

		#region IPersistentData

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		public virtual void PreSave()
		{
		}

		public virtual bool ShouldSave()
		{
			return true;
		}

		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteGuid(writer, m_uniqueID);
		}

		/// <summary>
		/// Writes nothing itself: subclasses write their properties straight after calling it.
		/// </summary>
		public virtual void SaveJson(StringBuilder writer)
		{
		}

		public virtual void Load(BinaryReader reader, int version)
		{
			SetUniqueID(PersistentUtils.ReadGuid(reader));
		}

		public virtual void LoadJson(JsonTextReader jsonReader)
		{
		}

		public virtual void PostLoad()
		{
		}

		#endregion
	}
}
