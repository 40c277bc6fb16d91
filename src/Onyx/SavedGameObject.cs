/*
 * Wraps a reference to a scene GameObject so that it is stored as its persistent instance ID and
 * resolved back to the object when it is used. Both constructors record the ID and resolve the
 * object at once. A default or freshly loaded value resolves the ID on the first read of
 * GameObject and caches the result. Equality, hashing and the implicit conversions all work on the
 * resolved object, not on the ID. Binary saves write only the ID. Binary loads register the value
 * with the save manager before reading the ID back.
 */
using System;
using System.IO;
using System.Text;
using MsgPack;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Onyx
{
	[Serializable]
	public struct SavedGameObject : IPersistentData, IPersistentDataJson, IEquatable<SavedGameObject>, IEquatable<GameObject>
	{
		/// <summary>
		/// Identifies this kind of persistent data to the save system; GetTypeID returns it.
		/// </summary>
		public static readonly Guid TypeID = new Guid("aca1d940-c6e3-4b81-b2c9-ceebdd1df3d4");
		public const int SaveVersion = 1;

		/// <summary>
		/// Resolves the object now and marks the lookup as done, so GameObject never searches again
		/// for this value.
		/// </summary>
		public SavedGameObject(Guid instanceId)
		{
			m_loadVersion = 0;
			m_persistentSavedGameObject.InstanceID = instanceId;
			m_object = Game.InstanceID.GetObjectByID(instanceId);
			m_lookedForObject = true;
		}

		/// <summary>
		/// Stores the object as given and derives its ID, so the ID and the object agree from the
		/// start.
		/// </summary>
		public SavedGameObject(GameObject gameObject)
		{
			m_loadVersion = 0;
			m_persistentSavedGameObject.InstanceID = Game.InstanceID.GetObjectID(gameObject);
			m_object = gameObject;
			m_lookedForObject = true;
		}

		#region IEquatable

		/// <summary>
		/// Two values are equal when their resolved objects match, whatever their stored IDs. Two
		/// values whose objects are both missing therefore compare equal.
		/// </summary>
		public bool Equals(SavedGameObject other)
		{
			return (GameObject == other.GameObject);
		}

		public bool Equals(GameObject other)
		{
			return (GameObject == other);
		}

		public static implicit operator GameObject(SavedGameObject savedObject)
		{
			return savedObject.GameObject;
		}

		/// <summary>
		/// Lets a GameObject be assigned wherever a SavedGameObject is expected, by looking up its
		/// ID.
		/// </summary>
		public static implicit operator SavedGameObject(GameObject gameObject)
		{
			return new SavedGameObject(gameObject);
		}

		/// <summary>
		/// True only when the ID resolves to a live object, so the value can be tested like a Unity
		/// object reference.
		/// </summary>
		public static implicit operator bool(SavedGameObject savedObject)
		{
			return (savedObject.GameObject != null);
		}

		public static bool operator ==(SavedGameObject a, GameObject b)
		{
			return (a.GameObject == b);
		}

		public static bool operator !=(SavedGameObject a, GameObject b)
		{
			return (a.GameObject != b);
		}

		public static bool operator ==(GameObject a, SavedGameObject b)
		{
			return (a == b.GameObject);
		}

		public static bool operator !=(GameObject a, SavedGameObject b)
		{
			return (a != b.GameObject);
		}

		public static bool operator ==(SavedGameObject a, SavedGameObject b)
		{
			return (a.GameObject == b.GameObject);
		}

		public static bool operator !=(SavedGameObject a, SavedGameObject b)
		{
			return (a.GameObject != b.GameObject);
		}

		/// <summary>
		/// Accepts either a boxed SavedGameObject or a GameObject and compares resolved objects.
		/// Any other type gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is SavedGameObject)
				return ((SavedGameObject)obj == this);
			if (obj is GameObject)
				return ((GameObject)obj == this);
			return false;
		}

		public override int GetHashCode()
		{
			GameObject gameObject = GameObject;
			return (gameObject != null) ? gameObject.GetHashCode() : 0;
		}

		#endregion

		#region IPersistentData

		public Guid GetTypeID()
		{
			return SavedGameObject.TypeID;
		}

		public int GetSaveVersion()
		{
			return SavedGameObject.SaveVersion;
		}

		#region PersistentData

		[Serializable]
		private struct PersistentData
		{
			[NonSerialized]
			public Guid InstanceID;
		}

		[HideInInspector]
		private PersistentData m_persistentSavedGameObject;

		[NonSerialized]
		private GameObject m_object;

		/// <summary>
		/// Stays false in a default or loaded value until GameObject runs its first lookup. This
		/// flag is what makes the lookup happen once.
		/// </summary>
		[NonSerialized]
		private bool m_lookedForObject;

		private Guid InstanceID
		{
			get { return m_persistentSavedGameObject.InstanceID; }
			set { m_persistentSavedGameObject.InstanceID = value; }
		}

		#endregion PersistentData

		public void PreSave()
		{
		}

		public void PostLoad()
		{
		}

		public bool ShouldSave()
		{
			return true;
		}

		public void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteGuid(writer, m_persistentSavedGameObject.InstanceID);
		}

		public void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonGuid(writer, "InstanceID", m_persistentSavedGameObject.InstanceID);
		}

		[NonSerialized]
		private int m_loadVersion;
		/// <summary>
		/// Registers with the save manager before reading. Only version 1 is accepted; any other
		/// version throws without reading from the stream.
		/// </summary>
		public void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			Game.SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into SavedGameObject.");
			}
		}

		/// <summary>
		/// Reads nothing from the JSON reader and only registers at the current version, so a JSON
		/// load leaves the stored ID as it was.
		/// </summary>
		public void LoadJson(JsonTextReader jsonReader)
		{
			Game.SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}

		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentSavedGameObject.InstanceID = PersistentUtils.ReadGuid(reader);
		}

		#endregion IPersistentData

		/// <summary>
		/// On the first access of a value that was not built by a constructor, looks up the stored
		/// ID and caches the object, even when the lookup finds nothing. Later reads return the
		/// cache without searching again.
		/// </summary>
		public GameObject GameObject
		{
			get
			{
				if (!m_lookedForObject)
				{
					m_object				= Game.InstanceID.GetObjectByID(InstanceID);
					m_lookedForObject		= true;
				}
				return m_object;
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return GameObject.GetComponent<T>();
		}
	}
}
