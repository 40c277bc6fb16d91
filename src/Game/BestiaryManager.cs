/*
 * Tracks how many times each bestiary entry has been killed, and uses those counts to reveal entry
 * stats and to grant experience. At runtime the counts live in dictionaries keyed by entry ID. For
 * saving they are mirrored into parallel key, value and timestamp lists: PreSave fills the lists
 * from the dictionaries, and PostLoad rebuilds the dictionaries after Load or LoadJson has
 * registered the object for the post-load step. RecordKill raises the counts and pays out a share
 * of an entry's experience per kill until it is mastered, while stat visibility compares the kill
 * proportion with per-stat reveal points.
 */
using Game.GameData;
using Game.UI;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game
{
	/// <summary>
	/// The manager that tracks kill counts for bestiary entries and grants experience as entries are learned.
	/// </summary>
	[Serializable]
	public class BestiaryManager : MonoBehaviour, IPersistentData, IPersistentDataJson
	{
		/// <summary>
		/// The serialized instance.
		/// </summary>
		public static readonly Guid TypeID = new Guid("ca699a7a-1111-43bd-9113-e9a051f71660");
		
		/// <summary>
		/// The version of this object.
		/// </summary>
		public const int SaveVersion = 2;
		
		/// <summary>
		/// The version of this object that was read when Load() was last called.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;


		/// <summary>
		/// Holds the list form of the data that Save and Load read and write; the reference is
		/// readonly, but the property setters below can still replace its lists.
		/// </summary>
		[HideInInspector] private readonly PersistentData m_persistentBestiaryManager = new PersistentData();

		/// <summary>
		/// Runtime count per entry ID; during play this is the authoritative state, and it reaches
		/// the persistent lists only through PreSave.
		/// </summary>
		private Dictionary<Guid, int> KillCounts = new Dictionary<Guid, int>();
		/// <summary>
		/// Game-time seconds of the most recent kill per entry ID, overwritten on every kill.
		/// </summary>
		private Dictionary<Guid, int> KillCountTimestamps = new Dictionary<Guid, int>();
		/// <summary>
		/// Static cache shared by every instance, filled lazily by GetAllEntries.
		/// </summary>
		private static List<BestiaryEntryGameData> s_allBestiaryEntries;

		[Serializable]
		private class PersistentData
		{
			/// <summary>
			/// Marked NonSerialized, so these fields are persisted only through the explicit Save
			/// and SaveJson writers.
			/// </summary>
			[NonSerialized]
			public int TotalKills;

			/// <summary>
			/// Parallel lists: index i of KillCountKeys pairs with index i of KillCountValues and
			/// of KillCountTimestampValues.
			/// </summary>
			[NonSerialized]
			public List<Guid> KillCountKeys = new List<Guid>();
			[NonSerialized]
			public List<int> KillCountValues = new List<int>();

			[NonSerialized]
			public List<int> KillCountTimestampValues = new List<int>();
		}

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}
		
		#region Persistence
		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		private int TotalKills
		{
			get { return m_persistentBestiaryManager.TotalKills; }
			set { m_persistentBestiaryManager.TotalKills = value; }
		}

		public List<Guid> KillCountKeys
		{
			get { return m_persistentBestiaryManager.KillCountKeys; }
			set { m_persistentBestiaryManager.KillCountKeys = value; }
		}

		private List<int> KillCountValues
		{
			get { return m_persistentBestiaryManager.KillCountValues; }
			set { m_persistentBestiaryManager.KillCountValues = value; }
		}

		public List<int> KillCountTimestampValues
		{
			get { return m_persistentBestiaryManager.KillCountTimestampValues; }
			set { m_persistentBestiaryManager.KillCountTimestampValues = value; }
		}

		//always save TotalKills
		public virtual bool ShouldSave()
		{
			return true;
		}

		/// <summary>
		/// Writes TotalKills, then each list as a count followed by its items, in the order keys,
		/// values, timestamps. The lists match the dictionaries only after PreSave has run.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentBestiaryManager.TotalKills);

			//store count
			PersistentUtils.WriteInt(writer, m_persistentBestiaryManager.KillCountKeys.Count);
			for (int i = 0; i < m_persistentBestiaryManager.KillCountKeys.Count; i++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentBestiaryManager.KillCountKeys[i]);
			}

			//store count
			PersistentUtils.WriteInt(writer, m_persistentBestiaryManager.KillCountValues.Count);
			for (int i = 0; i < m_persistentBestiaryManager.KillCountValues.Count; i++)
			{
				PersistentUtils.WriteInt(writer, m_persistentBestiaryManager.KillCountValues[i]);
			}

			//store count
			PersistentUtils.WriteInt(writer, m_persistentBestiaryManager.KillCountTimestampValues.Count);
			for (int i = 0; i < m_persistentBestiaryManager.KillCountTimestampValues.Count; i++)
			{
				PersistentUtils.WriteInt(writer, m_persistentBestiaryManager.KillCountTimestampValues[i]);
			}
		}

		/// <summary>
		/// Each array item is written as the ToString form of its value, and commas go only between
		/// items, so an empty list yields an empty array.
		/// </summary>
		public virtual void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonInt(writer, "TotalKills", m_persistentBestiaryManager.TotalKills);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonArrayBegin(writer, "KillCountKeys");
			for (int i = 0; i < m_persistentBestiaryManager.KillCountKeys.Count; ++i)
			{
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentBestiaryManager.KillCountKeys[i].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonArrayBegin(writer, "KillCountValues");
			for (int i = 0; i < m_persistentBestiaryManager.KillCountValues.Count; ++i)
			{
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentBestiaryManager.KillCountValues[i].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonArrayBegin(writer, "KillCountTimestampValues");
			for (int i = 0; i < m_persistentBestiaryManager.KillCountTimestampValues.Count; ++i)
			{
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentBestiaryManager.KillCountTimestampValues[i].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}

		/// <summary>
		/// Registers for the post-load step before reading, so that PostLoad later rebuilds the
		/// dictionaries from the lists read here.
		/// </summary>
		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;

			//defer until post-load step
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			switch (m_loadVersion)
			{
				case 2:
				{
					LoadVersion2(reader);
					break;
				}
				case 1:
				{
					LoadVersion1(reader);
					break;
				}
				// Any version other than 1 or 2 throws before anything is read.
				default:
					throw new Exception("Invalid version number " + version + " passed into BestiaryManager.");
			}
		}

		/// <summary>
		/// When loading from Json, we have to wait until after everything is processed to also post process this data.
		/// </summary>
		/// <param name="jsonReader"></param>
		public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			//defer until post-load step
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}

		/// <summary>
		/// Reads the three count-prefixed lists in the same order that Save writes them; clearing
		/// each list first makes a repeated load replace the data rather than append to it.
		/// </summary>
		private void LoadVersion2(BinaryReader reader)
		{
			m_persistentBestiaryManager.TotalKills = PersistentUtils.ReadInt(reader);
			KillCountKeys.Clear();
			int countKeys = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < countKeys; ++i)
			{
				m_persistentBestiaryManager.KillCountKeys.Add(PersistentUtils.ReadGuid(reader));
			}
			KillCountValues.Clear();
			int countValues = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < countValues; ++i)
			{
				m_persistentBestiaryManager.KillCountValues.Add(PersistentUtils.ReadInt(reader));
			}
			KillCountTimestampValues.Clear();
			int countTimestampValues = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < countTimestampValues; ++i)
			{
				m_persistentBestiaryManager.KillCountTimestampValues.Add(PersistentUtils.ReadInt(reader));
			}
		}

		/// <summary>
		/// Version 1 data holds no timestamps, so KillCountTimestampValues is neither read nor
		/// cleared here.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentBestiaryManager.TotalKills = PersistentUtils.ReadInt(reader);
			KillCountKeys.Clear();
			int countKeys = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < countKeys; ++i)
			{
				m_persistentBestiaryManager.KillCountKeys.Add(PersistentUtils.ReadGuid(reader));
			}
			KillCountValues.Clear();
			int countValues = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < countValues; ++i)
			{
				m_persistentBestiaryManager.KillCountValues.Add(PersistentUtils.ReadInt(reader));
			}
		}
		#endregion
		
		/// <summary>
		/// Set in Awake, and cleared in OnDestroy only while it still points at this instance, so
		/// destroying an older copy does not wipe a newer one.
		/// </summary>
		public static BestiaryManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if(Instance == this)
			{
				Instance = null;
			}
			ComponentUtils.NullOutObjectReferences(this);
		}

		/// <summary>
		/// Keys and values come from the same unchanged dictionary, so their orders match. Each
		/// timestamp is looked up per key and falls back to 0 when that entry has none.
		/// </summary>
		public void PreSave()
		{
			// Sync the persistent dictionary state to the onyx serializable lists of keys and values.
			KillCountKeys.Clear();
			KillCountKeys.AddRange(KillCounts.Keys);
			KillCountValues.Clear();
			KillCountValues.AddRange(KillCounts.Values);
			KillCountTimestampValues.Clear();
			foreach (Guid key in KillCountKeys)
			{
				int timestamp;
				KillCountTimestampValues.Add(KillCountTimestamps.TryGetValue(key, out timestamp) ? timestamp : 0);
			}
		}

		public void PostLoad()
		{
			// Must sync onyx serializable lists of keys and values to persistent dictionary state.
			KillCounts.Clear();
			KillCountTimestamps.Clear();

			// A mismatch is logged but not fatal; restoring stops at the shorter length, so 5 keys
			// with 4 values restores the first 4.
			if (KillCountKeys.Count != KillCountValues.Count)
			{
				Debug.LogError("Persistent dictionary key/value arrays are not the same length.", this);
			}

			for (int i = 0; i < Mathf.Min(KillCountKeys.Count, KillCountValues.Count); ++i)
			{
				KillCounts[KillCountKeys[i]] = KillCountValues[i];
			}

			// Timestamps pair with keys by index; with fewer timestamps than keys, as after a
			// version 1 load, the later keys get no timestamp.
			for (int i = 0; i < Mathf.Min(KillCountKeys.Count, KillCountTimestampValues.Count); ++i)
			{
				KillCountTimestamps[KillCountKeys[i]] = KillCountTimestampValues[i];
			}
		}

		/// <summary>
		/// The list is built once and never refreshed for the life of the process.
		/// </summary>
		public static IEnumerable<BestiaryEntryGameData> GetAllEntries()
		{
			if (s_allBestiaryEntries == null)
			{
				s_allBestiaryEntries = new List<BestiaryEntryGameData>();
				ResourceManager.GetGameDataObjects(s_allBestiaryEntries);
			}
			return s_allBestiaryEntries;
		}

		public int GetTotalKills()
		{
			return TotalKills;
		}

		/// <summary>
		/// An entry counts as visible from its first recorded kill.
		/// </summary>
		public bool GetEntryVisible(BestiaryEntryGameData entry)
		{
			return GetKillCount(entry) > 0;
		}

		public int GetKillCount(BestiaryEntryGameData entry)
		{
			int killCount;
			// An ID with no recorded kills reads as 0.
			return KillCounts.TryGetValue(entry.ID, out killCount) ? killCount : 0;
		}

		public int GetEntryUpdateTime(BestiaryEntryGameData entry)
		{
			//unused
			return 0;
		}

		/// <summary>
		/// Starts from the default reveal point for the stat and lets the first matching override
		/// win. Example: a reveal point of 0.5 with 3 of 6 kills gives 0.5 &gt;= 0.5, so the stat
		/// is visible.
		/// </summary>
		public bool CanSeeStat(BestiaryRevealPointOverride[] overrides, IndexableStat stat, float proportionKills)
		{
			float revealPoint = BestiarySettingsGameData.Instance.DefaultReveal[(int)stat].RevealPoint;
			for (int i = 0; i < overrides.Length; ++i)
			{
				if(overrides[i].Stat == stat)
				{
					revealPoint = overrides[i].RevealPoint;
					break;
				}
			}
			return proportionKills >= revealPoint;
		}

		/// <summary>
		/// Counts distinct kill thresholds across every stat from None+1 up to Count. Example:
		/// killsToMaster 10 and reveal points 0, 0.1, 0.25, 0.3 give ceilings 0, 1, 3, 3, so the
		/// set is {0, 1, 3}; 0 is then dropped, leaving 2. Negative thresholds are skipped.
		/// </summary>
		public int GetNumUnlocks(BestiaryRevealPointOverride[] overrides, int killsToMaster)
		{
			HashSet<int> representedKills = new HashSet<int>();

			for (IndexableStat i = IndexableStat.None+1; i < IndexableStat.Count; ++i)
			{
				float revealPoint = BestiarySettingsGameData.Instance.DefaultReveal[(int) i].RevealPoint;
				int o;
				for (o = 0; o < overrides.Length; ++o)
				{
					if (overrides[o].Stat == i)
					{
						revealPoint = overrides[o].RevealPoint;
						break;
					}
				}

				int shouldBeUnlockedKills = Mathf.CeilToInt(revealPoint * killsToMaster);

				if (shouldBeUnlockedKills >= 0)
				{
					representedKills.Add(shouldBeUnlockedKills);
				}
			}

			//don't count both 0 and 1 as unlocks
			if(representedKills.Contains(0) && representedKills.Contains(1))
			{
				representedKills.Remove(0);
			}

			return representedKills.Count;
		}

		/// <summary>
		/// Uses the same thresholds as GetNumUnlocks but keeps only those at or below the current
		/// kills, where current kills = round(proportion * killsToMaster). Example: 0.3 of 10 gives
		/// 3 kills, so {0, 1, 3} becomes 2 unlocks.
		/// </summary>
		public int GetNumUnlocksAchieved(BestiaryRevealPointOverride[] overrides, float proportionKills, int killsToMaster)
		{
			int killsCurrently = Mathf.RoundToInt(proportionKills * killsToMaster);

			HashSet<int> representedKills = new HashSet<int>();

			for (IndexableStat i = IndexableStat.None+1; i < IndexableStat.Count; ++i)
			{
				float revealPoint = BestiarySettingsGameData.Instance.DefaultReveal[(int) i].RevealPoint;
				int o;
				for (o = 0; o < overrides.Length; ++o)
				{
					if (overrides[o].Stat == i)
					{
						revealPoint = overrides[o].RevealPoint;
						break;
					}
				}

				int shouldBeUnlockedKills = Mathf.CeilToInt(revealPoint * killsToMaster);

				if (shouldBeUnlockedKills >= 0 && killsCurrently >= shouldBeUnlockedKills)
				{
					representedKills.Add(shouldBeUnlockedKills);
				}
			}

			//don't count both 0 and 1 as unlocks
			if(representedKills.Contains(0) && representedKills.Contains(1))
			{
				representedKills.Remove(0);
			}

			return representedKills.Count;
		}

		/// <summary>
		/// Scans every entry on each call and keeps those whose ParentObject equals parent.
		/// </summary>
		public IEnumerable<BestiaryEntryGameData> GetChildren(BestiaryEntryGameData parent)
		{
			return GetAllEntries().Where(entry => entry.ParentObject == parent);
		}

		/// <summary>
		/// Handle all the experience gains etc
		/// </summary>
		public void RecordKill(BestiaryEntryGameData entry)
		{
			// Incremented before the entry check, so kills with a null or empty entry still count
			// toward the total.
			TotalKills++;

			if (DataObject.IsNullOrEmpty(entry))
			{
				return;
			}

			//count kills
			float origProportion = GetKillProportion(entry);
			if (!KillCounts.ContainsKey(entry.ID))
			{
				KillCounts[entry.ID] = 1;
			}
			else
			{
				KillCounts[entry.ID]++;
			}
			// Stores the time of the latest kill, replacing any earlier timestamp for the entry.
			KillCountTimestamps[entry.ID] = new GameDateTime(WorldTime.Instance.CurrentTime).TotalSeconds;

			//alert the player
			if (origProportion < 1f)
			{
				// Only kills made before mastery (original proportion below 1) reach this point.
				// Entries worth no experience post a console message built from string 1577 and
				// the entry name instead of granting XP.
				if (entry.TotalExperienceGained == 0)
				{
					string bestiaryEntryName = entry.GetStatByIndex(IndexableStat.Name);
					var consoleMessage = new ConsoleMessage(GuiStringTable.FormatWithLinks(1577, bestiaryEntryName), null, ConsoleState.Combat, UIGlobalColor.SGet(PresetColor.ConsoleSystemMessage));
					// if beta mode and other some other conditions are met, this should not be a journal link
					if (!GameState.BackerBetaMode)
					{
						consoleMessage.OnClickCallback = () =>
						{
							UISingletonHudWindow<UIJournalManager>.Instance.ShowBestiaryReference(entry);
						};
					}

					Console.Instance.AddMessage(consoleMessage);
				}
				else
				{
					// Integer share per kill, with the remainder paid on the mastering kill.
					// Example: 100 XP over 6 kills gives 16 per kill; the sixth kill adds 100 % 6
					// = 4, so the six kills total 100 before scaling.
					int XPtoAdd = entry.TotalExperienceGained / entry.KillsToMaster;
					float proportionAfter = GetKillProportion(entry);

					// This can be true only once per entry, because later kills start at a
					// proportion of 1 or more and skip this block.
					bool justMastered = proportionAfter >= 1f;

					if (justMastered)
					{
						int mod = entry.TotalExperienceGained % entry.KillsToMaster;
						XPtoAdd += mod;

						// Play the quest complete audio for mastering a bestiary entry
						UIAudioManager.Instance.Play(QuestUIAudioEventType.QuestComplete);

						// Trigger tips for getting more bestiary mileage - DD-655
						TutorialManager.STriggerTutorialsOfType(TutorialEventType.BestiaryXPGain);
					}

					// Scales the share by the combat XP multiplier and the entry's BaseClassLevel,
					// then rounds it.
					XPtoAdd = Mathf.RoundToInt(XPtoAdd * ExperienceTableGameData.Instance.CombatXPMultiplier 
						* entry.CharacterStats.BaseClassLevel);

                    // This sum feeds only the breakdown; AssignXPToParty receives the unsummed
                    // XPtoAdd.
                    int totalXpAssigned = PartyManager.Instance.GetSumTotalXPAssignedToParty(XPtoAdd);

                    var expBreakdown = new ExperienceBreakdown();
                    expBreakdown.SetContent_Combat(entry, proportionAfter);
                    expBreakdown.SetTotalXP(totalXpAssigned);

					PartyManager.Instance.AssignXPToParty(XPtoAdd, true, expBreakdown);
				}
			}
		}

		
		/// <summary>
		/// Returns false for a null or empty entry without computing a proportion.
		/// </summary>
		public bool CanSeeStat(BestiaryEntryGameData entry, IndexableStat stat)
		{
			return !DataObject.IsNullOrEmpty(entry) && CanSeeStat(entry.OverrideRevealPoints, stat, GetKillProportion(entry));
		}

		/// <summary>
		/// Float division; for example, 3 kills of 6 gives 0.5. The result can exceed 1, since
		/// counting continues after mastery.
		/// </summary>
		private float GetKillProportion(BestiaryEntryGameData form)
		{
			return GetKillCount(form) / (float) form.KillsToMaster;
		}
		
		public void CheatMaxAll()
		{
			foreach(BestiaryEntryGameData data in GetAllEntries())
			{
				CheatMaxEntry(data);
			}
		}

		/// <summary>
		/// Sets the proportion to exactly 1 without granting XP, changing TotalKills or writing a
		/// timestamp.
		/// </summary>
		public void CheatMaxEntry(BestiaryEntryGameData data)
		{
			KillCounts[data.ID] = data.KillsToMaster;
		}
	}
}
