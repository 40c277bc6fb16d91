/*
 * Keeps an in-memory registry of GameDataObject instances, held both in a dictionary keyed by ID
 * and in a list that queries scan in order, with one reader-writer lock guarding both. A static
 * constructor scans the assembly once by reflection, mapping each subclass's DataTypeID constant
 * to its type and, where present, to its BundleName constant. Objects enter through
 * AddGameDataObjects or OverrideGameDataObjects. A reload cycle can call ClearAliveFlags, let
 * overrides set IsAlive back to true on objects still present, then drop the rest with
 * ClearDeadGameDataObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Onyx
{
	public class GameDataManager : IGameDataProvider
	{
		// *************************************
		// Fields
		// *************************************

		private Dictionary<Guid, GameDataObject> m_gameDataObjectLookup = new Dictionary<Guid, GameDataObject>(5000);
		/// <summary>
		/// Must hold exactly the objects in the dictionary; every change to either collection
		/// happens under the write lock so the two never disagree.
		/// </summary>
		private List<GameDataObject> m_gameDataObjectList = new List<GameDataObject>(5000);
		/// <summary>
		/// Read lock for scans and flag writes, write lock for changes to the collections; methods
		/// release one before taking the other, as a default ReaderWriterLockSlim does not allow
		/// recursion.
		/// </summary>
		private ReaderWriterLockSlim m_gameDataLock = new ReaderWriterLockSlim();

		/// <summary>
		/// Filled once in the static constructor and only read afterwards, so these are accessed
		/// without the lock.
		/// </summary>
		private static Dictionary<Guid, Type> m_gameDataTypeLookup;
		private static Dictionary<Guid, string> m_gameDataBundleNameLookup;

		// *************************************
		// Constructor
		// *************************************

		static GameDataManager()
		{
			m_gameDataTypeLookup = new Dictionary<Guid, Type>(200);
			m_gameDataBundleNameLookup = new Dictionary<Guid, string>(5000);

			// Only subclasses, direct or indirect, declared in the same assembly as GameDataObject
			// are registered.
			IEnumerable<Type> typesToInspect = typeof(GameDataObject).Assembly.GetTypes()
				.Where(type => type.IsSubclassOf(typeof(GameDataObject)));
			
			foreach (Type type in typesToInspect)
			{
				// GetRawConstantValue needs DataTypeID to be a const field, and its string must
				// parse as a Guid or the static constructor throws.
				FieldInfo idField = type.GetField("DataTypeID");

				if (idField != null)
				{
					object idRawValue = idField.GetRawConstantValue();
					Guid typeId = new Guid((string)idRawValue);

					// On a duplicate ID the first type found is kept; the later type is logged and
					// its bundle name is never recorded.
					if (m_gameDataTypeLookup.ContainsKey(typeId))
					{
						Debug.LogError("SERIOUS: There are multiple gamedata types with the same DataTypeID '" + typeId + "'.");
					}
					else
					{
						m_gameDataTypeLookup.Add(typeId, type);

						FieldInfo bundleField = type.GetField("BundleName");

						if (bundleField != null)
						{
							// A type without a BundleName constant gets no entry, so
							// GetGameDataBundleByTypeId returns an empty string for it.
							m_gameDataBundleNameLookup.Add(typeId, (string)bundleField.GetRawConstantValue());
						}
					}
				}
			}
		}

		// *************************************
		// Game Database Type Lookup
		// *************************************

		public static Type GetGameDataTypeById(Guid id)
		{
			Type result = null;
			m_gameDataTypeLookup.TryGetValue(id, out result);

			return result;
		}

		public static string GetGameDataBundleByTypeId(Guid id)
		{
			string result;
			if (!m_gameDataBundleNameLookup.TryGetValue(id, out result))
				result = string.Empty;

			return result;
		}

		/// <summary>
		/// Linear scan over the registered types, matching the exact type only, so passing a base
		/// or derived type returns Guid.Empty.
		/// </summary>
		public static Guid GetGameDataTypeIdByType(Type dataType)
		{
			foreach (KeyValuePair<Guid, Type> pair in m_gameDataTypeLookup)
			{
				if (pair.Value == dataType)
				{
					return pair.Key;
				}
			}

			return Guid.Empty;
		}

		#region Database Management
		// *************************************
		// Database Management
		// *************************************


		public void ClearAliveFlags()
		{
			// Setting a flag changes no collection, so a read lock is enough here.
			this.m_gameDataLock.EnterReadLock();
			try
			{
                foreach (GameDataObject data in this.m_gameDataObjectList)
				{
					data.IsAlive = false;
				}
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}
		}

		public void ClearDeadGameDataObjects()
		{
			this.m_gameDataLock.EnterWriteLock();
			try
			{
				int numRemoved = 0;

				// Walks backwards so RemoveAt never shifts an unvisited index; for [A alive, B
				// dead, C dead], i=2 removes C, i=1 removes B, i=0 keeps A, logging 2.
				for (int i = this.m_gameDataObjectList.Count - 1; i >= 0; --i)
				{
					GameDataObject checkObj = this.m_gameDataObjectList[i];

					if (!checkObj.IsAlive)
					{
						this.m_gameDataObjectList.RemoveAt(i);
						this.m_gameDataObjectLookup.Remove(checkObj.ID);

						++numRemoved;
					}
				}

				Debug.Log("Unloaded " + numRemoved.ToString() + " dead GameDataObjects.");
			}
			finally
			{
				this.m_gameDataLock.ExitWriteLock();
			}
		}

		// *************************************
		// Load and Override
		// *************************************

		public void AddGameDataObjects(List<GameDataObject> gameDataObjects)
		{
			// Each object takes the write lock separately, so a concurrent reader may see part of
			// a batch.
			if (gameDataObjects == null)
				return;

			for (int index = 0; index < gameDataObjects.Count; ++index)
			{
				GameDataObject gameObj = gameDataObjects[index];
				this.AddGameDataObject(gameObj);
			}
		}

		public void OverrideGameDataObjects(List<GameDataObject> gameDataObjects)
		{
			for (int index = 0; index < gameDataObjects.Count; ++index)
			{
				GameDataObject existingObj = null;
				GameDataObject loadedObj = gameDataObjects[index];
				bool found;

				// Thread safety.
				this.m_gameDataLock.EnterReadLock();
				try
				{
					found = this.m_gameDataObjectLookup.TryGetValue(loadedObj.ID, out existingObj);
				}
				finally
				{
					this.m_gameDataLock.ExitReadLock();
				}

				if (!found)
				{
					// We don't have this object... just add it, and make sure it links up 
					this.AddGameDataObject(loadedObj);
					// A newly seen object has its component links and references resolved right
					// away, against the objects already loaded.
					loadedObj.AssignComponentLinks();
					loadedObj.UpdateReferences(this);
				}
				else if (loadedObj.GetType() == existingObj.GetType())
				{
					// We have this object... and it is the right type, simply override the contents of the old object with the new info.
					existingObj.OverrideContents(loadedObj);
					existingObj.UpdateReferences(this);
					existingObj.IsAlive = true;
				}
				else
				{
					// The type has changed (and is inconsistent with it's ID)... completely override the object, new and old.

					// Thread safety.
					this.m_gameDataLock.EnterWriteLock();
					try
					{
						// A changed type forces an instance swap; the new object goes to the end
						// of the list, which changes the order later scans see.
						this.m_gameDataObjectLookup[existingObj.ID] = loadedObj;
						this.m_gameDataObjectList.Remove(existingObj);
						this.m_gameDataObjectList.Add(loadedObj);
					}
					finally
					{
						this.m_gameDataLock.ExitWriteLock();
					}

					loadedObj.UpdateReferences(this);
				}
			}
		}
		#endregion

		#region Get Object Methods
		// *************************************
		// Get Object Methods
		// *************************************

		public IEnumerable<GameDataObject> GetGameDataObjects()
		{
			this.m_gameDataLock.EnterReadLock();
			try
			{
				// Returns a copy so the caller can enumerate it after the lock is released.
				return new List<GameDataObject>(this.m_gameDataObjectList);
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}
		}

		public void GetGameDataObjects<T>(List<T> buffer) where T : GameDataObject
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			this.m_gameDataLock.EnterReadLock();
			try
			{
				for (int i = 0; i < this.m_gameDataObjectList.Count; ++i)
				{
					// The cast accepts subclasses of T; matches are appended, and the buffer is
					// not cleared first.
					T dataObj = this.m_gameDataObjectList[i] as T;

					if (dataObj != null)
						buffer.Add(dataObj);
				}
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Returns the first match in list order, or null when none is of type T.
		/// </summary>
		public T GetFirstObjectOfTypeFound<T>() where T : GameDataObject
		{
			this.m_gameDataLock.EnterReadLock();

			try
			{
				for (int i = 0; i < this.m_gameDataObjectList.Count; ++i)
				{
					T dataObj = this.m_gameDataObjectList[i] as T;

					if (dataObj != null)
						return dataObj;
				}
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}

			return null;
		}

		public void GetGameDataObjects(List<GameDataObject> buffer, Type gameDataType)
		{
			if (gameDataType == null)
				throw new ArgumentNullException("gameDataType");

			this.m_gameDataLock.EnterReadLock();
			try
			{
				for (int i = 0; i < this.m_gameDataObjectList.Count; ++i)
				{
					// IsAssignableFrom accepts the type itself, its subclasses and, for interface
					// types, their implementers.
					if (gameDataType.IsAssignableFrom(this.m_gameDataObjectList[i].GetType()))
						buffer.Add(this.m_gameDataObjectList[i]);
				}
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}
		}

		public GameDataObject GetGameDataObject(Guid gameDataObjectID)
		{
			GameDataObject result = null;

			this.m_gameDataLock.EnterReadLock();
			try
			{
				this.m_gameDataObjectLookup.TryGetValue(gameDataObjectID, out result);
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}

			return result;
		}

		public T GetGameDataObject<T>(Predicate<GameDataObject> findPredicate) where T : GameDataObject
		{
			this.m_gameDataLock.EnterReadLock();
			try
			{
				// Find stops at the first object the predicate accepts; if that object is not a T,
				// the result is null even when a later object would match both.
				return this.m_gameDataObjectList.Find(findPredicate) as T;
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}
		}

		public GameDataObject GetGameDataObject(Predicate<GameDataObject> findPredicate, Type gameDataType)
		{
			if (gameDataType == null)
				throw new ArgumentNullException("gameDataType");

			this.m_gameDataLock.EnterReadLock();
			try
			{
				for (int i = 0; i < this.m_gameDataObjectList.Count; ++i)
				{
					// The predicate runs on objects of every type, before the type test.
					if (findPredicate(this.m_gameDataObjectList[i]))
					{
						Type type = this.m_gameDataObjectList[i].GetType();

						if (gameDataType.IsAssignableFrom(type))
							return this.m_gameDataObjectList[i];
					}
				}
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}

			return null;
		}

		public T GetGameDataObject<T>(Guid gameDataObjectID) where T : GameDataObject
		{
			// A wrong type gives null, the same as an unknown ID.
			return this.GetGameDataObject(gameDataObjectID) as T;
		}

		public void GetGameDataObjects<T>(List<T> buffer, Predicate<GameDataObject> findPredicate) where T : GameDataObject
		{
			this.m_gameDataLock.EnterReadLock();
			try
			{
				for (int i = 0; i < this.m_gameDataObjectList.Count; ++i)
				{
					T dataObj = this.m_gameDataObjectList[i] as T;

					// Unlike the overload with a Type argument, the predicate only sees objects
					// already of type T.
					if (dataObj != null && findPredicate(dataObj))
						buffer.Add(dataObj);
				}
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}
		}

		public void GetGameDataObjects(List<GameDataObject> buffer, Predicate<GameDataObject> findPredicate, Type gameDataType)
		{
			if (gameDataType == null)
				throw new ArgumentNullException("gameDataType");

			this.m_gameDataLock.EnterReadLock();
			try
			{
				for (int i = 0; i < this.m_gameDataObjectList.Count; ++i)
				{
					Type type = this.m_gameDataObjectList[i].GetType();

					if (gameDataType.IsAssignableFrom(type) && findPredicate(this.m_gameDataObjectList[i]))
						buffer.Add(this.m_gameDataObjectList[i]);
				}
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}
		}
		#endregion

		#region Misc
		// *************************************
		// Misc
		// *************************************

		public void UpdateAllReferences()
		{
			// Copied under the read lock and then processed unlocked, so no lock is held while
			// each object's link and reference calls run with this manager.
			List<GameDataObject> temp = new List<GameDataObject>();
			this.m_gameDataLock.EnterReadLock();
			try 
			{
				temp.AddRange(this.m_gameDataObjectList);
			}
			finally
			{
				this.m_gameDataLock.ExitReadLock();
			}

			for (int index = 0; index < temp.Count; ++index)
			{
				GameDataObject obj = temp[index];
				obj.AssignComponentLinks();
				obj.UpdateReferences(this);
			}
		}
		#endregion

		private void AddGameDataObject(GameDataObject newObject)
		{
			this.m_gameDataLock.EnterWriteLock();
			try
			{
				// Dictionary.Add throws on a duplicate ID before the list is touched, so the first
				// object stays and the collections remain in step; the error is only logged.
				this.m_gameDataObjectLookup.Add(newObject.ID, newObject);
				this.m_gameDataObjectList.Add(newObject);
			}
			catch (Exception)
			{
				Debug.LogError("Game data object is in multiple game data bundles: " + newObject.DebugName);
			}
			finally
			{
				this.m_gameDataLock.ExitWriteLock();
			}
		}
	}
}
