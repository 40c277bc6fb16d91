/*
 * Holds a stack count together with the game time at which that stack spoils, kept in a private
 * persistent holder and reached only through the StackSize and SpoilTime accessors. Binary saves
 * write each field's own save version ahead of its data, and LoadVersion1 reads them back in the
 * same order: stack size, then spoil time. MergeLists folds one list of timers into another,
 * adding counts where spoil times match and copying the rest in. CompareTime orders timers by
 * spoil time.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Game.GameData;

namespace Game
{
	[System.Serializable]
	public class SpoilTimer : Onyx.IPersistentData, Onyx.IPersistentDataJson
	{
		public static readonly System.Guid TypeID = new System.Guid("9332c009-3c14-46a2-a75e-562fcc485aed");

		public const int SaveVersion = 1;

		// Persistent data is private so it must go through accessors
		[HideInInspector]
		private PersistentData m_persistentSpoilTimer = new PersistentData();

		/// <summary>
		/// Set by Load and used only to pick the loader for that version.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion = 0;


		public System.Guid GetTypeID()
		{
			return TypeID;
		}

		public int GetSaveVersion()
		{
			return SaveVersion;
		}


		public Onyx.OnyxInt StackSize
		{
			get
			{
				return m_persistentSpoilTimer.StackSize;
			}
			set
			{
				m_persistentSpoilTimer.StackSize = value;
			}
		}

		public GameDateTime SpoilTime
		{
			get
			{
				return m_persistentSpoilTimer.SpoilTime;
			}
			set
			{
				m_persistentSpoilTimer.SpoilTime = value;
			}
		}



		public SpoilTimer()
		{
		}

		/// <summary>
		/// MergeLists uses this so the destination list gets its own SpoilTimer object rather than
		/// the source instance.
		/// </summary>
		public SpoilTimer(SpoilTimer other)
			: this(other.StackSize, other.SpoilTime)
		{
		}

		public SpoilTimer(Onyx.OnyxInt stackSize, GameDateTime time)
		{
			StackSize = stackSize;
			SpoilTime = time;
		}



		[System.Serializable]
		private class PersistentData
		{
			/// <summary>
			/// Both fields are skipped by Unity serialization; they persist only through Save/Load
			/// and SaveJson.
			/// </summary>
			[NonSerialized]
			public Onyx.OnyxInt StackSize = new Onyx.OnyxInt();

			[NonSerialized]
			public GameDateTime SpoilTime = new GameDateTime();
		}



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

		/// <summary>
		/// The order written here (version, data, version, data) must match what LoadVersion1
		/// reads.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			Onyx.PersistentUtils.WriteInt(writer, m_persistentSpoilTimer.StackSize.GetSaveVersion());
			m_persistentSpoilTimer.StackSize.PreSave();
			m_persistentSpoilTimer.StackSize.Save(writer);

			Onyx.PersistentUtils.WriteInt(writer, m_persistentSpoilTimer.SpoilTime.GetSaveVersion());
			m_persistentSpoilTimer.SpoilTime.PreSave();
			m_persistentSpoilTimer.SpoilTime.Save(writer);
		}

		/// <summary>
		/// Unlike Save, no per-field versions are written, only the two fields separated by a
		/// comma.
		/// </summary>
		public void SaveJson(System.Text.StringBuilder writer)
		{
			// Save the Spoil Timer data
			m_persistentSpoilTimer.StackSize.PreSave();
			m_persistentSpoilTimer.StackSize.SaveJson(writer);
			Onyx.PersistentUtils.WriteJsonComma(writer);

			m_persistentSpoilTimer.SpoilTime.PreSave();
			m_persistentSpoilTimer.SpoilTime.SaveJson(writer);
		}

		/// <summary>
		/// Registration happens before the version check, so an unsupported version still registers
		/// the object before the exception is thrown.
		/// </summary>
		public void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;

			// Register this object to be Post-Loaded later
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, m_loadVersion);

			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into SpoilTimer.");
			}
		}

		/// <summary>
		/// Nothing is read from jsonReader; the object is only registered as version 1.
		/// </summary>
		public void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			// Register this object to be Post-Loaded later
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}


		private void LoadVersion1(BinaryReader reader)
		{
			int stackSizeDataVersion = Onyx.PersistentUtils.ReadInt(reader);
			m_persistentSpoilTimer.StackSize.Load(reader, stackSizeDataVersion);

			int spoilTimeDataVersion = Onyx.PersistentUtils.ReadInt(reader);
			m_persistentSpoilTimer.SpoilTime.Load(reader, spoilTimeDataVersion);
		}


		/// <summary>
		/// A null destination is replaced by a new list, which the caller sees through ref.
		/// Example: destination holds (3, T1) and source holds (2, T1) and (1, T2); afterwards
		/// destination holds (5, T1) and a new (1, T2).
		/// </summary>
		public static void MergeLists(ref List<SpoilTimer> destination, IList<SpoilTimer> source)
		{
			if (destination == null)
			{
				destination = new List<SpoilTimer>();
			}

			foreach (SpoilTimer sourceSpoilTimer in source)
			{
				bool foundSame = false;

				foreach (SpoilTimer spoilTimer in destination)
				{
					// Times are down to the second, so should be unique values
					if (spoilTimer.SpoilTime == sourceSpoilTimer.SpoilTime)
					{
						// Combine the timers and bail!
						spoilTimer.StackSize += sourceSpoilTimer.StackSize;
						foundSame = true;
						// Stop at the first match, so each source timer adds into at most one
						// destination timer.
						break;
					}
				}

				if (!foundSame)
				{
					destination.Add(new SpoilTimer(sourceSpoilTimer));
				}
			}
		}

		/// <summary>
		/// The result's sign follows GameDateTime.CompareTo on the two spoil times.
		/// </summary>
		public static int CompareTime(SpoilTimer a, SpoilTimer b)
		{
			return a.SpoilTime.CompareTo(b.SpoilTime);
		}
	}
}
