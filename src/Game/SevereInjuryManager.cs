/*
 * Tracks severely injured characters by Guid, keeping one InjuredCharacter record per character,
 * and runs their healing once per in-game dawn. OnyxUpdate compares world time with m_nextDawn
 * and, when dawn has passed, calls UpdateInjuredCharacters, which lets each record try to recover
 * and charges medicine supplies for records set to recover with medicine. Resting, through
 * GameState.OnResting, gives each record a separate recovery attempt that uses no supplies. A
 * character must first be added with AddCharacter before AddInjury or the other per-character
 * methods have any effect. Binary saves write all keys, then all values, and loading pairs them
 * back by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using System.Text;
using Onyx;
using Game.GameData;

namespace Game
{
	/// <summary>
	/// Container for all the injured characters
	/// </summary>
	[Serializable]
	public class SevereInjuryManager : Onyx.SingletonBehavior<SevereInjuryManager>, Onyx.IPersistentData, Onyx.IPersistentDataJson
	{
		/// <summary>
		/// Event data for HandleOnCharacterInjured.
		/// </summary>
		/// <param name="character">The injured character.</param>
		public static readonly Onyx.OnyxEvent<System.Guid> OnCharacterInjured = new Onyx.OnyxEvent<System.Guid>();

		/// <summary>
		/// Event data for HandleOnCharacterRecovered.
		/// </summary>
		/// <param name="character">The recovered character.</param>
		public static readonly Onyx.OnyxEvent<System.Guid> OnCharacterRecovered = new Onyx.OnyxEvent<System.Guid>();

		/// <summary>
		/// Event called at dawn. Useful for updating UI.
		/// </summary>
		public static readonly Onyx.OnyxEvent OnDawnAdjustInjury = new Onyx.OnyxEvent();

		#region Persistence

		/// <summary>
		/// TypeID of this object
		/// </summary>
		public static readonly Guid TypeID = new Guid("8b5d4595-0fc8-49ca-85be-05aed1026b99");

		/// <summary>
		/// The save version for this object. This is only used for saving and defaults to 0.
		/// If you override this, make sure to add a case to the Load function's switch statement.
		/// </summary>
		public const Int32 SaveVersion = 1;

		/// <see cref="Onyx.BinaryIO.GetTypeID()" />
		public virtual Guid GetTypeID() { return TypeID; }

		/// <summary>
		/// Holds the version passed to Load, which picks the loader in the switch.
		/// </summary>
		[NonSerialized]
		private System.Int32 m_loadVersion;

		/// <summary>
		/// The dictionary inside is marked NonSerialized, so Save and LoadVersion1 write and
		/// rebuild it by hand.
		/// </summary>
		[HideInInspector]
		private PersistentData m_persistentSevereInjuryManager = new PersistentData();

		/// <see cref="Onyx.BinaryIO.GetSaveVersion()" />
		public virtual Int32 GetSaveVersion() { return SaveVersion; }

		/// <summary>
		/// Set by InitializeDefaultValues, ResetGameState and PostLoad, and again after each dawn
		/// is handled in OnyxUpdate.
		/// </summary>
		private GameDateTime m_nextDawn = new GameDateTime();

		/// <summary>
		/// Gets and sets the injury info per character.
		/// </summary>
		public Dictionary<Guid, InjuredCharacter> InjuredCharacters
		{
			get
			{
				return m_persistentSevereInjuryManager.InjuredCharacters;
			}
			set
			{
				m_persistentSevereInjuryManager.InjuredCharacters = value;
			}
		}

		/// <summary>
		/// Data that gets saved using the standard serialization system.
		/// These are authoritative data that are ready to be used at all times.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			// Not saved and recreated at load. Mapping between injured character and their injuries.
			[NonSerialized]
			public Dictionary<Guid, InjuredCharacter> InjuredCharacters = new Dictionary<Guid, InjuredCharacter>();
		}

		/// <see cref="Onyx.BinaryIO.Save()" />
		public virtual void PreSave() { }
		public virtual Boolean ShouldSave() { return true; }

		/// <see cref="Onyx.BinaryIO.Save()" />
		public virtual void Save(BinaryWriter writer)
		{
			// Binary layout: the count, then that many Guid keys, then for each value its save
			// version, its type id and its own data. A Dictionary that is not changed in between
			// enumerates Keys and Values in matching order, so key i belongs to value i.
			PersistentUtils.WriteInt(writer, m_persistentSevereInjuryManager.InjuredCharacters.Count);
			foreach (Guid key in InjuredCharacters.Keys)
			{
				PersistentUtils.WriteGuid(writer, key);
			}

			foreach (InjuredCharacter injuredChar in InjuredCharacters.Values)
			{
				// The version and type id come before the body so LoadVersion1 can build the right
				// InjuredCharacter type and pass the matching version to its Load.
				PersistentUtils.WriteInt(writer, injuredChar.GetSaveVersion());
				PersistentUtils.WriteGuid(writer, injuredChar.GetTypeID());
				injuredChar.PreSave();
				injuredChar.Save(writer);
			}
		}

		/// <see cref="Onyx.IPersistentData.SaveJson()" />		
		public virtual void SaveJson(StringBuilder writer)
		{
			// Writes each entry as its key paired with the record's ToString text. LoadJson only
			// registers the object and reads none of this back.
			PersistentUtils.WriteJsonArrayBegin(writer, "InjuredCharacters");
			bool firstKey = true;
			foreach (Guid key in InjuredCharacters.Keys)
			{
				// Puts a comma before every entry except the first.
				if (firstKey == false)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				else
				{
					firstKey = false;
				}
				PersistentUtils.WriteJsonKeyValuePair(writer, key, InjuredCharacters[key].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}

		/// <see cref="Onyx.BinaryIO.Load()" />
		public virtual void Load(BinaryReader reader, Int32 version)
		{
			m_loadVersion = version;
            // Registration happens before the version check, so it also happens when an unknown
            // version makes the switch throw.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;

				default:
					// Only version 1 can be loaded. A new SaveVersion needs its own case here.
					throw new Exception("Invalid version number " + version.ToString() + " passed into SevereInjuryManager.");
			}
		}

       
        /// <see cref="Onyx.IPersistentDataJson.LoadJson()" />
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

		private void LoadVersion1(BinaryReader reader)
		{
			// Clearing first keeps a load into a live instance from merging with old entries. A
			// duplicate key in the stream would still make Add throw below.
			InjuredCharacters.Clear();

			Int32 count = PersistentUtils.ReadInt(reader);
			List<Guid> keyList = new List<Guid>();
			for (Int32 i = 0; i < count; ++i)
			{
				keyList.Add(PersistentUtils.ReadGuid(reader));
			}

			List<InjuredCharacter> valueList = new List<InjuredCharacter>();
			for (Int32 i = 0; i < count; ++i)
			{
				Int32 saveVersion = PersistentUtils.ReadInt(reader);
				// The type comes from the saved type id rather than being fixed, so the stored
				// type of each record is rebuilt.
				Type t = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
				InjuredCharacter entry = Activator.CreateInstance(t) as InjuredCharacter;
				entry.Load(reader, saveVersion);
				valueList.Add(entry);
			}

			// Pairs keys and values by index, which matches the order Save wrote them in.
			for (Int32 i = 0; i < count; ++i)
			{
				InjuredCharacters.Add(keyList[i], valueList[i]);
			}
		}

		#endregion // Persistence

		/// <summary>
		/// m_nextDawn is measured from the current world time, so the WorldTime singleton must
		/// already exist here.
		/// </summary>
		protected override void InitializeDefaultValues()
		{
			base.InitializeDefaultValues();

			GameState.OnResting.Subscribe(this.HandleGameOnResting);

			m_nextDawn = GetNextDawn();
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			// Unsubscribing matches the subscription made in InitializeDefaultValues, so the
			// static event stops calling into a destroyed manager.
			GameState.OnResting.Unsubscribe(this.HandleGameOnResting);
		}

		public void ResetGameState()
		{
			m_nextDawn = GetNextDawn();
		}

		/// <summary>
		/// Does nothing if the character is already present. New records start as NeverRecover
		/// until SetRecoveryState changes them. Unlike most other methods, this one does not pass
		/// the Guid through InstanceID.GetObjectID.
		/// </summary>
		public void AddCharacter(Guid character)
		{
			if (InjuredCharacters.ContainsKey(character) == true)
			{
				return;
			}

			InjuredCharacter entry = new InjuredCharacter();
			entry.RecoveryState = GameData.SevereInjuryRecoveryState.NeverRecover;
			entry.Character = character;
			InjuredCharacters.Add(character, entry);
		}

		public void AddInjury(Guid character, GameData.AfflictionGameData injury)
		{
			// The Guid is mapped through InstanceID.GetObjectID before the lookup. Most
			// per-character methods here do the same.
			character = InstanceID.GetObjectID(character);

			// Does nothing for a character that was never added, or for an injury the character
			// already has. Because of this, OnCharacterInjured fires only when an injury is really
			// added.
			if (InjuredCharacters.ContainsKey(character) == true
				&& CharacterHasInjury(character, injury) == false)
			{
				InjuredCharacters[character].AddInjury(injury);

				OnCharacterInjured.Trigger(character);

				// The implicit Unity bool check guards against the crew manager singleton being
				// absent before IsCrewMember is called.
				if (SingletonBehavior<ShipCrewManager>.Instance && SingletonBehavior<ShipCrewManager>.Instance.IsCrewMember(character) == true)
				{
					TutorialManager.STriggerTutorialsOfType(GameData.TutorialEventType.CrewMemberSevereInjury);
				}
			}
		}

		/// <summary>
		/// Call only if a character is being removed from the save file.
		/// </summary>
		public void RemoveCharacter(Guid character)
		{
			if (InjuredCharacters.ContainsKey(character) == true)
			{
				InjuredCharacters.Remove(character);
			}
		}

		/// <summary>
		/// Keeps the character's entry and only empties its injuries. OnCharacterRecovered fires
		/// even if there were no injuries to remove.
		/// </summary>
		public void RemoveAllInjuries(Guid character)
		{
			character = InstanceID.GetObjectID(character);

			if (InjuredCharacters.ContainsKey(character) == true)
			{
				InjuredCharacters[character].RemoveAllInjuries();

				OnCharacterRecovered.Trigger(character);
			}
		}

		/// <summary>
		/// OnCharacterRecovered fires for any tracked character, whether or not the record held
		/// that injury.
		/// </summary>
		public void RemoveInjury(Guid character, GameData.AfflictionGameData injury)
		{
			character = InstanceID.GetObjectID(character);

			if (InjuredCharacters.ContainsKey(character) == true)
			{
				InjuredCharacters[character].RemoveInjury(injury);

				OnCharacterRecovered.Trigger(character);
			}
		}

		protected override void OnyxUpdate()
		{
			GameDateTime time = SingletonBehavior<WorldTime>.Instance.CurrentTime;
			// m_nextDawn is recomputed from the current time rather than stepped forward by one
			// day. When GetNextDawn returns a time after now, a jump past several dawns in one
			// frame runs a single update.
			while (m_nextDawn < time)
			{
				if (UpdateInjuredCharacters() == true)
				{
					// The sound and OnDawnAdjustInjury fire only when at least one record reported
					// a change.
					UIAudioManager.Instance.Play(GameData.UIAudioEventType.CrewMemberInjuryHealed);
					OnDawnAdjustInjury.Trigger();
				}
				m_nextDawn = GetNextDawn();
			}
		}

		public void SetRecoveryState(Guid character, GameData.SevereInjuryRecoveryState recoveryState)
		{
			character = InstanceID.GetObjectID(character);

			InjuredCharacter injured = null;
			if (InjuredCharacters.TryGetValue(character, out injured) == true)
			{
				injured.RecoveryState = recoveryState;
			}
		}

		/// <summary>
		/// Returns a new list each call. The list is empty when the character is not tracked.
		/// </summary>
		public List<GameData.AfflictionGameData> GetInjuries(Guid character)
		{
			character = InstanceID.GetObjectID(character);

			InjuredCharacter injured = null;
			List<GameData.AfflictionGameData> result = new List<GameData.AfflictionGameData>();
			if (InjuredCharacters.TryGetValue(character, out injured) == true)
			{
				for (int i = 0; i < injured.Injuries.Count; ++i)
				{
					result.Add(injured.Injuries[i].Injury);
				}
			}

			return result;
		}

		public void AdjustInjuryDuration(Guid character, GameData.AfflictionGameData injury, int adjustment)
		{
			character = InstanceID.GetObjectID(character);

			InjuredCharacter injured = null;
			if (InjuredCharacters.TryGetValue(character, out injured) == true)
			{
				injured.AdjustInjuryDuration(injury, adjustment);
			}
		}

		public void ResetInjuryRecoveryTime(Guid character, GameData.AfflictionGameData injury)
		{
			character = InstanceID.GetObjectID(character);

			InjuredCharacter injured = null;
			if (InjuredCharacters.TryGetValue(character, out injured) == true)
			{
				injured.ResetInjuryRecoveryTime(injury);
			}
		}

		public void ResetRecoveryTime(Guid character)
		{
			character = InstanceID.GetObjectID(character);

			InjuredCharacter injured = null;
			if (InjuredCharacters.TryGetValue(character, out injured) == true)
			{
				injured.ResetRecoveryTime();
			}
		}

		/// <summary>
		/// Both ShipCrewMember overloads throw on null, then forward CrewObjectGuid to the Guid
		/// overloads.
		/// </summary>
		public bool CharacterHasInjury(ShipCrewMember crewMember)
		{
			if (crewMember == null)
			{
				throw new ArgumentNullException("crewMember");
			}

			return CharacterHasInjury(crewMember.CrewObjectGuid);
		}

		public bool CharacterHasInjury(ShipCrewMember crewMember, GameData.AfflictionGameData injury)
		{
			if (crewMember == null)
			{
				throw new ArgumentNullException("crewMember");
			}

			return CharacterHasInjury(crewMember.CrewObjectGuid, injury);
		}
			
		/// <summary>
		/// False when the character is not tracked, even though no entry is created.
		/// </summary>
		public bool CharacterHasInjury(Guid character)
		{
			character = InstanceID.GetObjectID(character);

			InjuredCharacter injured = null;
			return InjuredCharacters.TryGetValue(character, out injured) == true
				&& injured.HasInjury();
		}

		public bool CharacterHasInjury(Guid character, GameData.AfflictionGameData injury)
		{
			character = InstanceID.GetObjectID(character);

			InjuredCharacter injured = null;
			return InjuredCharacters.TryGetValue(character, out injured) == true
				&& injured.HasInjury(injury);
		}

		private GameDateTime GetNextDawn()
		{
			return SingletonBehavior<WorldTime>.Instance.CurrentTime.GetTimeOfNextHour(WorldTimeSettings.GetHourOfKeyTime(KeyTimeOfDay.Dawn));
		}

		/// <summary>
		/// Repeats dawn updates until a pass changes nothing. Each pass can spend more medicine.
		/// </summary>
		public void UpdateInjuredCharactersAll()
		{
			while (true)
			{
				if (UpdateInjuredCharacters() == false)
				{
					break; // Break only if there is no change
				}
			}
		}

		// returns true if an injury got healed
		private bool UpdateInjuredCharacters()
		{
			// Medicine is budgeted against the stock read at the start. For example, with cost 0.5
			// and stock 1, the first two medicine records that heal bring the total to 1.0, and a
			// third is skipped because 1.5 is more than 1.
			bool result = false;

			float cost = GameData.GlobalShipSettingsGameData.Instance.MedicalSuppliesPerInjuryDay;
			float totalCheck = 0;
			float supplyCheck = SingletonBehavior<ShipManager>.Instance.GetCurrentSupplyCount(GameData.ShipSupplyType.Medicine);
			float healRateMultiplier = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetSurgeonHealRateMultiplier();
			foreach (var pair in InjuredCharacters)
			{
				// Records not set to RecoverMedicine always try to recover, whatever the stock.
				bool useSupplies = pair.Value.RecoveryState == GameData.SevereInjuryRecoveryState.RecoverMedicine;
				if (useSupplies == false || totalCheck + cost <= supplyCheck)
				{
					bool updated = pair.Value.TryRecoverAtDawn(healRateMultiplier);
					if (updated == true)
					{
						result = true;
						if (useSupplies == true)
						{
							// Only records that actually updated are charged. A failed attempt
							// costs nothing.
							totalCheck += cost;
						}
					}
				}
			}

			// The fractional total rounds up. For example, three medicine heals at 0.5 make 1.5,
			// so 2 supplies are removed. When no medicine heal happened, the adjustment is 0.
			SingletonBehavior<ShipManager>.Instance.AdjustSupplyCount(GameData.ShipSupplyType.Medicine, -Mathf.CeilToInt(totalCheck));

			return result;
		}

		/// <summary>
		/// Rest recovery spends no supplies and raises no events.
		/// </summary>
		private void HandleGameOnResting()
		{
			foreach (var pair in InjuredCharacters)
			{
				pair.Value.TryRecoverFromRest();
			}
		}

		public void PostLoad()
		{
			// Recomputes the next dawn from the loaded world time, so the saved value of
			// m_nextDawn is not used.
			m_nextDawn = GetNextDawn();
		}
	}
}
