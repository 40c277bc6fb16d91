/*
 * Models one ship crew member as an inventory item whose mutable state (sailor tales, assigned
 * job, daily food and drink, per-job traits, experience, crew object id) lives in a private
 * PersistentData block, while static character data comes from ItemData cast to
 * ShipCrewMemberData. Save writes that block in binary after the base item data, and Load
 * dispatches on the saved version to a reader that must consume bytes in the same order.
 * FirstTimeInitialize seeds traits and the crew object id, and SetAssignedJob then keeps the
 * cached job data, job trait rank, injury recovery state and scene object in step. AddSailorTales
 * and UpdateCrewTraits raise the assigned job's trait as tales unlock more traits, and
 * UpdateSurvivalStats advances the daily food and drink counters.
 */
namespace Game
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Serialization;
	using Onyx;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using UnityEngine;
	using Game.GameData;

	[Serializable]
	public class ShipCrewMember : Item, IDisplayName
	{
		/// <summary>
		/// Identifier returned by GetTypeID.
		/// </summary>
		public static readonly Guid TypeID = new Guid("2f992a36-2cec-4513-bad2-b47681010aee");
		/// <summary>
		/// Must match the highest version Load accepts, because Load switches on the saved number
		/// and throws for anything other than 1, 2 or 3.
		/// </summary>
		public const int SaveVersion = 3;

		[NonSerialized]
		int m_loadVersion;

		[HideInInspector]
		PersistentData m_persistentShipCrewMember = new PersistentData();

		public bool HasSpawned;
		Texture m_cachedPortrait;
		Comparison<ShipCrewJobGameData> m_jobsByRankDescendingComparison;
		/// <summary>
		/// Starts as Empty and is refreshed by PostLoad and SetAssignedJob, so GetAssignedJobData
		/// reflects AssignedJob only after one of those has run.
		/// </summary>
		ShipCrewJobGameData m_assignedJobData = ShipCrewJobGameData.Empty;

		public readonly OnyxEvent<ShipCrewMember> OnEventAssignmentChanged = new OnyxEvent<ShipCrewMember>();

		public ShipCrewMember()
		{
		}

		public override Guid GetTypeID()
		{
			return ShipCrewMember.TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		public int SailorTales
		{
			get { return m_persistentShipCrewMember.SailorTales; }
			set { m_persistentShipCrewMember.SailorTales = value; }
		}

		public ShipCrewJobType AssignedJob
		{
			get { return m_persistentShipCrewMember.AssignedJob; }
			set { m_persistentShipCrewMember.AssignedJob = value; }
		}

		public bool HasHadFoodToday
		{
			get { return m_persistentShipCrewMember.HasHadFoodToday; }
			set { m_persistentShipCrewMember.HasHadFoodToday = value; }
		}

		public bool HasHadDrinkToday
		{
			get { return m_persistentShipCrewMember.HasHadDrinkToday; }
			set { m_persistentShipCrewMember.HasHadDrinkToday = value; }
		}

		public int DaysWithoutFood
		{
			get { return m_persistentShipCrewMember.DaysWithoutFood; }
			set { m_persistentShipCrewMember.DaysWithoutFood = value; }
		}

		public int DaysWithoutDrink
		{
			get { return m_persistentShipCrewMember.DaysWithoutDrink; }
			set { m_persistentShipCrewMember.DaysWithoutDrink = value; }
		}

		public ShipCrewTraitGameData[] JobTraits
		{
			get { return m_persistentShipCrewMember.JobTraits; }
			set { m_persistentShipCrewMember.JobTraits = value; }
		}

		public int JobTraitLearnedCount
		{
			get { return m_persistentShipCrewMember.JobTraitLearnedCount; }
			set { m_persistentShipCrewMember.JobTraitLearnedCount = value; }
		}

		public int Experience
		{
			get { return m_persistentShipCrewMember.Experience; }
			set { m_persistentShipCrewMember.Experience = value; }
		}

		public Guid CrewObjectGuid
		{
			get { return m_persistentShipCrewMember.CrewObjectGuid; }
			set { m_persistentShipCrewMember.CrewObjectGuid = value; }
		}
		
		/// <summary>
		/// Field order here is the layout LoadVersion3 reads back, so any added or reordered write
		/// needs a new SaveVersion and a matching loader. The base item's own version goes first so
		/// the loader can hand it to base.Load.
		/// </summary>
		public override void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);

			PersistentUtils.WriteInt(writer, m_persistentShipCrewMember.SailorTales);
			PersistentUtils.WriteEnum(writer, m_persistentShipCrewMember.AssignedJob);

			PersistentUtils.WriteBool(writer, m_persistentShipCrewMember.HasHadFoodToday);
			PersistentUtils.WriteBool(writer, m_persistentShipCrewMember.HasHadDrinkToday);
			PersistentUtils.WriteInt(writer, m_persistentShipCrewMember.DaysWithoutFood);
			PersistentUtils.WriteInt(writer, m_persistentShipCrewMember.DaysWithoutDrink);

			// A null trait array is stored as a count of zero, which the loader reads back as an
			// empty array rather than null.
			if (m_persistentShipCrewMember.JobTraits == null)
			{
				PersistentUtils.WriteInt(writer, 0);
			}
			else
			{
				PersistentUtils.WriteInt(writer, m_persistentShipCrewMember.JobTraits.Length);
				for (int i = 0; i < m_persistentShipCrewMember.JobTraits.Length; i++)
				{
					// Only each trait's ID is stored; loading resolves it back to game data
					// through ResourceManager.
					PersistentUtils.WriteGuid(writer, m_persistentShipCrewMember.JobTraits[i].ID);
				}
			}

			PersistentUtils.WriteInt(writer, m_persistentShipCrewMember.JobTraitLearnedCount);
			PersistentUtils.WriteInt(writer, m_persistentShipCrewMember.Experience);
			PersistentUtils.WriteGuid(writer, m_persistentShipCrewMember.CrewObjectGuid);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);

			PersistentUtils.WriteJsonInt(writer, "SailorTales", m_persistentShipCrewMember.SailorTales);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonEnum(writer, "AssignedJob", m_persistentShipCrewMember.AssignedJob);
			PersistentUtils.WriteJsonComma(writer);
			
			PersistentUtils.WriteJsonBool(writer, "HasHadFoodToday", m_persistentShipCrewMember.HasHadFoodToday);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "HasHadDrinkToday", m_persistentShipCrewMember.HasHadDrinkToday);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "DaysWithoutFood", m_persistentShipCrewMember.DaysWithoutFood);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "DaysWithoutDrink", m_persistentShipCrewMember.DaysWithoutDrink);
			PersistentUtils.WriteJsonComma(writer);

			// Trait IDs are written as bare array values between the DaysWithoutDrink and
			// JobTraitLearnedCount entries; a null array writes no values but the trailing comma
			// is still emitted.
			if (m_persistentShipCrewMember.JobTraits != null)
			{
				for (int i = 0; i < m_persistentShipCrewMember.JobTraits.Length; i++)
				{
					if (i != 0)
					{
						PersistentUtils.WriteJsonComma(writer);
					}
					PersistentUtils.WriteJsonArrayValue(writer, m_persistentShipCrewMember.JobTraits[i].ID.ToString());
				}
			}
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonInt(writer, "JobTraitLearnedCount", m_persistentShipCrewMember.JobTraitLearnedCount);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "Experience", m_persistentShipCrewMember.Experience);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonGuid(writer, "CrewObjectGuid", m_persistentShipCrewMember.CrewObjectGuid);
		}

		/// <summary>
		/// The version comes from the caller, not from the stream; each case reads the base item
		/// version itself before reading crew data.
		/// </summary>
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;

			switch (m_loadVersion)
			{
				case 3:
					this.LoadVersion3(reader);
					break;
				case 2:
					this.LoadVersion2(reader);
					break;
				case 1:
					this.LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version.ToString() + " passed into ShipCrewMember.");
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Reads exactly the layout Save writes today.
		/// </summary>
		void LoadVersion3(BinaryReader reader)
		{
			int dataVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, dataVersion);

			m_persistentShipCrewMember.SailorTales = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.AssignedJob = (ShipCrewJobType)PersistentUtils.ReadEnum(reader, typeof(ShipCrewJobType));
			m_persistentShipCrewMember.HasHadFoodToday = PersistentUtils.ReadBool(reader);
			m_persistentShipCrewMember.HasHadDrinkToday = PersistentUtils.ReadBool(reader);
			m_persistentShipCrewMember.DaysWithoutFood = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.DaysWithoutDrink = PersistentUtils.ReadInt(reader);
			int jobTraitsLength = PersistentUtils.ReadInt(reader);
			// The existing array is reused when present and resized to the saved count, so a save
			// with fewer entries than ShipCrewJobType.Count yields a shorter array than a fresh
			// member has.
			if (m_persistentShipCrewMember.JobTraits == null)
				m_persistentShipCrewMember.JobTraits = new ShipCrewTraitGameData[jobTraitsLength];
			if (m_persistentShipCrewMember.JobTraits.Length != jobTraitsLength)
				Array.Resize<ShipCrewTraitGameData>(ref m_persistentShipCrewMember.JobTraits, jobTraitsLength);
			for (int i = 0; i < jobTraitsLength; i++)
			{
				m_persistentShipCrewMember.JobTraits[i] = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewTraitGameData;
				// A trait ID that no longer resolves to ShipCrewTraitGameData becomes Empty, so
				// later Rank reads never see null for loaded entries.
				if (m_persistentShipCrewMember.JobTraits[i] == null)
				{
					m_persistentShipCrewMember.JobTraits[i] = ShipCrewTraitGameData.Empty;
				}
			}
			m_persistentShipCrewMember.JobTraitLearnedCount = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.Experience = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.CrewObjectGuid = PersistentUtils.ReadGuid(reader);
		}

		/// <summary>
		/// Same as version 3 except for one extra int before SailorTales, which is read and
		/// discarded to stay aligned with the stream.
		/// </summary>
		void LoadVersion2(BinaryReader reader)
		{
			int dataVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, dataVersion);

			int unusedProvisionSlotVal = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.SailorTales = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.AssignedJob = (ShipCrewJobType)PersistentUtils.ReadEnum(reader, typeof(ShipCrewJobType));
			m_persistentShipCrewMember.HasHadFoodToday = PersistentUtils.ReadBool(reader);
			m_persistentShipCrewMember.HasHadDrinkToday = PersistentUtils.ReadBool(reader);
			m_persistentShipCrewMember.DaysWithoutFood = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.DaysWithoutDrink = PersistentUtils.ReadInt(reader);
			int jobTraitsLength = PersistentUtils.ReadInt(reader);
			if (m_persistentShipCrewMember.JobTraits == null)
				m_persistentShipCrewMember.JobTraits = new ShipCrewTraitGameData[jobTraitsLength];
			if (m_persistentShipCrewMember.JobTraits.Length != jobTraitsLength)
				Array.Resize<ShipCrewTraitGameData>(ref m_persistentShipCrewMember.JobTraits, jobTraitsLength);
			for (int i = 0; i < jobTraitsLength; i++)
			{
				m_persistentShipCrewMember.JobTraits[i] = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewTraitGameData;
				if (m_persistentShipCrewMember.JobTraits[i] == null)
				{
					m_persistentShipCrewMember.JobTraits[i] = ShipCrewTraitGameData.Empty;
				}
			}
			m_persistentShipCrewMember.JobTraitLearnedCount = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.Experience = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.CrewObjectGuid = PersistentUtils.ReadGuid(reader);
		}

		/// <summary>
		/// Same as version 2 plus one trailing bool that is read and discarded so the stream
		/// position ends where the writer left it.
		/// </summary>
		void LoadVersion1(BinaryReader reader)
		{
			int dataVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, dataVersion);

			int unusedProvisionSlotVal = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.SailorTales = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.AssignedJob = (ShipCrewJobType)PersistentUtils.ReadEnum(reader, typeof(ShipCrewJobType));
			m_persistentShipCrewMember.HasHadFoodToday = PersistentUtils.ReadBool(reader);
			m_persistentShipCrewMember.HasHadDrinkToday = PersistentUtils.ReadBool(reader);
			m_persistentShipCrewMember.DaysWithoutFood = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.DaysWithoutDrink = PersistentUtils.ReadInt(reader);
			int jobTraitsLength = PersistentUtils.ReadInt(reader);
			if (m_persistentShipCrewMember.JobTraits == null)
				m_persistentShipCrewMember.JobTraits = new ShipCrewTraitGameData[jobTraitsLength];
			if (m_persistentShipCrewMember.JobTraits.Length != jobTraitsLength)
				Array.Resize<ShipCrewTraitGameData>(ref m_persistentShipCrewMember.JobTraits, jobTraitsLength);
			for (int i = 0; i < jobTraitsLength; i++)
			{
				m_persistentShipCrewMember.JobTraits[i] = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewTraitGameData;
				if (m_persistentShipCrewMember.JobTraits[i] == null)
				{
					m_persistentShipCrewMember.JobTraits[i] = ShipCrewTraitGameData.Empty;
				}
			}
			m_persistentShipCrewMember.JobTraitLearnedCount = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.Experience = PersistentUtils.ReadInt(reader);
			m_persistentShipCrewMember.CrewObjectGuid = PersistentUtils.ReadGuid(reader);
			PersistentUtils.ReadBool(reader);
		}

		public ShipCrewMemberData CrewMemberData
		{
			get { return (ShipCrewMemberData)ItemData; }
		}

		/// <summary>
		/// True unless some personality entry disqualifies the member; an empty personality list
		/// yields true.
		/// </summary>
		public bool IsSpeaker
		{
			get
			{
				foreach (ShipCrewPersonalityGameData d in CrewMemberData.Personality)
				{
					if (d.DisqualifyAsSpeaker == true) return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Destroyed members skip portrait caching and job lookup. Count and None have no job data
		/// object, so both leave m_assignedJobData at Empty.
		/// </summary>
		public override void PostLoad()
		{
			base.PostLoad();

			if (this.Location == ItemLocation.Destroyed)
				return;

			this.CachePortrait();

			if (this.AssignedJob != ShipCrewJobType.Count && this.AssignedJob != ShipCrewJobType.None)
			{
				m_assignedJobData = CustomGameDataLookup.GetShipCrewJobDataObject(this.AssignedJob);
			}
			else
			{
				m_assignedJobData = ShipCrewJobGameData.Empty;
			}
		}

		/// <summary>
		/// When ItemData is not crew data the item is reallocated and base.Initialize is not called
		/// on this path; otherwise the portrait is cached first.
		/// </summary>
		public override void Initialize()
		{
			if (!(ItemData is ShipCrewMemberData))
			{
				Debug.LogWarning("ShipCrewMember '" + ItemData.DebugName + "' does not have ShipCrewMember gamedata. Reallocating.");
				Reallocate();
			}
			else
			{
				CachePortrait();

				base.Initialize();
			}
		}

		/// <summary>
		/// CrewObjectGuid is assigned before SetAssignedJob because UpdateRecoveryState and
		/// SevereInjuryManager key their records by it. SetAssignedJob also calls UpdateCrewTraits,
		/// which sees rank-0 or null slots here since InitializeCrewTraits runs afterwards.
		/// </summary>
		public override void FirstTimeInitialize(bool mirrored)
		{
			base.FirstTimeInitialize(mirrored);

			this.CrewObjectGuid = Guid.NewGuid();
			this.SetAssignedJob(ShipCrewJobType.None);
			this.InitializeCrewTraits();

			SingletonBehavior<SevereInjuryManager>.Instance.AddCharacter(this.CrewObjectGuid);

			// A nonzero override replaces the sailor tales that InitializeCrewTraits derived from
			// the starting trait ranks; it does not change JobTraitLearnedCount.
			if (this.CrewMemberData.OverrideSailorTales != 0)
				this.SailorTales = this.CrewMemberData.OverrideSailorTales;
		}

		/// <summary>
		/// Sorts in place, highest effective rank first, reusing one cached delegate for every
		/// call.
		/// </summary>
		public void SortJobsByRank(List<ShipCrewJobGameData> jobList)
		{
			if (m_jobsByRankDescendingComparison == null)
			{
				m_jobsByRankDescendingComparison = new Comparison<ShipCrewJobGameData>(CompareJobsByRankDescending);
			}

			jobList.Sort(m_jobsByRankDescendingComparison);
		}
		public int CompareJobsByRankDescending(ShipCrewJobGameData a, ShipCrewJobGameData b)
		{
			// Each job data is converted to its job type and the comparison is reversed (b against
			// a) to give descending order.
			return this.GetJobLevel((ShipCrewJobType)b).Rank.CompareTo(this.GetJobLevel((ShipCrewJobType)a).Rank);
		}

		/// <summary>
		/// Sums effective ranks of five jobs; Cook, None and Reserve do not count.
		/// </summary>
		public int GetCombatUsefulJobRanks()
		{
			return this.GetJobLevel(ShipCrewJobType.Boatswain).Rank +
				this.GetJobLevel(ShipCrewJobType.Cannoneer).Rank +
				this.GetJobLevel(ShipCrewJobType.Deckhand).Rank +
				this.GetJobLevel(ShipCrewJobType.Helmsman).Rank +
				this.GetJobLevel(ShipCrewJobType.Surgeon).Rank;
		}

		/// <summary>
		/// Members whose data is in CrewRecruited get the stored trait unchanged; everyone else
		/// gets the trait at the stored rank shifted by GodChallengeGameData's ship rank modifier.
		/// For example, stored rank 2 with a modifier of -1 returns the rank-1 trait.
		/// </summary>
		public ShipCrewTraitGameData GetJobLevel(ShipCrewJobType jobType)
		{
			if (this.IsPlayerCaptain())
				return this.JobTraits[(int)jobType];

			return ShipCrewTraitGameData.GetRankByIndex(this.JobTraits[(int)jobType].Rank + GodChallengeGameData.GetShipRankModifier());
		}

		/// <summary>
		/// Matches by reference equality of the crew data against every entry of
		/// ShipCrewManager.CrewRecruited.
		/// </summary>
		public bool IsPlayerCaptain()
		{
			foreach (ShipCrewMemberData data in SingletonBehavior<ShipCrewManager>.Instance.CrewRecruited)
			{
				if (this.CrewMemberData == data)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Skips None and Reserve and keeps the first job with the strictly highest effective rank,
		/// so ties favour the earlier enum value; if every rank is 0 the result is None.
		/// </summary>
		public ShipCrewJobType GetBestJob()
		{
			ShipCrewJobType best = ShipCrewJobType.None;
			int bestRank = 0;
			for (ShipCrewJobType j = ShipCrewJobType.None; j < ShipCrewJobType.Count; ++j)
			{
				switch (j)
				{
					case ShipCrewJobType.None:
					case ShipCrewJobType.Reserve:
						continue;
				}

				int rank = GetJobLevel(j).Rank;
				if (rank > bestRank)
				{
					bestRank = rank;
					best = j;
				}
			}

			return best;
		}

		/// <summary>
		/// Wages scale with learned traits; every other resource uses the data's fixed base rate.
		/// </summary>
		public int GetDailyUsage(DailyResourceType resource)
		{
			if (resource == DailyResourceType.Wages)
			{
				return GetDailyWage();
			}

			return this.CrewMemberData.GetBaseRate(resource);
		}
		public int GetDailyWage()
		{
			return this.CrewMemberData.GetDailyWage(JobTraitLearnedCount);
		}

		public Gender GetGender()
		{
			return this.CrewMemberData.CharacterStats.Gender;
		}

		/// <summary>
		/// Only Drink and Food set a flag; other resource types are ignored.
		/// </summary>
		public void SetHasHadResourceToday(DailyResourceType resource)
		{
			switch (resource)
			{
				case DailyResourceType.Drink:
					this.HasHadDrinkToday = true;
					break;
				case DailyResourceType.Food:
					this.HasHadFoodToday = true;
					break;
			}
		}

		/// <summary>
		/// The learned count is sampled before and after UpdateCrewTraits to tell whether these
		/// tales unlocked a trait; the combat summary and console message both depend on that
		/// comparison.
		/// </summary>
		public void AddSailorTales(int sailorTales)
		{
			int curTraits = this.JobTraitLearnedCount;

			this.SailorTales += sailorTales;

			UpdateCrewTraits();

			bool traitLearned = this.JobTraitLearnedCount > curTraits;

			if (ShipDuelManager.IsInCombatEncounter())
				SingletonBehavior<ShipDuelManager>.Instance.AddCrewSailorTalesToSummary(this, sailorTales, traitLearned);

			if (traitLearned)
			{
				// The message text and the crew member's name are both chosen by the member's
				// gender.
				Console.AddMessage(GuiStringTable.Format(this.GetGender(), 4142, this.GetName(GetGender())), null, Scripts.ConsoleNotifyColor, ConsoleState.Both);
			}

			TutorialManager.STriggerTutorialsOfType(TutorialEventType.SailorTale);
		}

		/// <summary>
		/// Meant to run once per day: a day with the resource clears the flag and resets the
		/// counter to 0, a day without it adds 1. Example: three days with no food take
		/// DaysWithoutFood from 0 to 3, and one fed day returns it to 0.
		/// </summary>
		public void UpdateSurvivalStats()
		{
			if (this.HasHadFoodToday)
			{
				this.HasHadFoodToday = false;
				this.DaysWithoutFood = 0;
			}
			else
			{
				++this.DaysWithoutFood;
			}

			if (this.HasHadDrinkToday)
			{
				this.HasHadDrinkToday = false;
				this.DaysWithoutDrink = 0;
			}
			else
			{
				++this.DaysWithoutDrink;
			}
		}
		/// <summary>
		/// Every slot first gets the rank-0 trait, then each default trait overwrites its job's
		/// slot. The summed default ranks become JobTraitLearnedCount, and when above 0 SailorTales
		/// is set to the amount for that level, so the first AddSailorTales does not unlock traits
		/// already held. Example: defaults of rank 2 and rank 1 give a learned count of 3.
		/// </summary>
		public void InitializeCrewTraits()
		{
			ShipCrewTraitGameData novice = ShipCrewTraitGameData.GetRankByIndex(0);
			for (int i = 0; i < this.JobTraits.Length; i++)
			{
				this.JobTraits[i] = novice;
			}

			int starterTraitLevel = 0;
			for (int i = 0; i < this.CrewMemberData.DefaultTraits.Length; i++)
			{
				starterTraitLevel += this.CrewMemberData.DefaultTraits[i].CrewTrait.Rank;
				this.JobTraits[(int)this.CrewMemberData.DefaultTraits[i].JobType] = this.CrewMemberData.DefaultTraits[i].CrewTrait;
			}

			// Adjust sailortales to represent the starting traits
			this.JobTraitLearnedCount = starterTraitLevel;
			if (JobTraitLearnedCount > 0)
				this.SailorTales = GlobalShipSettingsGameData.Instance.GetSailorTalesForTraitLevel(JobTraitLearnedCount);
		}
		/// <summary>
		/// Raises only the assigned job's trait, limited both by that job's max trait level and by
		/// how many traits ShipCrewManager says the member can unlock. Example: max level 3,
		/// learned 1, unlockable 4, current rank 1 gives extra = min(max(3 - 1, 0), 4 - 1) = 2, so
		/// the job jumps to the rank-3 trait and the learned count becomes 3.
		/// </summary>
		void UpdateCrewTraits()
		{
			int maxLevel = GlobalShipSettingsGameData.Instance.GetMaxTraitLevel(this.AssignedJob);
			// The max level is compared against the total learned across all jobs, not against the
			// assigned job's rank.
			if (this.JobTraitLearnedCount >= maxLevel)
				return;

			if (SingletonBehavior<ShipCrewManager>.Instance == null)
				return;

			int maxUnlockable = SingletonBehavior<ShipCrewManager>.Instance.GetCrewTraitUnlockableCount(this);
			if (maxUnlockable <= this.JobTraitLearnedCount)
				return;

			ShipCrewTraitGameData currTraits = this.JobTraits[(int)this.AssignedJob];
			int extraTraits = (maxUnlockable - this.JobTraitLearnedCount);
			extraTraits = Mathf.Min(Mathf.Max(maxLevel - currTraits.Rank, 0), extraTraits);
			if (extraTraits == 0)
				return;

			int traitToLearn = (currTraits.Rank + extraTraits);

			this.JobTraitLearnedCount += extraTraits;
			this.JobTraits[(int)this.AssignedJob] = ShipCrewTraitGameData.GetRankByIndex(traitToLearn);

			TutorialManager.STriggerTutorialsOfType(TutorialEventType.CrewMemberGainedTrait);
		}

		/// <summary>
		/// Experience is always added to the saved total; the live CharacterStats also gain it and
		/// level up only when the manager, the scene object and the component all exist.
		/// </summary>
		public void AddExperience(int experience)
		{
			this.Experience += experience;

			if (SingletonBehavior<ShipCrewManager>.Instance)
			{
				GameObject crewMember = SingletonBehavior<ShipCrewManager>.Instance.GetCrewMemberObject(this);
				if (crewMember)
				{
					CharacterStats charStats = crewMember.GetComponent<CharacterStats>();
					if (charStats)
					{
						charStats.Experience += experience;
						charStats.LevelUpToMaxPossibleLevel();
					}
				}
			}
		}

		/// <summary>
		/// Starts at the data's base class level and keeps spending experience on each next level
		/// while enough remains. Example: Experience 2500 from level 1, if level 1 needs 1000 and
		/// level 2 needs 2000, spends 1000 to reach level 2, then stops with 1500 left, returning
		/// 2.
		/// </summary>
		public int GetLevel()
		{
			int level = this.CrewMemberData.CharacterStats.BaseClassLevel;
			for (int expLeft = this.Experience; expLeft >= CharacterStatsUtility.ExperienceNeededForNextLevel(level); expLeft -= CharacterStatsUtility.ExperienceNeededForNextLevel(level), ++level) { }
			return level;
		}

		/// <summary>
		/// Cleared first so a member without crew data reports no portrait rather than a stale one.
		/// </summary>
		public void CachePortrait()
		{
			m_cachedPortrait = null;

			if (this.CrewMemberData != null)
			{
				m_cachedPortrait = this.CrewMemberData.GetPortrait();
			}
		}
		public Texture GetPortrait()
		{
			return m_cachedPortrait;
		}

		/// <summary>
		/// Order matters: job data and traits update before the recovery state, and the scene
		/// object is recreated last so it sees the new job and traits.
		/// </summary>
		public void SetAssignedJob(ShipCrewJobType job)
		{
			this.AssignedJob = job;
			m_assignedJobData = CustomGameDataLookup.GetShipCrewJobDataObject(this.AssignedJob);
			UpdateCrewTraits();

			UpdateRecoveryState();

			SingletonBehavior<ShipCrewManager>.Instance.CreateCrewMemberGameObject(this);
		}

		/// <summary>
		/// Reserve recovers with medicine, None recovers freely, and every working job never
		/// recovers.
		/// </summary>
		void UpdateRecoveryState()
		{
			switch (this.AssignedJob)
			{
				case ShipCrewJobType.Reserve:
					SingletonBehavior<SevereInjuryManager>.Instance.SetRecoveryState(this.CrewObjectGuid, SevereInjuryRecoveryState.RecoverMedicine);
					break;
				case ShipCrewJobType.None:
					SingletonBehavior<SevereInjuryManager>.Instance.SetRecoveryState(this.CrewObjectGuid, SevereInjuryRecoveryState.RecoverFree);
					break;
				default:
					SingletonBehavior<SevereInjuryManager>.Instance.SetRecoveryState(this.CrewObjectGuid, SevereInjuryRecoveryState.NeverRecover);
					break;
			}
		}

		public ShipCrewJobGameData GetAssignedJobData()
		{
			return m_assignedJobData;
		}

		/// <summary>
		/// Sorts in place, lowest combat-useful rank total first.
		/// </summary>
		public static void SortCrewByUsefulRankInverted(List<ShipCrewMember> crewMembers)
		{
			crewMembers.Sort(CompareCrewByUsefulRankAscending);
		}

		public static int CompareCrewByUsefulRankAscending(ShipCrewMember a, ShipCrewMember b)
		{
			return a.GetCombatUsefulJobRanks().CompareTo(b.GetCombatUsefulJobRanks());
		}

		public override InspectWindowType GetInspectWindowType()
		{
			return InspectWindowType.None;
		}

		public override string GetName(Gender gender)
		{
			return this.CrewMemberData.GetName(gender);
		}

		/// <summary>
		/// Backing store for every persisted crew value; the fields are marked NonSerialized and
		/// are written only by Save and SaveJson.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public int SailorTales;
			/// <summary>
			/// A fresh member starts as Cook until FirstTimeInitialize assigns None or a load
			/// overwrites it.
			/// </summary>
			[NonSerialized]
			public ShipCrewJobType AssignedJob = ShipCrewJobType.Cook;
			[NonSerialized]
			public bool HasHadFoodToday;
			[NonSerialized]
			public bool HasHadDrinkToday;
			[NonSerialized]
			public int DaysWithoutFood;
			[NonSerialized]
			public int DaysWithoutDrink;
			/// <summary>
			/// One slot per job type, indexed by the job enum; entries stay null until
			/// InitializeCrewTraits or a load fills them.
			/// </summary>
			[NonSerialized]
			public ShipCrewTraitGameData[] JobTraits = new ShipCrewTraitGameData[(int)ShipCrewJobType.Count];
			[NonSerialized]
			public int JobTraitLearnedCount;
			[NonSerialized]
			public int Experience;
			[NonSerialized]
			public Guid CrewObjectGuid = new Guid("00000000-0000-0000-0000-000000000000");
		}
	}
}
