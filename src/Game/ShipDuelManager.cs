/*
 * Runs the ship-to-ship duel: it keeps the live ShipDuelState, applies each participant's action,
 * raises turn, round and action events, and builds the end-of-encounter summary text. The
 * opponent's move is chosen on a background thread by a depth-limited minimax search with
 * alpha-beta bounds. That search treats random outcomes and round-start advantage rolls as
 * probability-weighted averages, and reuses results through a static transposition cache. Only the
 * duel flag and the opponent's ShipConfiguration are persisted, through the binary and JSON save
 * interfaces. Callers start a duel with BeginShipDuel, drive it with DoAction and AdvanceTurn, and
 * poll AIActionIs or BlockForAIThread to read the AI's pick.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using Game.GameData;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Singleton component that owns the duel state, the AI search and the combat summary. It also
	/// does the save and load of the two persisted fields held in PersistentData.
	/// </summary>
	[Serializable]
	public class ShipDuelManager : Onyx.SingletonBehavior<ShipDuelManager>, Onyx.IPersistentData, Onyx.IPersistentDataJson
	{
		public const int SaveVersion = 1;
		
		public static readonly Guid TypeID = new Guid("c883daed-c9e7-461a-b24f-222d92a1b977");
		
		public static readonly List<ShipGameTreeNode> DebugGameTreeNodes = new List<ShipGameTreeNode>(1000);
		
		public ShipDuelState CurrentState = new ShipDuelState();
		/// <summary>
		/// Latest result for each side, indexed by (int)participant; ReportActionTaken writes it
		/// and ResetCombat nulls both entries.
		/// </summary>
		public ShipDuelActionResult[] LastResult = new ShipDuelActionResult[2];

		/// <summary>
		/// Written by the AI worker thread when Minimax returns, or directly by AIForceAction. The
		/// main thread reads it through AIActionIs.
		/// </summary>
		public static ShipDuelActionKey AIAction {
			get;
			private set;
		}
		
		public static bool IsWaitingForPlayer
		{
			get;
			set;
		}
		
		public static bool IsWaitingForAI
		{
			get;
			set;
		}
		
		public static bool IsAIThreadRunning
		{
			get;
			private set;
		}

		public static float LastGameTreeEvaluationStartTime;

		public static ShipDuelTurnKey AILastEvaluatedFromTurn;
		
		// ============================== Private ===============================
		[System.NonSerialized]
		private int m_loadVersion;
		/// <summary>
		/// Built lazily on the first StandardAmmoTypes read and then kept for the lifetime of the
		/// process.
		/// </summary>
		private static ReadOnlyCollection<Game.GameData.ShipDuelAmmoTypeGameData> s_standardAmmoTypesReadOnly;

		/// <summary>
		/// Transposition table for one search, keyed by state hash plus full state equality.
		/// Minimax clears it before and after each run, so no entry outlives a search.
		/// </summary>
		private static readonly Dictionary<ShipStateCached, StateResultInfo> s_stateCache = new Dictionary<ShipStateCached, StateResultInfo>();
		
		/// <summary>
		/// Holds an exception raised on the AI worker thread so the main thread can log it later;
		/// AIActionIs logs it and clears it.
		/// </summary>
		private static Exception s_threadException = null;

		/// <summary>
		/// The single AI worker thread. AISelectAction and BlockForAIThread join it, so at most one
		/// search runs at a time.
		/// </summary>
		private static Thread m_aiSelectActionThread = null;

		public static double LastGameTreeEvaluationDuration = 0.0;

		public static int LastGameTreeEvaluationNodeCount = 0;
		
		public static int LastGameTreeCacheHits = 0;
		
		/// <summary>
		/// Stopped by the worker thread in its finally block, under MinimaxStateLock.
		/// </summary>
		public static readonly System.Diagnostics.Stopwatch AIThreadBlockTimer = new System.Diagnostics.Stopwatch();

		private static readonly System.Diagnostics.Stopwatch AIThreadTimer = new System.Diagnostics.Stopwatch();

		/// <summary>
		/// Guards IsAIThreadRunning, IsWaitingForAI and the block timer when the worker thread
		/// enters and leaves.
		/// </summary>
		public static readonly object MinimaxStateLock = new object();
		
		[System.NonSerialized]
		public static bool LogRolls = false;

		[System.NonSerialized]
		public static bool NoShipDamage = false;

		/// <summary>
		/// Hull damage shown in the combat summary; it is listed only when it is above zero.
		/// </summary>
		private int m_PlayerHullDamage = 0;

		private int m_PlayerSailDamage = 0;

		/// <summary>
		/// Supplies lost during the encounter, keyed by glossary display name. Two supplies that
		/// share a name add into one entry.
		/// </summary>
		private Dictionary<string, int> m_playerSuppliesUsed = new Dictionary<string, int>();
		/// <summary>
		/// Injuries per crew member for the summary. AddCrewDeathToSummary removes a member's
		/// entry, so the dead are not also listed as injured.
		/// </summary>
		private Dictionary<ShipCrewMember, List<Game.GameData.AfflictionGameData>> m_injuredCrew = new Dictionary<ShipCrewMember, List<Game.GameData.AfflictionGameData> >();
		private List<string> m_deadCrew = new List<string>();
		/// <summary>
		/// Sailor tales figure for the summary. Each Add call overwrites it rather than summing.
		/// </summary>
		private int m_reportSailorTales = 0;
		/// <summary>
		/// Per-crew level-up and rank-up flags. CrewExperience is a struct, so updates must be
		/// written back into the dictionary.
		/// </summary>
		private Dictionary <ShipCrewMember, CrewExperience> m_crewExperience = new Dictionary<ShipCrewMember, CrewExperience>();
		/// <summary>
		/// Experience figure for the summary; AddCrewExperienceToSummary overwrites it with the
		/// latest value passed.
		/// </summary>
		private int m_reportCrewXp = 0;
		private bool m_captainRankUp = false;

		/// <summary>
		/// Morale captured at BeginShipDuel. GetCombatSummaryString compares current morale against
		/// it to report a gain or loss.
		/// </summary>
		private int m_moraleBeforeEncounter = 0;

		/// <summary>
		/// Optional pool. While it is null, AllocateShipDuelState creates new states and
		/// FreeShipDuelState does nothing.
		/// </summary>
		private static Onyx.ObjectPool<ShipDuelState> s_shipDuelStatePool = null;

		/// <summary>
		/// Backing store for the two persisted values. Its fields are NonSerialized, so they reach
		/// disk only through Save, SaveJson and Load.
		/// </summary>
		[HideInInspector]
		private PersistentData m_persistentShipDuelManager = new PersistentData();

		/// <summary>
		/// Raised after every applied action with the actor, that ship's TurnsTakenThisRound and
		/// the result.
		/// </summary>
		public readonly Onyx.OnyxEvent<ShipDuelParticipant, int, ShipDuelActionResult> OnActionTaken = new Onyx.OnyxEvent<ShipDuelParticipant, int, ShipDuelActionResult>();
		
		/// <summary>
		/// Raised by AdvanceTurn for every new turn, after OnRoundStart when a round also began.
		/// </summary>
		public readonly Onyx.OnyxEvent<ShipDuelParticipant, ShipDuelTurnKey> OnTurnStart = new Onyx.OnyxEvent<ShipDuelParticipant, ShipDuelTurnKey>();

		/// <summary>
		/// Raised with the new round number only when AdvanceTurn changes RoundNumber.
		/// </summary>
		public readonly Onyx.OnyxEvent<int> OnRoundStart = new Onyx.OnyxEvent<int>();
		
		public Guid GetTypeID()
		{
			return TypeID;
		}

		public int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Property wrappers forward to m_persistentShipDuelManager, so every write here ends up in
		/// the saved data.
		/// </summary>
		private bool m_isInShipDuel
		{
			get
			{
				return m_persistentShipDuelManager.m_isInShipDuel;
			}
			set
			{
				m_persistentShipDuelManager.m_isInShipDuel = value;
			}
		}

		private ShipConfiguration m_opponentConfiguration
		{
			get
			{
				return m_persistentShipDuelManager.m_opponentConfiguration;
			}
			set
			{
				m_persistentShipDuelManager.m_opponentConfiguration = value;
			}
		}

		public void PreSave()
		{
		}

		public bool ShouldSave()
		{
			return true;
		}

		/// <summary>
		/// Binary layout: the duel bool, then a presence bool for the opponent. When present it
		/// adds the config's save version, its type Guid and its own payload. LoadVersion1 reads
		/// the same order back, so the two must change together.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			// The first field written; LoadVersion1 must read it first.
			Onyx.PersistentUtils.WriteBool(writer, m_persistentShipDuelManager.m_isInShipDuel);

			// Write out whether there is an opponent configuration
			if (m_persistentShipDuelManager.m_opponentConfiguration == null)
			{
				Onyx.PersistentUtils.WriteBool(writer, false);
			}
			else
			{
				Onyx.PersistentUtils.WriteBool(writer, true);

				// Write out save version and type ID now since we can'tGetSaveVersion and GetTypeID on null instance
				Onyx.PersistentUtils.WriteInt(writer, m_persistentShipDuelManager.m_opponentConfiguration.GetSaveVersion());
				// The type Guid lets LoadVersion1 look up and instantiate the concrete
				// ShipConfiguration type before calling its Load.
				Onyx.PersistentUtils.WriteGuid(writer, m_persistentShipDuelManager.m_opponentConfiguration.GetTypeID());

				m_persistentShipDuelManager.m_opponentConfiguration.PreSave();
				m_persistentShipDuelManager.m_opponentConfiguration.Save(writer);
			}
		}

		/// <summary>
		/// JSON form: the duel bool, a comma, then the opponent's type Guid and its JSON fields
		/// when an opponent exists.
		/// </summary>
		public void SaveJson(StringBuilder writer)
		{
			Onyx.PersistentUtils.WriteJsonBool(writer, "m_isInShipDuel", m_persistentShipDuelManager.m_isInShipDuel);
			Onyx.PersistentUtils.WriteJsonComma(writer);
			if (m_persistentShipDuelManager.m_opponentConfiguration != null)
			{
				Onyx.PersistentUtils.WriteJsonGuid(writer, "Type", m_persistentShipDuelManager.m_opponentConfiguration.GetTypeID());
				m_persistentShipDuelManager.m_opponentConfiguration.PreSave();
				m_persistentShipDuelManager.m_opponentConfiguration.SaveJson(writer);
			}
		}

		/// <summary>
		/// Only version 1 is readable; any other version throws. The object is registered with
		/// SaveLoadManager before the version check.
		/// </summary>
		public void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			// Registration happens even if the version turns out to be invalid and the switch
			// throws.
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into ShipDuelManager.");
			}
		}

		/// <summary>
		/// Registers the object with the save system under the current SaveVersion; no fields are
		/// taken from the reader here.
		/// </summary>
		public void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}

		/// <summary>
		/// Takes a state from the pool when one exists; otherwise returns a freshly constructed
		/// ShipDuelState.
		/// </summary>
		public static ShipDuelState AllocateShipDuelState()
		{
			if (s_shipDuelStatePool == null)
			{
				return new ShipDuelState();
			}
			else
			{
				return s_shipDuelStatePool.Allocate();
			}
		}

		/// <summary>
		/// Resets the state before it goes back into the pool, so the next Allocate returns a clean
		/// one. With no pool the call is a no-op.
		/// </summary>
		public static void FreeShipDuelState(ShipDuelState state)
		{
			if (s_shipDuelStatePool != null)
			{
				state.Reset();
				s_shipDuelStatePool.Free(state);
			}
		}

		/// <summary>
		/// Mirrors Save: duel bool, presence bool, then version, type Guid and payload of the
		/// opponent configuration. Without an opponent the field is left as it was.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentShipDuelManager.m_isInShipDuel = Onyx.PersistentUtils.ReadBool(reader);
			// When false, no version, Guid or payload follows in the stream.
			bool hasOpponentConfiguration = Onyx.PersistentUtils.ReadBool(reader);

			if (hasOpponentConfiguration)
			{
				// Load save version of OpponentConfiguration
				int opponentConfigurationSaveVersion = Onyx.PersistentUtils.ReadInt(reader);

				// Load type ID of OpponentConfiguration
				Guid opponentConfigurationTypeID = Onyx.PersistentUtils.ReadGuid(reader);

				// Retrieve object type from save lookup
				Type opponentConfigurationObjectType = SaveLoadManager.GetObjectTypeForIPersistentGuid(opponentConfigurationTypeID);

				// Instantiate OpponentConfiguration instance
				m_persistentShipDuelManager.m_opponentConfiguration = Activator.CreateInstance(opponentConfigurationObjectType) as ShipConfiguration;

				// Load OpponentConfiguration
				m_persistentShipDuelManager.m_opponentConfiguration.Load(reader, opponentConfigurationSaveVersion);
			}
		}

		/// <summary>
		/// Hooks game reset and combat end. It attaches to the scripted interaction window's hide
		/// event either now or once that window's singleton appears.
		/// </summary>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// OnGameStateReset clears duel state and the summary when the game resets.
			GameState.OnReset.Subscribe(OnGameStateReset);
			// The HUD window may not exist yet at Awake. In that case
			// OnScriptedInteractionInstanceFound attaches the hide handler later.
			if (Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.Instance != null)
			{
				Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.Instance.OnWindowHidden += OnHideScriptedInteraction;
			}
			else
			{
				Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.OnInstanceFound.Subscribe(OnScriptedInteractionInstanceFound);
			}
			GameState.OnCombatEnd.Subscribe(OnCombatEnd);
		}

		/// <summary>
		/// Undoes each subscription made in OnyxAwake, including the pending OnInstanceFound one,
		/// so a destroyed manager gets no callbacks.
		/// </summary>
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			Onyx.OnyxEventUtility.UnsubscribeSafe(GameState.OnReset, OnGameStateReset);
			if (Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.Instance != null)
			{
				Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.Instance.OnWindowHidden -= OnHideScriptedInteraction;
			}
			Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.OnInstanceFound.Unsubscribe(OnScriptedInteractionInstanceFound);
			Onyx.OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatEnd, OnCombatEnd);
		}

		private void OnScriptedInteractionInstanceFound(Game.UI.UIScriptedInteractionManager siManager)
		{
			Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.Instance.OnWindowHidden += OnHideScriptedInteraction;
		}

		/// <summary>
		/// Drops every trace of a duel: fresh state, damage cheat off, not in a duel, no opponent,
		/// and empty summary.
		/// </summary>
		private void OnGameStateReset(GameState.ResetStyle resetStyle)
		{
			CurrentState = new ShipDuelState();
			NoShipDamage = false;
			m_isInShipDuel = false;
			m_opponentConfiguration = null;
			ResetCombatSummary();
		}

		/// <summary>
		/// Runs after load; it can only clear the duel flag and re-hook combat end, never start a
		/// duel.
		/// </summary>
		public void PostLoad()
		{
			// No need to do anything if it's not a random encounter map.  m_isInShipDuel will
			// now never be true beyond the space map because individual ship encounters are now 
			// triggered on space maps so there is no longer any way to be ship fighting outside of the random encounter map.
			if (!GameState.Instance.CurrentMap.IsRandomEncounterMap)
			{
				m_isInShipDuel = false;
			}

			// if we are still in ship duel, resubscribe event.
			if (m_isInShipDuel)
			{
				// Subscribes OnCombatEnd again so a duel restored from a save still reacts when
				// combat ends.
				GameState.OnCombatEnd.Subscribe(OnCombatEnd);
			}
		}
		
		/// <summary>
		/// The four bearings form the cycle Aft → Port → Fore → Starboard → Aft. TurnToPort steps
		/// one way round it, TurnToStarboard is its exact inverse, and four calls return the start.
		/// </summary>
		public static Game.GameData.ShipCombatRelativeBearing TurnToPort(Game.GameData.ShipCombatRelativeBearing current)
		{
			switch (current)
			{
			case Game.GameData.ShipCombatRelativeBearing.Aft:
				return Game.GameData.ShipCombatRelativeBearing.Port;
			case Game.GameData.ShipCombatRelativeBearing.Fore:
				return Game.GameData.ShipCombatRelativeBearing.Starboard;
			case Game.GameData.ShipCombatRelativeBearing.Port:
				return Game.GameData.ShipCombatRelativeBearing.Fore;
			case Game.GameData.ShipCombatRelativeBearing.Starboard:
				return Game.GameData.ShipCombatRelativeBearing.Aft;
			default:
				throw new System.ArgumentOutOfRangeException("current");
			}
		}
		
		/// <summary>
		/// Inverse of TurnToPort: for example TurnToStarboard(TurnToPort(Aft)) gives Aft.
		/// Out-of-range values throw.
		/// </summary>
		public static Game.GameData.ShipCombatRelativeBearing TurnToStarboard(Game.GameData.ShipCombatRelativeBearing current)
		{
			switch (current)
			{
			case Game.GameData.ShipCombatRelativeBearing.Starboard:
				return Game.GameData.ShipCombatRelativeBearing.Fore;
			case Game.GameData.ShipCombatRelativeBearing.Port:
				return Game.GameData.ShipCombatRelativeBearing.Aft;
			case Game.GameData.ShipCombatRelativeBearing.Aft:
				return Game.GameData.ShipCombatRelativeBearing.Starboard;
			case Game.GameData.ShipCombatRelativeBearing.Fore:
				return Game.GameData.ShipCombatRelativeBearing.Port;
			default:
				throw new System.ArgumentOutOfRangeException("current");
			}
		}
		
		/// <summary>
		/// Same result as two TurnToPort or two TurnToStarboard calls; for example Aft gives Fore.
		/// </summary>
		public static Game.GameData.ShipCombatRelativeBearing TurnReverse(Game.GameData.ShipCombatRelativeBearing current)
		{
			switch (current)
			{
			case Game.GameData.ShipCombatRelativeBearing.Starboard:
				return Game.GameData.ShipCombatRelativeBearing.Port;
			case Game.GameData.ShipCombatRelativeBearing.Port:
				return Game.GameData.ShipCombatRelativeBearing.Starboard;
			case Game.GameData.ShipCombatRelativeBearing.Aft:
				return Game.GameData.ShipCombatRelativeBearing.Fore;
			case Game.GameData.ShipCombatRelativeBearing.Fore:
				return Game.GameData.ShipCombatRelativeBearing.Aft;
			default:
				throw new System.ArgumentOutOfRangeException("current");
			}
		}
		
		/// <summary>
		/// Maps the four cannon slots to their bearing. Any non-cannon slot falls through to Fore.
		/// </summary>
		public static Game.GameData.ShipCombatRelativeBearing GetBearingForSlot(Game.GameData.ShipUpgradeSlotType slot)
		{
			switch (slot)
			{
			case Game.GameData.ShipUpgradeSlotType.CannonsAft:
				return Game.GameData.ShipCombatRelativeBearing.Aft;
			case Game.GameData.ShipUpgradeSlotType.CannonsFore:
				return Game.GameData.ShipCombatRelativeBearing.Fore;
			case Game.GameData.ShipUpgradeSlotType.CannonsPort:
				return Game.GameData.ShipCombatRelativeBearing.Port;
			case Game.GameData.ShipUpgradeSlotType.CannonsStarboard:
				return Game.GameData.ShipCombatRelativeBearing.Starboard;
			default:
				return Game.GameData.ShipCombatRelativeBearing.Fore;
			}
		}
		
		/// <summary>
		/// Inverse of GetBearingForSlot for the four bearings; any other value yields CannonsFore.
		/// </summary>
		public static Game.GameData.ShipUpgradeSlotType GetCannonSlotForBearing(Game.GameData.ShipCombatRelativeBearing bearing)
		{
			switch (bearing)
			{
			case Game.GameData.ShipCombatRelativeBearing.Aft:
				return Game.GameData.ShipUpgradeSlotType.CannonsAft;
			case Game.GameData.ShipCombatRelativeBearing.Fore:
				return Game.GameData.ShipUpgradeSlotType.CannonsFore;
			case Game.GameData.ShipCombatRelativeBearing.Port:
				return Game.GameData.ShipUpgradeSlotType.CannonsPort;
			case Game.GameData.ShipCombatRelativeBearing.Starboard:
				return Game.GameData.ShipUpgradeSlotType.CannonsStarboard;
			default:
				return Game.GameData.ShipUpgradeSlotType.CannonsFore;
			}
		}

		/// <summary>
		/// Same lookup as GetShipState; both read the ship from CurrentState.
		/// </summary>
		public ShipState GetParticipant(ShipDuelParticipant participant)
		{
			return CurrentState.GetShip(participant);
		}

		/// <summary>
		/// False when no manager instance exists, so static callers can use it outside a duel.
		/// </summary>
		public static bool IsInCombatEncounter()
		{
			return Instance != null && Instance.m_isInShipDuel;
		}

		/// <summary>
		/// A duel counts as deck-to-deck only while the current map is a sea map.
		/// </summary>
		public static bool IsInDeckToDeckCombat()
		{
			return IsInCombatEncounter() && GameState.Instance.CurrentMap.IsSeaMap;
		}

		/// <summary>
		/// Compares the captain traits of both configurations with the trait type's &gt; operator.
		/// Victory morale uses it to pick the larger reward.
		/// </summary>
		public bool IsEnemySuperior
		{
			get
			{
				return GetShipConfiguration(ShipDuelParticipant.Opponent).GetCaptainTrait() > GetShipConfiguration(ShipDuelParticipant.Player).GetCaptainTrait();
			}
		}

		/// <summary>
		/// Builds one bulleted line per entry in a fixed order: morale change, deaths, injuries,
		/// hull and sail damage, supplies, crew XP, sailor tales, captain rank-up, then per-crew
		/// level and rank-ups.
		/// </summary>
		public string GetCombatSummaryString()
		{
			StringBuilder stringBuilder = new StringBuilder();
	
			// Reports a gain or a loss, whichever applies; equal morale adds no line. For example,
			// 40 before and 35 now reports a loss of 5.
			if (m_moraleBeforeEncounter < Onyx.SingletonBehavior<ShipCrewManager>.Instance.Morale)
			{
				int moraleGained = Onyx.SingletonBehavior<ShipCrewManager>.Instance.Morale - m_moraleBeforeEncounter;
				FormatSummaryString(stringBuilder, GuiStringTable.Format(3147, new object[] { IntUtils.ToStringObfuscate(moraleGained) }));
			}
			else if (m_moraleBeforeEncounter > Onyx.SingletonBehavior<ShipCrewManager>.Instance.Morale)
			{
				int moraleLost = m_moraleBeforeEncounter - Onyx.SingletonBehavior<ShipCrewManager>.Instance.Morale;
				FormatSummaryString(stringBuilder, GuiStringTable.Format(3148, new object[] { IntUtils.ToStringObfuscate(moraleLost) }));
			}
			

			// Deaths are stored by name alone, so each name produces one line.
			foreach (string deadCrew in m_deadCrew)
			{
				FormatSummaryString(stringBuilder, GuiStringTable.Format(3414, new object[] { deadCrew }));
			}

			// Each injury gets its own line, formatted with the crew member's gender for gendered
			// text.
			foreach (KeyValuePair<ShipCrewMember, List<Game.GameData.AfflictionGameData>> injuredCrew in m_injuredCrew)
			{
				string crewName = injuredCrew.Key.GetName();
				Game.GameData.Gender crewGender = injuredCrew.Key.GetGender();
				foreach(Game.GameData.AfflictionGameData injury in injuredCrew.Value)
				{
					FormatSummaryString(stringBuilder, GuiStringTable.Format(crewGender, 3413, new object[] { crewName, injury.GetDisplayName()}));
				}
			}

			if (m_PlayerHullDamage > 0)
			{
				FormatSummaryString(stringBuilder, GuiStringTable.Format(3411, new object[] { IntUtils.ToStringObfuscate(m_PlayerHullDamage), GuiStringTable.GetShipDamageTypeString(Game.GameData.ShipDuelDamageType.Hull) }));
			}
			if (m_PlayerSailDamage > 0)
			{
				FormatSummaryString(stringBuilder, GuiStringTable.Format(3411, new object[] { IntUtils.ToStringObfuscate(m_PlayerSailDamage), GuiStringTable.GetShipDamageTypeString(Game.GameData.ShipDuelDamageType.Sail) }));
			}
			
			// Supplies with a zero total are skipped.
			foreach(KeyValuePair<String, int> supplyInfo in m_playerSuppliesUsed)
			{
				if(supplyInfo.Value > 0)
				{
					FormatSummaryString(stringBuilder, GuiStringTable.Format(3145, new object[] { supplyInfo.Key, supplyInfo.Value }));
				}
			}

			if (m_reportCrewXp > 0 )
			{
				FormatSummaryString(stringBuilder, GuiStringTable.Format(3551, new object[] { IntUtils.ToStringObfuscate(m_reportCrewXp) }));
			}
			if (m_reportSailorTales > 0)
			{
				FormatSummaryString(stringBuilder, GuiStringTable.Format(4141, new object[] { IntUtils.ToStringObfuscate(m_reportSailorTales) }));
			}
			if (m_captainRankUp)
			{
				string playerName = CharacterStatsUtility.Name(GameState.PlayerCharacter.gameObject);
				Game.GameData.Gender playerGender = CharacterStatsUtility.GetGender(GameState.PlayerCharacter);
				FormatSummaryString(stringBuilder, GuiStringTable.Format(playerGender, 4142, new object[] { playerName }));
			}

			// Crew whose game object can no longer be found are left out of the level and rank
			// lines.
			foreach (KeyValuePair<ShipCrewMember, CrewExperience> crew in m_crewExperience)
			{
				GameObject crewMemberObject = Onyx.SingletonBehavior<ShipCrewManager>.Instance.GetCrewMemberObject(crew.Key);
				// Level-up and rank-up are independent flags, so one crew member can produce two
				// lines.
				if (crewMemberObject != null)
				{
					string crewName = CharacterStatsUtility.Name(crewMemberObject);
					Game.GameData.Gender crewGender = CharacterStatsUtility.GetGender(crewMemberObject);
					CrewExperience crewExp = crew.Value;
					if (crewExp.LevelUp)
					{
						FormatSummaryString(stringBuilder, GuiStringTable.Format(crewGender, 4143, new object[] { crewName }));

					}
					if (crewExp.RankUp)
					{
						FormatSummaryString(stringBuilder, GuiStringTable.Format(crewGender, 4142, new object[] { crewName }));
					}
				}	
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Fills the summary with fixed sample values so the results text can be previewed. It also
		/// grants real encounter experience and records injuries for deckhands and deaths for
		/// cannoneers.
		/// </summary>
		public void SetUpDebugCombatSummary()
		{
			ResetCombatSummary();
			m_PlayerHullDamage = 100;
			m_PlayerSailDamage = 100;
			
			// Same supply walk as DeductSurrenderCost: the Supply meta type expands into every
			// ShipSupplyType, and other meta types pass ShipSupplyType.Count as the supply type.
			for(AbstractedShipSupplyType i = AbstractedShipSupplyType.Supply ; i < AbstractedShipSupplyType.Count; ++i)
			{
				if(i == AbstractedShipSupplyType.Supply)
				{
					for(Game.GameData.ShipSupplyType j = Game.GameData.ShipSupplyType.Ammunition; j < Game.GameData.ShipSupplyType.Count; ++j)
					{
						m_playerSuppliesUsed[Game.UI.UIShipSupplyTooltipTrigger.GetGlossaryEntry(i, j).GetName()] = 100;
					}
				}
				else
				{
					m_playerSuppliesUsed[Game.UI.UIShipSupplyTooltipTrigger.GetGlossaryEntry(i, Game.GameData.ShipSupplyType.Count).GetName()] = 100;
				}
			}
		
			// A random injury from the settings list is assigned to each deckhand.
			List<Game.GameData.AfflictionGameData>  injuries = Game.GameData.ShipDuelSettingsGameData.Instance.Injuries;
			Onyx.SingletonBehavior<ShipCrewManager>.Instance.GiveEncounterExperience(3, 150f);

			var deckHands = Onyx.SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetCrewMembers(Game.GameData.ShipCrewJobType.Deckhand);
			foreach (ShipCrewMember deckHand in deckHands)
			{
				// An injury is recorded for each deckhand in the active player ship.
				AddCrewInjuryToSummary(deckHand, injuries[OEIRandom.Index(injuries.Count)]);
			}

			var cannoneers = Onyx.SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetCrewMembers(Game.GameData.ShipCrewJobType.Cannoneer);
			foreach (ShipCrewMember cannoneer in cannoneers)
			{
				// Recording a cannoneer's death also removes any injury entry for that member.
				AddCrewDeathToSummary(cannoneer.CrewMemberData.CharacterStats.GetDisplayName(), cannoneer);
			}

		}

		/// <summary>
		/// Replace all the Naval Combat tokens with actual information about the ships currently in combat.
		/// Returns the modified text fo the caller to display itself.
		/// </summary>
		/// <param name="text">The text on which to perform replacement of special tokens</param>
		public static string ReplaceTokens(string text)
		{
			// Every token handled below contains "ShipDuel", so text without it is returned
			// unchanged and skips the singleton lookups.
			if (!text.Contains("ShipDuel"))
			{
				return text;
			}

			// Player tokens need the ShipManager. Without it they stay in the text.
			if (Onyx.SingletonBehavior<ShipManager>.Instance != null)
			{
				ShipConfiguration activeShip = Onyx.SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip();
				text = text.Replace("[ShipDuel_Player]", activeShip.GetCaptainName());
				text = text.Replace("[ShipDuel_PlayerShip]", activeShip.GetName());
				// Distances are computed only when the token is present, by asking the player's
				// ship for its movement at full sail (1.0) into a metres-formatted breakdown with
				// no decimals.
				if (text.Contains("[ShipDuel_PlayerFullSailDist]"))
				{
					StatBreakdown breakdown = new StatBreakdown(StringTableType.Gui, 3586);
					breakdown.SetFormatMeters();
					breakdown.ValueFormatSpecifier = "#0";
					Onyx.SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Player.GetMovementDistance(1.0f, breakdown);
					text = text.Replace("[ShipDuel_PlayerFullSailDist]", breakdown.FormatBase());
				}
				if (text.Contains("[ShipDuel_PlayerHalfSailDist]"))
				{
					StatBreakdown breakdown = new StatBreakdown(StringTableType.Gui, 3586);
					breakdown.SetFormatMeters();
					breakdown.ValueFormatSpecifier = "#0";
					Onyx.SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Player.GetMovementDistance(0.5f, breakdown);
					text = text.Replace("[ShipDuel_PlayerHalfSailDist]", breakdown.FormatBase());
				}
			}

			// Opponent tokens read m_opponentConfiguration, which BeginShipDuel sets.
			if (Onyx.SingletonBehavior<ShipDuelManager>.Instance != null)
			{
				ShipConfiguration opponent = Onyx.SingletonBehavior<ShipDuelManager>.Instance.m_opponentConfiguration;
				text = text.Replace("[ShipDuel_Opponent]", opponent.GetCaptainName());
				text = text.Replace("[ShipDuel_OpponentShip]", opponent.GetName());
			}

			
			// The surrender and boarding cost lists are built only when their tokens appear.
			if(text.Contains("[ShipDuel_SurrenderCost]"))
			{
				text = text.Replace("[ShipDuel_SurrenderCost]", GetSurrenderCostString());
			}

			if(text.Contains("[ShipDuel_CloseToBoardCost]"))
			{
				text = text.Replace("[ShipDuel_CloseToBoardCost]", GetCloseToBoardCostString());
			}

			// The brace chance is replaced on every call, shown as a percentage of the settings
			// ratio.
			text = text.Replace("[ShipDuel_BraceChance]", TextUtils.RatioAsPercent(Game.GameData.ShipDuelSettingsGameData.Instance.BraceForImpactInjuryPreventionChance));

			return text;
		}

		/// <summary>
		/// Refuses, with an on-screen warning, a captain whose Ship data is null or empty.
		/// Otherwise it sets up both ships and marks the duel active.
		/// </summary>
		public void BeginShipDuel(Game.GameData.ShipCaptainGameData opposingCaptain)
		{
			if (Onyx.DataObject.IsNullOrEmpty(opposingCaptain.Ship))
			{
				UIDebug.LogOnScreenWarning("Can't start ship duel against opponent '" + opposingCaptain.DebugName + "' because they don't have a ship.", UIDebug.Department.Design, 10.0f);
				return;
			}

			// Loads the duel audio bank; EndCombatEncounter unloads it.
			Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.LoadBank("ship_duel");
			
			// Morale is captured before anything else changes so the summary can report the
			// encounter's net change.
			m_moraleBeforeEncounter = Onyx.SingletonBehavior<ShipCrewManager>.Instance.Morale;
			// Clears the previous state, AI turn marker and last results before the ships are
			// initialized.
			ResetCombat();
			CurrentState.Player.Initialize(Onyx.SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip());
			// Must be set before InitializeCombatImages, which looks up the opponent's ship type
			// through GetShipConfiguration; that throws while no opponent exists.
			m_opponentConfiguration = new ShipConfiguration(opposingCaptain.Ship, opposingCaptain);
			CurrentState.Opponent.Initialize(m_opponentConfiguration);
			m_isInShipDuel = true;
			// Picks the opponent's duel images per distance band for the new ship type.
			InitializeCombatImages();
			ResetCombatSummary();
		}

		/// <summary>
		/// Combat end during a duel is treated as a boarding victory: morale is granted and the
		/// results window opens.
		/// </summary>
		private void OnCombatEnd()
		{
			if (IsInCombatEncounter())
			{
				GrantVictoryMorale();
				Game.UI.UISingletonHudWindow<Game.UI.UIShipDuelResultsManager>.Instance.ShowWindow(ShipDuelVictoryType.Boarded);
			}
		}

		/// <summary>
		/// Once a scripted interaction window closes, it checks for a sunk ship. The opponent is
		/// checked first, so if both hulls are at or below zero the player wins.
		/// </summary>
		private void OnHideScriptedInteraction(Game.UI.UIHudWindow window)
		{
			// A sunk opponent shows the Sunk results; a sunk player ends the game.
			if (IsInCombatEncounter() && CurrentState.Opponent.CurrentHullHealth <= 0.0f)
			{
				GrantVictoryMorale();
				Game.UI.UISingletonHudWindow<Game.UI.UIShipDuelResultsManager>.Instance.ShowWindow(ShipDuelVictoryType.Sunk);
			}
			else if (IsInCombatEncounter() && CurrentState.Player.CurrentHullHealth <= 0.0f)
			{
				GameState.DoGameOver();
			}
		}

		/// <summary>
		/// The superior-enemy reward applies only when the opponent's captain trait is higher; ties
		/// get the inferior-enemy amount.
		/// </summary>
		private void GrantVictoryMorale()
		{
			if (IsEnemySuperior)
			{
				Onyx.SingletonBehavior<ShipCrewManager>.Instance.AdjustMorale(Game.GameData.GlobalShipSettingsGameData.Instance.ShipDuelMoraleWinSuperior);
			}
			else
			{
				Onyx.SingletonBehavior<ShipCrewManager>.Instance.AdjustMorale(Game.GameData.GlobalShipSettingsGameData.Instance.ShipDuelMoraleWinInferior);
			}
		}
		
		/// <summary>
		/// Takes the surrender money, then each supply amount, then grants the surrender sailor
		/// tales to the active crew. The amounts match the ones GetSurrenderCostString lists.
		/// </summary>
		public void DeductSurrenderCost()
		{
			GameState.PlayerCharacter.Money -= GetSurrenderMoneyAmount();

			// Supply walks the concrete ShipSupplyType values; Food, Drink and other meta types
			// are deducted with ShipSupplyType.Count.
			for(AbstractedShipSupplyType i = AbstractedShipSupplyType.Supply ; i < AbstractedShipSupplyType.Count; ++i)
			{	
				if(i == AbstractedShipSupplyType.Supply)
				{
					for(Game.GameData.ShipSupplyType j = Game.GameData.ShipSupplyType.Ammunition; j < Game.GameData.ShipSupplyType.Count; ++j)
					{
						Onyx.OnyxInt supplyCount = GetSurrenderSupplyAmount(i, j);
						Onyx.SingletonBehavior<ShipCrewManager>.Instance.DeductSupply(i, j, supplyCount);
					}
				}
				else
				{
					Onyx.OnyxInt supplyCount = GetSurrenderSupplyAmount(i, Game.GameData.ShipSupplyType.Count);
					Onyx.SingletonBehavior<ShipCrewManager>.Instance.DeductSupply(i, Game.GameData.ShipSupplyType.Count, supplyCount);
				}
			}

			Onyx.SingletonBehavior<ShipCrewManager>.Instance.AddSailorTalesToActiveCrew(Game.GameData.ShipDuelSettingsGameData.Instance.PlayerSurrenderSailorTales);
		}
		
		/// <summary>
		/// Chance of escape, clamped to the settings minimum and maximum. The percentage sums a
		/// base, the captain rank difference and the speed difference, then divides by 100.
		/// </summary>
		public static float GetFleeChance()
		{
			ShipState player = Onyx.SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Player;
			ShipState opponent = Onyx.SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Opponent;
			int playerSpeedTrait = player.GetAttribute(Game.GameData.ShipAttributeType.CombatSpeed);
			int opponentSpeedTrait = opponent.GetAttribute(Game.GameData.ShipAttributeType.CombatSpeed); 
			// Both differences are clamped first: rank to ±5 and speed to ±75. So a rank gap of 8
			// counts as 5.
			int playerCrewTrait = Mathf.Clamp(player.GetCaptainTrait().Rank - opponent.GetCaptainTrait().Rank, -5, 5);
			int speedDiff = Mathf.Clamp(playerSpeedTrait - opponentSpeedTrait, -75, 75);

			// While the pursuit window is visible the full speed term applies and distance is
			// ignored.
			if (Game.UI.UISingletonHudWindow<Game.UI.UIShipPursuitManager>.Instance.IsVisible)
			{
				// No distance component if player is escaping via sea chase map
				float sailingAway = (Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeBasePercentage + (playerCrewTrait * Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeRankDifferenceMultiplier) + (speedDiff * Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeSpeedDifferenceMultiplier)) / 100f;
				return Mathf.Clamp(sailingAway, Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeMinimumChance, Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeMaximumChance);
			}
			else
			{
				// Away from pursuit, the speed term is scaled by distance over 600. For example,
				// base 50, rank term 2×5=10 and speed 30×0.5 at distance 300 (ratio 0.5) gives
				// 50+10+7.5 = 67.5, so 0.675 before clamping.
				float distanceRatio = Onyx.SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Distance/600f;
				float fleeChance = (Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeBasePercentage + (playerCrewTrait * Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeRankDifferenceMultiplier) + (speedDiff * Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeSpeedDifferenceMultiplier * distanceRatio)) / 100f;
				return Mathf.Clamp(fleeChance, Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeMinimumChance, Game.GameData.ShipDuelSettingsGameData.Instance.PlayerFleeMaximumChance);
			}
		}
		

		/// <summary>
		/// One bullet per non-zero cost, money first, then supplies in the same order
		/// DeductSurrenderCost deducts them.
		/// </summary>
		public static string GetSurrenderCostString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			
			Onyx.OnyxInt moneyAmount = GetSurrenderMoneyAmount();
			if (moneyAmount != 0)
			{
				stringBuilder.Append(" • ");
				Onyx.StringBuilderExtender.AppendGuiFormat(stringBuilder, 294, new object[]{ moneyAmount.ToStringObfuscate()});
				stringBuilder.AppendLine();
			}
			
			// A supply whose surrender amount is zero gets no line.
			for(AbstractedShipSupplyType i = AbstractedShipSupplyType.Supply ; i < AbstractedShipSupplyType.Count; ++i)
			{	
				if(i == AbstractedShipSupplyType.Supply)
				{
					for(Game.GameData.ShipSupplyType j = Game.GameData.ShipSupplyType.Ammunition; j < Game.GameData.ShipSupplyType.Count; ++j)
					{
						Onyx.OnyxInt supplyCount = GetSurrenderSupplyAmount(i, j);
						if (supplyCount != 0)
						{
							stringBuilder.Append(" • ");
							stringBuilder.Append(supplyCount.ToStringObfuscate());
							stringBuilder.Append(' ');
							stringBuilder.Append(Game.UI.UIShipSupplyTooltipTrigger.GetGlossaryEntry(i, j).GetName());
							stringBuilder.AppendLine();
						}
					}
				}
				else
				{
					Onyx.OnyxInt supplyCount = GetSurrenderSupplyAmount(i, Game.GameData.ShipSupplyType.Count);
					if (supplyCount != 0)
					{
						stringBuilder.Append(" • ");
						stringBuilder.Append(supplyCount.ToStringObfuscate());
						stringBuilder.Append(' ');
						stringBuilder.Append(Game.UI.UIShipSupplyTooltipTrigger.GetGlossaryEntry(i, Game.GameData.ShipSupplyType.Count).GetName());
						stringBuilder.AppendLine();
					}
				}
			}
					
			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// Lists the crew and ship damage ranges of each close-to-board damage entry, scaled by the
		/// current boarding multiplier. The trailing newline is trimmed.
		/// </summary>
		public static string GetCloseToBoardCostString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			
			// The player is the attacker and the opponent the defender in this estimate.
			AdjustedValue closeToBoardDamageMult = GetCloseToBoardDamageMult(Onyx.SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Player, Onyx.SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Opponent);
			
			// An entry may produce a crew line, a ship line, both or neither, depending on which
			// type strings are non-empty.
			foreach(Game.GameData.ShipDamageData data in Game.GameData.ShipDuelSettingsGameData.Instance.CloseToBoardDamage)
			{
				string crewTypes = data.GetCrewDamageTypesString();
				if(!string.IsNullOrEmpty(crewTypes))
				{
					stringBuilder.Append(" • ");
					stringBuilder.Append(data.GetCrewRangeString(closeToBoardDamageMult));
					stringBuilder.Append(' ');
					stringBuilder.Append(crewTypes);
					stringBuilder.AppendLine();
				}
				
				string shipTypes = data.GetShipDamageTypesString();
				if(!string.IsNullOrEmpty(shipTypes))
				{
					stringBuilder.Append(" • ");
					stringBuilder.Append(data.GetShipRangeString(closeToBoardDamageMult));
					stringBuilder.Append(' ');
					stringBuilder.Append(shipTypes);
					stringBuilder.AppendLine();
				}
			}
					
			return stringBuilder.ToString().TrimEnd();
		}

		/// <summary>
		/// Starts at 1.0 and multiplies in the attacker's ship-type offensive multiplier and the
		/// defender's defensive one. Each factor is also added to the optional breakdown for
		/// display.
		/// </summary>
		public static float GetCloseToBoardDamageMult(ShipState attacker, ShipState defender, StatBreakdown breakdown = null)
		{
			AdjustedValue boardingDamageMult = 1.0f;
			
			// A null breakdown is passed through to StatBreakdown.AddMultiplicativeBonus as given.
			boardingDamageMult = boardingDamageMult.Multiply(StatBreakdown.AddMultiplicativeBonus (breakdown, attacker.ShipType.CloseToBoardDamageMultiplier, attacker.ShipType));
			boardingDamageMult = boardingDamageMult.Multiply(StatBreakdown.AddMultiplicativeBonus (breakdown, defender.ShipType.CloseToBoardDefensiveDamageMultiplier, defender.ShipType));
			
			Game.GameData.ShipCrewTraitGameData attackerTrait = attacker.GetCaptainTrait();
			Game.GameData.ShipCrewTraitGameData defenderTrait = defender.GetCaptainTrait();
			
			// The rank gap is turned into steps so a per-rank multiplier compounds. For example, a
			// 2-rank lead takes the per-attacker-rank multiplier's steps ×2 and converts them
			// back.
			int ranksAbove = attackerTrait.Rank - defenderTrait.Rank;
			if (ranksAbove > 0)
			{
				// Attacker ahead uses the per-attacker-rank setting; defender ahead uses the
				// per-defender-rank setting with the gap made positive. Equal ranks add no factor.
				float boardingDamageMultiplierSteps = Onyx.Math.MultiplierToSteps(Game.GameData.ShipDuelSettingsGameData.Instance.CloseToBoardDamageMultPerAttackerRank);
				float chanceMult = Onyx.Math.StepsToMultiplier(boardingDamageMultiplierSteps * ranksAbove);
				
				boardingDamageMult.Multiply(StatBreakdown.AddMultiplicativeBonus (breakdown, chanceMult, attacker.Configuration));
			}
			else if (ranksAbove < 0)
			{
				float boardingDamageMultiplierSteps = Onyx.Math.MultiplierToSteps(Game.GameData.ShipDuelSettingsGameData.Instance.CloseToBoardDamageMultPerDefenderRank);
				float chanceMult = Onyx.Math.StepsToMultiplier(boardingDamageMultiplierSteps * -ranksAbove);
				
				boardingDamageMult.Multiply(StatBreakdown.AddMultiplicativeBonus (breakdown, chanceMult, attacker.Configuration));
			}

			boardingDamageMult.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, Game.GameData.ShipDuelSettingsGameData.Instance.DifficultySettings[(int)GameState.Instance.Difficulty].CloseToBoardDamageMultiplier, GuiStringTable.GetDifficultyDatabaseString(GameState.Instance.Difficulty)));

			return boardingDamageMult;
		}

		/// <summary>
		/// The larger of ceil(money × ratio) and the fixed minimum. For example, with ratio 0.1 and
		/// minimum 50, 1000 money gives 100 and 200 money gives 50.
		/// </summary>
		public static Onyx.OnyxInt GetSurrenderMoneyAmount()
		{
			return Onyx.OnyxInt.Max((GameState.PlayerCharacter.Money.MultiplyAndCeil(Game.GameData.ShipDuelSettingsGameData.Instance.PlayerSurrenderMoneyRatio)),
			                        (Onyx.OnyxInt)(Game.GameData.ShipDuelSettingsGameData.Instance.PlayerSurrenderMinimumMoney));
		}

		/// <summary>
		/// Food and Drink take ceil(count × ratio) with a per-type minimum. Supply takes ceil(count
		/// × ratio) with no minimum, and any other meta type costs 0.
		/// </summary>
		public static Onyx.OnyxInt GetSurrenderSupplyAmount(AbstractedShipSupplyType metaType, Game.GameData.ShipSupplyType supplyType)
		{
			switch (metaType)
			{
				// For example, 7 food at ratio 0.25 gives ceil(1.75) = 2, raised to the minimum if
				// that is larger.
				case AbstractedShipSupplyType.Food:
				case AbstractedShipSupplyType.Drink:
					return Onyx.OnyxInt.Max((Onyx.SingletonBehavior<ShipManager>.Instance.GetCurrentSupplyCount(metaType, supplyType).MultiplyAndCeil(Game.GameData.ShipDuelSettingsGameData.Instance.PlayerSurrenderSupplyRatio)),
					                        (Onyx.OnyxInt)Game.GameData.ShipDuelSettingsGameData.Instance.PlayerSurrenderMinimumFoodDrink);
				case AbstractedShipSupplyType.Supply:
					// This branch uses the concrete supplyType count, so a zero stock gives 0.
					return Mathf.CeilToInt(Onyx.SingletonBehavior<ShipManager>.Instance.GetCurrentSupplyCount(supplyType)*Game.GameData.ShipDuelSettingsGameData.Instance.PlayerSurrenderSupplyRatio);
				default:
					return 0;
			}
		}

		/// <summary>
		/// Reports analytics, resets combat state, returns to the world map after deck-to-deck
		/// combat, then clears the duel flag and unloads duel audio.
		/// </summary>
		public void EndCombatEncounter()
		{
			// Runs before ResetCombat because the reset clears CurrentState, which the analytics
			// call reads.
			if (AnalyticsManager.Instance != null)
			{
				AnalyticsManager.Instance.ShipCombatResult(CurrentState);
			}
				
			ResetCombat();
			
			// Checked before m_isInShipDuel is cleared, because IsInDeckToDeckCombat returns false
			// once the flag is off.
			if(IsInDeckToDeckCombat())
			{
				Onyx.SingletonBehavior<WorldMap>.Instance.ShowWorldMap(true);
			}
			
			m_isInShipDuel = false;

			Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.UnloadBank("ship_duel");

		}
		
		/// <summary>
		/// Clears per-duel turn state but keeps the opponent configuration and the summary.
		/// </summary>
		private void ResetCombat()
		{
			// A default turn key means no turn has been evaluated, so AdvanceTurn will start a
			// search on the opponent's first turn.
			AILastEvaluatedFromTurn = new ShipDuelTurnKey();
			IsWaitingForPlayer = false;
			CurrentState.Reset();
			ArrayExtender.Fill(LastResult, null);
		}

		/// <summary>
		/// Advances the state, raises round and turn events, and on the opponent's turn starts the
		/// AI search unless it already ran for this exact turn.
		/// </summary>
		public void AdvanceTurn()
		{
			// The round number is compared before and after so OnRoundStart fires only when a new
			// round begins.
			int roundNumBefore = CurrentState.RoundNumber;
			CurrentState.AdvanceTurn();
			if (CurrentState.RoundNumber != roundNumBefore)
			{
				OnRoundStart.Trigger(CurrentState.RoundNumber);
			} 
			
			OnTurnStart.Trigger(CurrentState.WhoseTurn, CurrentState.CurrentTurn);

			// AIThinkAhead may already have searched this turn, recording it in
			// AILastEvaluatedFromTurn; this check keeps the search from running twice.
			if(CurrentState.WhoseTurn == ShipDuelParticipant.Opponent && !(CurrentState.CurrentTurn == AILastEvaluatedFromTurn))
			{
				// Start evaluating move
				AISelectAction(false);
			}
		}

		/// <summary>
		/// Starts the search one turn early when the opponent acts next. The turn it records lets
		/// AdvanceTurn skip a second search.
		/// </summary>
		public void AIThinkAhead()
		{
			// Nothing happens when the player acts next.
			if (CurrentState.NextTurn == ShipDuelParticipant.Opponent)
			{
				// Start evaluating move for next turn
				AISelectAction(true);
			}
		}
		
		/// <summary>
		/// Writes the advantage holder straight into CurrentState.
		/// </summary>
		public void GiveAdvantage(ShipDuelParticipant target)
		{
			CurrentState.Advantage = target;
		}
		
		public bool HasAdvantage(ShipDuelParticipant target)
		{
			return CurrentState.Advantage == target;
		}

		public ShipState GetShipState(ShipDuelParticipant target)
		{
			return CurrentState.GetShip(target);
		}

		/// <summary>
		/// Player maps to the active ShipManager ship; anything else maps to the opponent
		/// configuration. It throws when no opponent exists.
		/// </summary>
		public ShipConfiguration GetShipConfiguration(ShipDuelParticipant target)
		{
			// The participant is normalized through the state's FlattenParticipant before the
			// Player/Opponent choice.
			if(CurrentState != null)
			{
				target = CurrentState.FlattenParticipant(target);
			}

			if(target == ShipDuelParticipant.Player)
			{
				return Onyx.SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip();
			}
			else if (m_opponentConfiguration != null)
			{
				return m_opponentConfiguration;
			}

			// Reached when no duel has set an opponent, for example after OnGameStateReset.
			throw new System.InvalidOperationException("Cannot get Opponent ship outside of a Ship Duel.");
		}
		
		public Game.GameData.ShipCrewTraitGameData GetCaptainTrait(ShipDuelParticipant target)
		{
			return GetShipConfiguration(target).GetCaptainTrait();
		}

		/// <summary>
		/// Number of actions a captain's rank grants per round, read from CaptainActions.
		/// </summary>
		public static int GetTurnsByRank(Game.GameData.ShipCrewTraitGameData rank)
		{
			return rank.CaptainActions;
		}
		
		public bool HasPersonality(ShipDuelParticipant target, Game.GameData.ShipCrewPersonalityGameData personality)
		{
			return GetShipConfiguration(target).CaptainHasPersonality(personality);
		}

		public Game.GameData.ShipType GetShipType(ShipDuelParticipant target)
		{
			return GetShipConfiguration(target).ShipData.ShipType;
		}

		public int GetMaxCrewCount(ShipDuelParticipant target)
		{
			return GetShipConfiguration(target).ShipData.GetMaxActiveCrewCount();
		}
		
		/// <summary>
		/// Sets AIAction directly, skipping the search, with a key holding only the action type.
		/// </summary>
		public static void AIForceAction(Game.GameData.ShipDuelActionType actionType)
		{
			AIAction = new ShipDuelActionKey(actionType);
		}

		/// <summary>
		/// Asynchronously start selecting an action on a background thread.
		/// </summary>
		/// <param name="advance">If <c>true</c> this will select the opponent's move for the next topmost round. If <c>false</c> this will select the opponent's immediate turn.</param>
		private void AISelectAction(bool advance)
		{
			// A search still running is waited for before a new one starts, so the static AIAction
			// and cache are not shared by two workers.
			if((m_aiSelectActionThread != null) && m_aiSelectActionThread.IsAlive)
			{
				// This would be weird
				Debug.LogWarning("Ship Duel AI attempted to select an action but the thread was already running.");
				// Joined, the thread has ended: nothing is left to abort (and this runtime aborts no thread).
				m_aiSelectActionThread.Join();
			}

			// The worker gets its own clone, so the main thread can keep changing CurrentState
			// during the search.
			ShipDuelState state = CurrentState.Clone(true);
			// Look-ahead mode advances the clone with the Opponent argument so the search starts
			// from the opponent's coming turn.
			if(advance)
			{
				state.AdvanceTurn(ShipDuelParticipant.Opponent);
			}
			// Throws when even after any advance it would not be the opponent's turn.
			if (state.WhoseTurn != ShipDuelParticipant.Opponent)
			{
				throw new System.InvalidOperationException("Not the opponent's turn.");
			}

			// Start time in real seconds since startup, for timing display.
			LastGameTreeEvaluationStartTime = Time.realtimeSinceStartup;
			IsWaitingForAI = false;
			
			// The clone is passed as the thread's start parameter.
			ParameterizedThreadStart start = new ParameterizedThreadStart(MinimaxThreadStart);
			m_aiSelectActionThread = new Thread(start);
			// Recorded before the thread starts so AdvanceTurn can tell this turn is already being
			// searched.
			AILastEvaluatedFromTurn = state.CurrentTurn;
			m_aiSelectActionThread.Start(state);
		}

		/// <summary>
		/// Waits on the main thread until any running search finishes; it returns at once when none
		/// is alive.
		/// </summary>
		public static void BlockForAIThread()
		{
			if ((m_aiSelectActionThread != null) && m_aiSelectActionThread.IsAlive)
			{
				m_aiSelectActionThread.Join();
			}
		}
		
		/// <summary>
		/// Worker entry point. It flags the thread as running, stores the best action in AIAction,
		/// and captures any exception for the main thread. Its finally block clears the flags and
		/// stops the block timer.
		/// </summary>
		private static void MinimaxThreadStart(object parameter)
		{
			// The running flag is set under the lock that the finally block also takes.
			lock(MinimaxStateLock)
			{
				IsAIThreadRunning = true;
			}

			// Exceptions do not escape the thread; they are stored in s_threadException instead.
			try
			{
				AIAction = Minimax((ShipDuelState)parameter);
			}
			catch(Exception e)
			{
				// AIActionIs logs this on the main thread and clears it.
				s_threadException = e;
			}
			finally
			{
				// The finally block runs whether Minimax succeeded or threw, so the waiting flags
				// never stay set.
				lock(MinimaxStateLock)
				{
					IsWaitingForAI = false;
					
					IsAIThreadRunning = false;
					AIThreadBlockTimer.Stop();
				}
			}
		}

		/// <summary>
		/// Logs any pending worker exception once, then compares the stored AI action's type. After
		/// a failure AIAction keeps its previous value.
		/// </summary>
		public static bool AIActionIs(Game.GameData.ShipDuelActionType action)
		{
			if(s_threadException != null)
			{
				Debug.LogException(s_threadException);
				s_threadException = null;
			}
			
			return AIAction.ActionType == action;
		}
		
		/// <summary>
		/// Applies an action for either side. A player action clears the waiting flag. Health and
		/// ammunition are synced in, the result is broadcast, and the AI may start thinking ahead.
		/// </summary>
		public void DoAction(ShipDuelParticipant participant, ShipDuelActionKey actionKey)
		{
			if (participant == ShipDuelParticipant.Player)
			{
				IsWaitingForPlayer = false;
			}

			// Must precede CurrentState.DoAction so the action sees the configurations' current
			// health and the ShipManager's ammunition count.
			BeginAction();
			ShipDuelActionResult result = CurrentState.DoAction(participant, actionKey);
			ReportActionTaken(participant, result);
			AIThinkAhead();
		}
		
		/// <summary>
		/// Repeats the ship's previous action while it still has duration left; with nothing
		/// ongoing it throws.
		/// </summary>
		public void ContinueOngoingAction(ShipDuelParticipant participant)
		{
			ShipState ship = GetShipState(participant);
			// A remaining duration of zero or less means no ongoing action.
			if (ship.CurrentActionRemainingDuration <= 0)
			{
				throw new System.InvalidOperationException("Ship '" + participant.ToString() +"' is not in an ongoing action.");
			}
			// The previous action type is passed through DoAction, so the same sync, events and
			// look-ahead run.
			DoAction(participant, ship.ImmediatePreviousAction);
		}
		
		/// <summary>
		/// Copies hull and sail health from each configuration into the state, and the player's
		/// ammunition from the ShipManager.
		/// </summary>
		private void BeginAction()
		{
			// HACK: This is a temporary workaround to manage the hull/sail health variables that
			// have been angrily bolted onto ShipState instead of being acknowledged by the design.
			// The most up-to-date values are in the configuration until combat is over.
			CurrentState.Player.CurrentHullHealth = CurrentState.Player.Configuration.CurrentHullHealth;
			// Sail health follows the same rule as hull health.
			CurrentState.Player.CurrentSailHealth = CurrentState.Player.Configuration.CurrentSailHealth;
			CurrentState.Opponent.CurrentHullHealth = CurrentState.Opponent.Configuration.CurrentHullHealth;
			CurrentState.Opponent.CurrentSailHealth = CurrentState.Opponent.Configuration.CurrentSailHealth;
			// Only the player's ammunition is taken from the shared supply count;
			// ReportActionTaken writes it back.
			CurrentState.Player.Ammunition = Onyx.SingletonBehavior<ShipManager>.Instance.GetCurrentSupplyCount(Game.GameData.ShipSupplyType.Ammunition);
		}

		/// <summary>
		/// Raises OnActionTaken, stores the player's ammunition back into ShipManager, and records
		/// the result for this side.
		/// </summary>
		private void ReportActionTaken(ShipDuelParticipant participant, ShipDuelActionResult result)
		{
			OnActionTaken.Trigger(participant, CurrentState.GetShip(participant).TurnsTakenThisRound, result);
			// The write-back pairs with BeginAction, so ammunition used by the action reaches the
			// player's supplies.
			Onyx.SingletonBehavior<ShipManager>.Instance.SetSupplyCount(Game.GameData.ShipSupplyType.Ammunition, CurrentState.Player.Ammunition);
			// The participant's integer value indexes the two-slot LastResult array.
			LastResult[(int)participant] = result;
		}

		/// <summary>
		/// Each line is a bullet wrapped in a 10% indent tag, with player tokens replaced, then
		/// closed and ended with a newline.
		/// </summary>
		private static void FormatSummaryString(StringBuilder stringBuilder, string stringToFormat)
		{
			stringBuilder.Append(" • ");
			stringBuilder.Append(TextTagging.CreatePercentageIndentTag(10.0f));
			stringBuilder.Append(Conversation.ReplacePlayerTokens(stringToFormat));
			stringBuilder.Append("</indent>");
			stringBuilder.AppendLine();
		}

		/// <summary>
		/// Clears every summary field; morale is left alone because BeginShipDuel sets it
		/// separately.
		/// </summary>
		private void ResetCombatSummary()
		{
			m_PlayerHullDamage = 0;
			m_PlayerSailDamage = 0;
			m_playerSuppliesUsed.Clear();
			m_injuredCrew.Clear();
			m_deadCrew.Clear();
			m_crewExperience.Clear();
			m_captainRankUp = false;
			m_reportSailorTales = 0;
			m_reportCrewXp = 0;
		}
		/// <summary>
		/// Picks one of four damage states by testing hull and sail against half their maximum. For
		/// example, hull 40 of 100 with sail 80 of 100 gives DamagedHullNormalSail.
		/// </summary>
		private Game.GameData.ShipDamageState GetDamageState(ShipDuelParticipant target)
		{
			Game.GameData.ShipDamageState state = Game.GameData.ShipDamageState.NormalHullNormalSail;
			ShipState ship = CurrentState.GetShip(target);
			// Exactly half or more counts as normal.
			if (ship.CurrentHullHealth < ship.GetMaxHullHealth()/2)
			{
				if (ship.CurrentSailHealth < ship.GetMaxSailHealth()/2)
				{
					state = Game.GameData.ShipDamageState.DamagedHullDamagedSail;
				}
				else
				{
					state = Game.GameData.ShipDamageState.DamagedHullNormalSail;
				}
			}
			else
			{
				if (ship.CurrentSailHealth < ship.GetMaxSailHealth()/2)
				{
					state = Game.GameData.ShipDamageState.NormalHullDamagedSail; 
				}
			}

			return state;
		}

		/// <summary>
		/// Lazily collects the ammo types flagged IsStandard, sorts them by UIOrder and caches a
		/// read-only wrapper.
		/// </summary>
		public static ReadOnlyCollection<Game.GameData.ShipDuelAmmoTypeGameData> StandardAmmoTypes
		{
			get
			{
				// The list is built on the first access only; later calls return the same
				// collection.
				if(s_standardAmmoTypesReadOnly == null)
				{
					List<Game.GameData.ShipDuelAmmoTypeGameData> temp = new List<Game.GameData.ShipDuelAmmoTypeGameData>();
		
					ResourceManager.GetGameDataObjects(temp);

					// Iterating backwards lets RemoveAt drop entries without skipping the next
					// one.
					for (int i = temp.Count - 1; i >= 0; --i)
					{
						if (!temp[i].IsStandard)
						{
							temp.RemoveAt(i);
						}
					}

					// List.Sort is not stable, so entries with equal UIOrder may come out in any
					// order.
					temp.Sort(delegate (Game.GameData.ShipDuelAmmoTypeGameData a, Game.GameData.ShipDuelAmmoTypeGameData b) { return a.UIOrder.CompareTo(b.UIOrder); } );

					s_standardAmmoTypesReadOnly = new ReadOnlyCollection<Game.GameData.ShipDuelAmmoTypeGameData>(temp);
				}
				
				return s_standardAmmoTypesReadOnly;
			}
		}

		// Ship Images ----

		/// <summary>
		/// Caches the ship images so the scripted interaction manager can show correct image for the player's ship
		/// </summary>
		private static Game.GameData.ShipDuelImageGameData[] s_shipImages = new Game.GameData.ShipDuelImageGameData[Enum.GetValues(typeof(Game.GameData.ShipDistance)).Length];
		// Code to initialize the cached ship images
		private void InitializeCombatImages()
		{
			// For each ShipDistance value, stores the image data whose ship type matches the
			// opponent and whose Distances flags include that value. Slots are indexed by the
			// value's position in Enum.GetValues.
			List<Game.GameData.ShipDuelImageGameData>  images = new List<Game.GameData.ShipDuelImageGameData>();
			ResourceManager.GetGameDataObjects(images);
			Game.GameData.ShipType shipType = this.GetShipType(ShipDuelParticipant.Opponent);
			Game.GameData.ShipDistance[] shipDistances = (Game.GameData.ShipDistance[])Enum.GetValues(typeof(Game.GameData.ShipDistance));
			// Every slot is cleared first so images from a previous opponent cannot remain.
			for (int i=0; i<shipDistances.Length; i++)
			{
				s_shipImages[i] = null;
			}
			// When several matching images cover the same distance, the later one in the list
			// wins.
			for (int i=0; i<images.Count; i++)
			{
				if (images[i].ShipType==shipType)
				{
					for (int j=0; j<shipDistances.Length; j++)
					{
						// Distances is a flag mask, so one image data can fill several distance
						// slots.
						if ((images[i].ShipDuelImageComponent.Distances & shipDistances[j]) > 0)
						{
							s_shipImages[j] = images[i];
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the opponent image for the current distance band and damage state, or an empty
		/// image name when none is cached.
		/// </summary>
		public void ShowShipSIImage()
		{
			Game.GameData.ShipDistance distance = this.GetShipDistance();
			Game.GameData.ShipDistance[] shipDistances = (Game.GameData.ShipDistance[])Enum.GetValues(typeof(Game.GameData.ShipDistance));
			int index = 0;
			// Finds the band's position in the same Enum.GetValues order used by
			// InitializeCombatImages; it stays 0 when not found.
			for (int i=0; i<shipDistances.Length; i++)
			{
				if (shipDistances[i]==distance)
				{
					index = i;
					break;
				}
			}
			Game.GameData.ShipDamageState state = this.GetDamageState(ShipDuelParticipant.Opponent);
			// Empty unless a cached image exists for this band.
			string image = string.Empty;
			if (s_shipImages!=null)
			{
				Game.GameData.ShipDuelImageGameData imageData = s_shipImages[index];
				if (imageData!=null && imageData.Images!=null)
				{
					// The damage state's integer value indexes the image list.
					image = imageData.Images[(int)state].Image;
				}
			}
			Game.UI.UISingletonHudWindow<Game.UI.UIScriptedInteractionManager>.Instance.InteractionManager.SetInteractionImage(image, Game.GameData.ScriptedInteractionTextStyle.Standard);
		}

		/// <summary>
		/// Distances of 401 or more are Far, 201 up to 401 are Medium, and anything lower is Near.
		/// For example, 250 gives Medium.
		/// </summary>
		public Game.GameData.ShipDistance GetShipDistance()
		{
			Game.GameData.ShipDistance distance = Game.GameData.ShipDistance.Near;
			// Thresholds are checked from farthest down, so the first match wins.
			if (CurrentState.Distance >= 401)
			{
				distance = Game.GameData.ShipDistance.Far;
			}
			else if (CurrentState.Distance >= 201)
			{
				distance = Game.GameData.ShipDistance.Medium;
			}
			return distance;
		}
		
		/// <summary>
		/// Adds the loss to any total already recorded under the same display name.
		/// </summary>
		public void AddSupplyLossToSummary(AbstractedShipSupplyType metaType, Game.GameData.ShipSupplyType supplyType, int lostSupplies)
		{
			string supplyName = Game.UI.UIShipSupplyTooltipTrigger.GetGlossaryEntry(metaType, supplyType).GetName();
			int currentSupplyCount = 0;
			
			// The first loss for a name creates its entry.
			if(m_playerSuppliesUsed.TryGetValue(supplyName, out currentSupplyCount))
			{
				m_playerSuppliesUsed[supplyName] = currentSupplyCount + lostSupplies;
			}
			else
			{
				m_playerSuppliesUsed.Add(supplyName, lostSupplies);
			}
		}
		/// <summary>
		/// Creates the member's injury list on first use, then appends; repeated injuries are all
		/// kept.
		/// </summary>
		public void AddCrewInjuryToSummary(ShipCrewMember crewMember, Game.GameData.AfflictionGameData injury)
		{
			if(!m_injuredCrew.ContainsKey(crewMember))
			{
				List<Game.GameData.AfflictionGameData> crewInjuryList = new List<Game.GameData.AfflictionGameData>();
				m_injuredCrew.Add(crewMember, crewInjuryList);
			}
			m_injuredCrew[crewMember].Add(injury);
		}
		
		/// <summary>
		/// Removes any injury entry for the member and records the name, so the summary shows the
		/// death only.
		/// </summary>
		public void AddCrewDeathToSummary(string crewMemberName, ShipCrewMember crewMember)
		{
			// Skipped when the member had no injuries.
			if(m_injuredCrew.ContainsKey(crewMember))
			{
				m_injuredCrew.Remove(crewMember);
			}
			m_deadCrew.Add(crewMemberName);
		}
		
		/// <summary>
		/// The tale count is replaced by the latest value. Rank-up is OR-ed in, so one rank-up
		/// during the encounter stays reported.
		/// </summary>
		public void AddPlayerSailorTalesToSummary(int sailorTales, bool rankUp)
		{
			m_reportSailorTales = sailorTales;
			m_captainRankUp |= rankUp;
		}

		/// <summary>
		/// The XP figure is overwritten with the latest value, while level-up is OR-ed per crew
		/// member.
		/// </summary>
		public void AddCrewExperienceToSummary(ShipCrewMember crewMember, int experience, bool levelUp)
		{
			CrewExperience crewInfo;
			if (!m_crewExperience.TryGetValue(crewMember, out crewInfo))
			{
				crewInfo = new CrewExperience();
				m_crewExperience.Add(crewMember, crewInfo);
			}
			m_reportCrewXp = experience;
			crewInfo.LevelUp |= levelUp;

			// Needed because CrewExperience is a struct: the change to crewInfo is a copy until it
			// is written back.
			m_crewExperience[crewMember] = crewInfo;
		}

		/// <summary>
		/// Same pattern as AddCrewExperienceToSummary, for the tale count and the per-crew rank-up
		/// flag.
		/// </summary>
		public void AddCrewSailorTalesToSummary(ShipCrewMember crewMember, int sailorTales, bool rankUp)
		{
			CrewExperience crewInfo;
			if (!m_crewExperience.TryGetValue(crewMember, out crewInfo))
			{
				crewInfo = new CrewExperience();
				m_crewExperience.Add(crewMember, crewInfo);
			}
			m_reportSailorTales = sailorTales;
			crewInfo.RankUp |= rankUp;

			m_crewExperience[crewMember] = crewInfo;
		}

		/// <summary>
		/// Holder for the two persisted duel fields, read and written field by field in Save and
		/// LoadVersion1.
		/// </summary>
		[System.Serializable]
		private class PersistentData
		{
			[System.NonSerialized]
			public bool m_isInShipDuel;

			[System.NonSerialized]
			public ShipConfiguration m_opponentConfiguration;
		}

		/// <summary>
		/// Per-crew summary flags; a value type, so updates must be stored back into
		/// m_crewExperience.
		/// </summary>
		private struct CrewExperience
		{
			public bool LevelUp;
			public bool RankUp;
		}

		/// <summary>
		/// Dictionary key for the transposition cache. It carries the state with a precomputed hash
		/// so lookups do not rehash the state.
		/// </summary>
		private struct ShipStateCached
		{
			public readonly ShipDuelState State;
			public readonly int StateHash;

			/// <summary>
			/// Computes the hash from the state now.
			/// </summary>
			public ShipStateCached(ShipDuelState state)
			{
				State = state;
				StateHash = State.GetHashCode();
			}

			/// <summary>
			/// Reuses a hash the caller already computed, as AdvanceState and EvaluateNewRound do.
			/// </summary>
			public ShipStateCached(ShipDuelState state, int hashCode)
			{
				State = state;
				StateHash = hashCode;
			}

			/// <summary>
			/// Returns the stored hash, so the state must not change after being used as a key.
			/// </summary>
			public override int GetHashCode()
			{
				return StateHash;
			}

			/// <summary>
			/// Cheap hash comparison first, then full state equality, so colliding hashes do not
			/// share a cache entry.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj is ShipStateCached)
				{
					ShipStateCached other = (ShipStateCached)obj;
					return StateHash == other.StateHash && State.Equals(other.State);
				}

				return false;
			}
		}

		/// <summary>
		/// Runs one full search from the given state. It resets the counters, times the run, clears
		/// the cache on both sides, and returns the chosen action key.
		/// </summary>
		private static ShipDuelActionKey Minimax(ShipDuelState state)
		{
			LastGameTreeEvaluationNodeCount = 0;
			LastGameTreeCacheHits = 0;

			// Start Profile Timer
			AIThreadTimer.Reset();
			AIThreadTimer.Start();

			// Cleared before the run so no entry from an earlier search is reused.
			s_stateCache.Clear();
			// The search works on its own clone; the state passed in is left as it was.
			ShipDuelState evaluatedState = state.Clone(true);
			// Starts at depth 0 with the widest bounds, -infinity and +infinity.
			StateResultInfo result = EvaluateMoves(evaluatedState, 0, float.NegativeInfinity, float.PositiveInfinity, 0);

			// End Profile Timer
			AIThreadTimer.Stop();
			LastGameTreeEvaluationDuration = AIThreadTimer.Elapsed.TotalSeconds;

			// Cleared again so cached states are not kept alive between searches.
			s_stateCache.Clear();
			return result.ActionKey;
		}

		/// <summary>
		/// Scores a state by trying each valid action for the side to move. Recursion stops at the
		/// ShipManager's search depth or at a terminal state, where Evaluate gives the score.
		/// </summary>
		private static StateResultInfo EvaluateMoves(ShipDuelState state, int depth, float alpha, float beta, int previousNodeIndex)
		{
			// For example, with AiSearchDepth 3 a node at depth 3 is scored without expanding.
			if (depth >= Onyx.SingletonBehavior<ShipManager>.Instance.AiSearchDepth || state.IsTerminalState())
			{
				return new StateResultInfo(Game.GameData.ShipDuelActionType.None, state.Evaluate());
			}

			// A ship in the middle of an ongoing action has no choice, so only that action is
			// continued.
			ShipState whoseTurn = state.GetShip(state.WhoseTurn);
			// Continuing an ongoing action does not use up a depth level (see
			// EvaluateOngoingMove).
			if (whoseTurn.HasOngoingAction)
			{
				int nodeIndex = ReserveDebugNode();
				ShipDuelState newState = state.Clone();
				StateResultInfo stateResult = EvaluateOngoingMove(newState, depth, alpha, beta, nodeIndex);
				return stateResult;
			}

			// On the player's turn the lowest value is kept and beta is lowered; on the opponent's
			// turn the highest is kept and alpha is raised.
			bool isMaximizing = state.WhoseTurn == ShipDuelParticipant.Player;
			// The starting value is the worst possible for the side to move, so any real result
			// replaces it.
			StateResultInfo best = new StateResultInfo(Game.GameData.ShipDuelActionType.None, !isMaximizing ? float.NegativeInfinity : float.PositiveInfinity);

			// Walks every action type from SailFull up to Count, skipping those the state rejects.
			for (Game.GameData.ShipDuelActionType actionType = Game.GameData.ShipDuelActionType.SailFull; actionType < Game.GameData.ShipDuelActionType.Count; ++actionType)
			{
				if (!state.IsActionValid(state.WhoseTurn, actionType))
					continue;

				int nodeIndex = ReserveDebugNode();
				StateResultInfo stateResult = new StateResultInfo(actionType);
				ShipDuelState newState = state.Clone();
				// Once beta is at or below alpha the remaining actions are not evaluated and
				// cannot change the best result.
				bool shouldPrune = beta <= alpha;
				if (!shouldPrune)
				{
					stateResult = EvaluateMove(actionType, newState, depth, alpha, beta, nodeIndex);
					if (isMaximizing)
					{
						if (stateResult.ExpectedValue < best.ExpectedValue)
						{
							best = stateResult;
						}
						beta = Mathf.Min(beta, best.ExpectedValue);
					}
					else
					{
						if (stateResult.ExpectedValue > best.ExpectedValue)
						{
							best = stateResult;
						}
						alpha = Mathf.Max(alpha, best.ExpectedValue);
					}
				}
			}

			return best;
		}

		/// <summary>
		/// Repeats the ship's previous action on the state, then advances with depth - 1.
		/// AdvanceState adds one back, so the next node is searched at this same depth.
		/// </summary>
		private static StateResultInfo EvaluateOngoingMove(ShipDuelState newState, int depth, float alpha, float beta, int parentNodeIndex)
		{
			Game.GameData.ShipDuelActionType actionType = newState.GetShip(newState.WhoseTurn).ImmediatePreviousAction;
			newState.DoAction(newState.WhoseTurn, actionType);

			// For example, at depth 2 this passes 1, and the next EvaluateMoves runs at depth 2
			// again.
			StateResultInfo nextMove = AdvanceState(newState, depth - 1, alpha, beta, parentNodeIndex);
			StateResultInfo stateResult = new StateResultInfo(actionType, nextMove.ExpectedValue);
			return stateResult;
		}

		/// <summary>
		/// Dispatches by action type. FireCannons and Report branch over their sub-choices; sailing
		/// averages over its possible outcomes; every other action is applied once and followed by
		/// the next turn.
		/// </summary>
		private static StateResultInfo EvaluateMove(Game.GameData.ShipDuelActionType actionType, ShipDuelState newState, int depth, float alpha, float beta, int parentNodeIndex)
		{
			// Cannon choice starts at the first slot index on the bearing toward the other ship.
			if (actionType == Game.GameData.ShipDuelActionType.FireCannons)
			{
				return EvaluateFireCannons(actionType, 0, newState, depth, alpha, beta, parentNodeIndex);
			}
			else if (actionType == Game.GameData.ShipDuelActionType.Report)
			{
				return EvaluateReportCrew(newState, depth, alpha, beta, parentNodeIndex);
			}
			else if (actionType == Game.GameData.ShipDuelActionType.SailFull || actionType == Game.GameData.ShipDuelActionType.SailHalf)
			{
				// Each variation state MinimaxDoAction yields is searched and the values are
				// averaged equally. If it yields none, count stays 0 and the division gives NaN.
				float expectedRetrogression = 0;
				int count = 0;
				foreach (ShipDuelState variationState in newState.MinimaxDoAction(newState.WhoseTurn, actionType))
				{
					int nodeIndex = ReserveDebugNode();
					StateResultInfo nextMove = AdvanceState(variationState, depth, alpha, beta, nodeIndex);
					expectedRetrogression += nextMove.ExpectedValue;
					count++;
				}
				// For example, two variations scoring 4 and 8 give 6.
				expectedRetrogression /= count;
				return new StateResultInfo(actionType, expectedRetrogression);
			}
			else
			{

				// Deterministic actions change newState in place before the next turn is searched.
				newState.DoAction(newState.WhoseTurn, actionType);
				StateResultInfo nextMove = AdvanceState(newState, depth, alpha, beta, parentNodeIndex);
				StateResultInfo stateResult = new StateResultInfo(actionType, nextMove.ExpectedValue);

				return stateResult;
			}
		}

		/// <summary>
		/// Recursively decides, slot by slot, which ready cannons on the facing side to fire. Each
		/// ready cannon group splits into a fire branch and a hold branch. Once every slot is
		/// handled, the built key is scored by EvaluateFireCannonsResult.
		/// </summary>
		private static StateResultInfo EvaluateFireCannons(ShipDuelActionKey actionKey, int cannonIndex, ShipDuelState newState, int depth, float alpha, float beta, int parentNodeIndex)
		{
			bool isMaximizing = newState.WhoseTurn == ShipDuelParticipant.Player;
			ShipState attacker = newState.GetShip(newState.WhoseTurn);
			// Only cannons on the side facing the other ship are considered.
			Game.GameData.ShipUpgradeSlotType cannonSlotType = GetCannonSlotForBearing(attacker.BearingToOther);
			int nextCannonIndex = cannonIndex + 1;
			int slotCount = attacker.Configuration.GetSlotCount(cannonSlotType);
			// Past the last slot, the key is complete and gets scored.
			if (cannonIndex >= slotCount)
			{
				return EvaluateFireCannonsResult(actionKey, newState, depth, alpha, beta, parentNodeIndex);
			}

			// Cannons that are not ready are skipped without creating a branch.
			if (!attacker.IsCannonReady(new ShipUpgradeSlotKey(cannonSlotType, cannonIndex), newState.CurrentTurn))
			{
				return EvaluateFireCannons(actionKey, nextCannonIndex, newState, depth, alpha, beta, parentNodeIndex);
			}

			// The fire branch copies the key built so far and marks this cannon.
			ShipDuelActionKey firstActionKey = new ShipDuelActionKey(actionKey);
			firstActionKey.SetFireCannon(cannonIndex, true);
			ShipUpgradeItem firstItemInSlot = attacker.Configuration.GetUpgradeInSlot(new ShipUpgradeSlotKey(cannonSlotType, cannonIndex));
			// Following slots holding the same item data join this cannon's group, so identical
			// cannons fire together and add no branches. For example, slots A, A, B all ready give
			// 2×2 = 4 leaves instead of 8.
			while (nextCannonIndex < slotCount)
			{
				ShipUpgradeItem upgradeInSlot = attacker.Configuration.GetUpgradeInSlot(new ShipUpgradeSlotKey(cannonSlotType, nextCannonIndex));
				if (firstItemInSlot == null || upgradeInSlot == null || firstItemInSlot.ItemData != upgradeInSlot.ItemData)
					break;
				firstActionKey.SetFireCannon(nextCannonIndex, true);
				nextCannonIndex++;
			}

			// Each branch works on its own clone, so the two branches do not affect each other.
			ShipDuelState firstNewState = newState.Clone();
			int firstNodeIndex = ReserveDebugNode();
			StateResultInfo firstResult = EvaluateFireCannons(firstActionKey, nextCannonIndex, firstNewState, depth, alpha, beta, firstNodeIndex);

			ShipDuelState secondNewState = newState.Clone();
			int secondNodeIndex = ReserveDebugNode();
			StateResultInfo secondResult = EvaluateFireCannons(actionKey, nextCannonIndex, secondNewState, depth, alpha, beta, secondNodeIndex);

			// Same rule as EvaluateMoves: the player's turn keeps the lower value and the
			// opponent's turn keeps the higher.
			return isMaximizing ? (firstResult.ExpectedValue < secondResult.ExpectedValue ? firstResult : secondResult) : (firstResult.ExpectedValue > secondResult.ExpectedValue ? firstResult : secondResult);
		}

		/// <summary>
		/// Averages the search value over every outcome MinimaxDoAction yields for the chosen
		/// firing key, then attaches that key to the result.
		/// </summary>
		private static StateResultInfo EvaluateFireCannonsResult(ShipDuelActionKey fireCannonsKey, ShipDuelState newState, int depth, float alpha, float beta, int parentNodeIndex)
		{
			float expectedRetrogression = 0;
			int count = 0;
			foreach (ShipDuelState variationState in newState.MinimaxDoAction(newState.WhoseTurn, fireCannonsKey))
			{
				int nodeIndex = ReserveDebugNode();
				StateResultInfo nextMove = AdvanceState(variationState, depth, alpha, beta, nodeIndex);
				expectedRetrogression += nextMove.ExpectedValue;
				count++;
			}
			// An empty outcome set leaves count at 0 and the value NaN.
			expectedRetrogression /= count;

			return new StateResultInfo(fireCannonsKey, expectedRetrogression);
		}

		/// <summary>
		/// Tries each candidate crew reassignment from GetPossibleReportActions on a fresh clone
		/// and keeps the best one for the side to move. The result carries the winning key.
		/// </summary>
		private static StateResultInfo EvaluateReportCrew(ShipDuelState newState, int depth, float alpha, float beta, int parentNodeIndex)
		{
			bool isMaximizing = newState.WhoseTurn == ShipDuelParticipant.Player;
			StateResultInfo best = new StateResultInfo(Game.GameData.ShipDuelActionType.None, !isMaximizing ? float.NegativeInfinity : float.PositiveInfinity);

			// Keys are produced lazily; each one is computed before it is yielded, so keeping it
			// is fine.
			foreach (ShipDuelActionKey reportActionKey in GetPossibleReportActions(newState))
			{
				int nodeIndex = ReserveDebugNode();
				ShipDuelState reportState = newState.Clone();
				reportState.DoAction(reportState.WhoseTurn, reportActionKey);
				StateResultInfo stateResult = AdvanceState(reportState, depth, alpha, beta, nodeIndex);
				stateResult.ActionKey = reportActionKey;

				// Same selection as EvaluateMoves, without alpha-beta updates.
				if ((isMaximizing && stateResult.ExpectedValue < best.ExpectedValue) || (!isMaximizing && stateResult.ExpectedValue > best.ExpectedValue))
				{
					best = stateResult;
				}
			}

			return best;
		}

		/// <summary>
		/// Builds the priority lists for crew assignment: surgeon first when anyone is injured,
		/// then any event, then each ordering of the three combat jobs, then low-priority jobs.
		/// This yields 3! = 6 keys.
		/// </summary>
		private static IEnumerable<ShipDuelActionKey> GetPossibleReportActions(ShipDuelState state)
		{
			ShipState ship = state.GetShipToAct(state.WhoseTurn);

			// Stops at the first injured crew member found.
			bool hasInjuries = false;
			foreach (ShipCrewMember crewMember in ship.CrewLayout.GetAllCrewMembers())
			{
				if (ship.IsCrewMemberInjured(crewMember))
				{
					hasInjuries = true;
					break;
				}
			}

			// The surgeon job moves between the front of the buffer and the low-priority list
			// depending on injuries.
			Game.GameData.ShipCrewJobGameData jobData = CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Surgeon);

			// Helmsman, Deckhand and Cannoneer are tried in every order.
			List<IShipAssignTarget> permutableJobs = new List<IShipAssignTarget>();
			permutableJobs.Add(CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Helmsman));
			permutableJobs.Add(CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Deckhand));
			permutableJobs.Add(CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Cannoneer));

			// Low-priority jobs always come last in this fixed order, with the surgeon included
			// only when nobody is injured.
			List<IShipAssignTarget> lowPriorityJobs = new List<IShipAssignTarget>();
			lowPriorityJobs.Add(CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Boatswain));
			if (!hasInjuries)
			{
				lowPriorityJobs.Add(jobData);
			}
			lowPriorityJobs.Add(CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Reserve));
			lowPriorityJobs.Add(CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Cook));
			lowPriorityJobs.Add(CustomGameDataLookup.GetShipCrewJobDataObject(Game.GameData.ShipCrewJobType.Navigator));

			// Prefix shared by every permutation.
			List<IShipAssignTarget> buffer = new List<IShipAssignTarget>();
			if (hasInjuries)
			{
				buffer.Add(jobData);
			}
			buffer.Add(new ShipDuelAnyEventInstance(ship));
			return GetReportPermutations(string.Empty, state, buffer, permutableJobs, lowPriorityJobs);
		}

		/// <summary>
		/// Yields one report key per ordering of permutableJobs. It works by appending to and
		/// removing from the shared lists in place, restoring them after each branch.
		/// </summary>
		private static IEnumerable<ShipDuelActionKey> GetReportPermutations(string debugTag, ShipDuelState state, List<IShipAssignTarget> buffer, List<IShipAssignTarget> permutableJobs, List<IShipAssignTarget> lowPriorityJobs)
		{
			// A full ordering is in the buffer; low-priority jobs are appended only long enough to
			// build the key.
			if (permutableJobs.Count == 0)
			{
				int oldCount = buffer.Count;
				buffer.AddRange(lowPriorityJobs);
				ShipDuelActionKey key = ProduceReportActionForPriorities(state, buffer);
				key.DebugTag = debugTag;
				// Trims the buffer back so the caller's list is as it was before this step.
				buffer.RemoveRange(oldCount, buffer.Count - oldCount);
				yield return key;
			}
			else
			{
				// Takes job i out, recurses on the rest, then puts it back at the same index so
				// the loop's indices stay valid.
				for (int i = 0; i < permutableJobs.Count; i++)
				{
					IShipAssignTarget jobData = permutableJobs[i];
					buffer.Add(jobData);
					permutableJobs.RemoveAt(i);

					string newDebugTag = debugTag;
					foreach (ShipDuelActionKey actionKey in GetReportPermutations(newDebugTag, state, buffer, permutableJobs, lowPriorityJobs))
					{
						yield return actionKey;
					}

					// Undoes this level's addition before trying the next job.
					buffer.RemoveAt(buffer.Count - 1);
					permutableJobs.Insert(i, jobData);
				}
			}
		}

		/// <summary>
		/// Turns a priority list into one report key. Injured crew go to reserve slots first; then
		/// each priority in turn takes the best-sorted remaining crew, one per slot, up to its slot
		/// limit.
		/// </summary>
		private static ShipDuelActionKey ProduceReportActionForPriorities(ShipDuelState state, List<IShipAssignTarget> priorities)
		{
			ShipDuelActionKey actionKey = new ShipDuelActionKey(Game.GameData.ShipDuelActionType.Report);

			List<ShipCrewMember> availableCrew = new List<ShipCrewMember>();
			List<ShipCrewMember> noCrew = new List<ShipCrewMember>();

			ShipState ship = state.GetShip(state.WhoseTurn);

			availableCrew.AddRange(ship.CrewLayout.GetAllCrewMembers());
			int numReserved = 0;

			// Injured crew fill reserve slots in order until the ship's reserve slot count is
			// reached.
			for (int i = 0, numReserve = ship.Configuration.ShipData.GetSlotCount(Game.GameData.ShipCrewJobType.Reserve); i < availableCrew.Count && numReserved < numReserve; ++i)
			{
				ShipCrewMember crewMember = availableCrew[i];
				if (ship.IsCrewMemberInjured(crewMember))
				{
					ShipCrewSlotKey reserveSlotKey = new ShipCrewSlotKey(Game.GameData.ShipCrewJobType.Reserve, numReserved++);
					ShipCrewMember crewInSlot = ship.CrewLayout.GetCrewInSlot(reserveSlotKey);
					if (crewInSlot != crewMember)
					{
						// If they are not already reserved, reserve them
						actionKey.SetAssignment(crewMember, new ShipCrewReassignment(reserveSlotKey, crewMember));
					}
					// i is decremented so the element shifted into this index is still checked.
					availableCrew.RemoveAt(i--);
				}
			}

			// noCrew starts as the crew not sent to reserve and loses members as they take real
			// job slots.
			noCrew.AddRange(availableCrew);

			// When availableCrew runs out it switches to noCrew, the crew still without a real
			// slot, so they can still fill later job slots.
			for (int i = 0, n = priorities.Count; i < n; ++i)
			{
				// Stops once both lists are empty.
				if (availableCrew.Count <= 0)
				{
					if (noCrew.Count <= 0)
					{
						break;
					}

					availableCrew = noCrew;
				}

				IShipAssignTarget priority = priorities[i];
				// Event targets are skipped while reusing noCrew, so that pass only fills real job
				// slots.
				if (!priority.IsRealSlot && availableCrew == noCrew)
				{
					continue;
				}

				// Each target orders crew by its own preference, then a stable sort moves crew by
				// injury while keeping that order among equals.
				priority.SortCrew(availableCrew);

				// Because the sort is stable, crew with the same injury status stay in the
				// target's preferred order.
				availableCrew.StableSort(ship.CompareByInjured);
				
				// Reserve slots already filled by injured crew are skipped by starting at
				// numReserved.
				bool ignoreReserve = priority != null && (priority is Game.GameData.ShipCrewJobGameData) && ((Game.GameData.ShipCrewJobGameData)priority).Type == Game.GameData.ShipCrewJobType.Reserve;
				// One crew member per slot, always taken from the front of the sorted list.
				for (int slot = ignoreReserve ? numReserved : 0, maxSlots = priority.GetMaxSlots(ship); slot < maxSlots && availableCrew.Count > 0; ++slot)
				{
					ShipCrewMember bestFit = availableCrew[0];
					ShipCrewReassignment reassignment = actionKey.GetAssignment(bestFit);
					// Real job slot: a reassignment is recorded only if someone else holds that
					// slot now.
					if (priority.IsRealSlot)
					{
						ShipCrewSlotKey previousSlotKey = new ShipCrewSlotKey(((Game.GameData.ShipCrewJobGameData)priority).Type, slot);
						ShipCrewMember previousCrewInSlot = ship.CrewLayout.GetCrewInSlot(previousSlotKey);
						if (previousCrewInSlot != bestFit)
						{
							reassignment.CrewMember = bestFit;
							reassignment.NewSlot = previousSlotKey;
						}
						// Taking a real slot removes the member from the fallback pool.
						noCrew.Remove(bestFit);
					}
					else
					{
						// Event target: the member is moved only if not already on that event.
						ShipDuelEventInstance previousEventInstance = ship.GetCrewMemberEvent(bestFit);
						ShipDuelEventInstance newEvent;
						if(priority is ShipDuelAnyEventInstance)
						{
							newEvent = ((ShipDuelAnyEventInstance)priority).GetEventForSlot(slot);
						}
						else
						{
							newEvent = (ShipDuelEventInstance)priority;
						}
						if (previousEventInstance != newEvent)
						{
							reassignment.CrewMember = bestFit;
							reassignment.Event = newEvent.ID;
						}
					}
					// Only reassignments the key considers valid are stored.
					if (reassignment.IsValid)
						actionKey.SetAssignment(bestFit, reassignment);
					// When availableCrew is noCrew they are the same list, so this removes the
					// member from both.
					availableCrew.Remove(bestFit);
				}
			}

			return actionKey;
		}

		/// <summary>
		/// Moves the search to the next turn. The last turn of a round branches on who wins the
		/// advantage; otherwise the turn advances and the result is fetched from the cache or
		/// searched at depth + 1.
		/// </summary>
		private static StateResultInfo AdvanceState(ShipDuelState state, int depth, float alpha, float beta, int nodeIndex)
		{
			// A new round is searched at depth + 1, matching a normal turn.
			if (state.IsLastTurnOfRound)
			{
				return EvaluateNewRound(state, depth + 1, alpha, beta, nodeIndex);
			}
			else
			{
				// The state is advanced in place; callers pass a state they no longer need.
				state.AdvanceTurn();
				int hashCode = state.GetHashCode();
				StateResultInfo stateResult;
				// A cached value is reused for a state seen earlier in this search; otherwise the
				// value is computed and stored.
				if (!TryGetCachedState(state, hashCode, out stateResult))
				{
					stateResult = new StateResultInfo(Game.GameData.ShipDuelActionType.None, EvaluateMoves(state, depth + 1, alpha, beta, nodeIndex).ExpectedValue);
					CacheState(state, hashCode, stateResult, nodeIndex);
				}
				return stateResult;
			}
		}

		/// <summary>
		/// Scores the start of a round as the probability-weighted average of the player winning
		/// the advantage and the opponent winning it. Each branch is looked up in the cache before
		/// being searched.
		/// </summary>
		private static StateResultInfo EvaluateNewRound(ShipDuelState state, int depth, float alpha, float beta, int previousNodeIndex)
		{
			int nodeIndexPlayerAdvantage = ReserveDebugNode();
			int nodeIndexOpponentAdvantage = ReserveDebugNode();
			ShipDuelState stateAfterTurn_PlayerAdvantage = state.Clone();
			stateAfterTurn_PlayerAdvantage.AdvanceTurn(ShipDuelParticipant.Player);
			StateResultInfo stateResult_PlayerAdvantage;
			int hashCode_PlayerAdvantage = stateAfterTurn_PlayerAdvantage.GetHashCode();
			if (!TryGetCachedState(stateAfterTurn_PlayerAdvantage, hashCode_PlayerAdvantage, out stateResult_PlayerAdvantage))
			{
				StateResultInfo nextMove = EvaluateMoves(stateAfterTurn_PlayerAdvantage, depth, alpha, beta, nodeIndexPlayerAdvantage);
				stateResult_PlayerAdvantage = new StateResultInfo(Game.GameData.ShipDuelActionType.None, nextMove.ExpectedValue);
				CacheState(stateAfterTurn_PlayerAdvantage, hashCode_PlayerAdvantage, stateResult_PlayerAdvantage, nodeIndexPlayerAdvantage);
			}
			
			// For example, chance 0.6 with branch values 10 and 20 gives 0.6×10 + 0.4×20 = 14.
			float advantageProbability = state.GetPlayerWinsAdvantageChance();
			ShipDuelState stateAfterTurn_OpponentAdvantage = state.Clone();

			stateAfterTurn_OpponentAdvantage.AdvanceTurn(ShipDuelParticipant.Opponent);
			StateResultInfo stateResult_OpponentAdvantage;
			int hashCode_OpponentAdvantage = stateAfterTurn_OpponentAdvantage.GetHashCode();
			if (!TryGetCachedState(stateAfterTurn_OpponentAdvantage, hashCode_OpponentAdvantage, out stateResult_OpponentAdvantage))
			{
				stateResult_OpponentAdvantage = new StateResultInfo(stateResult_OpponentAdvantage.ActionKey, EvaluateMoves(stateAfterTurn_OpponentAdvantage, depth, alpha, beta, nodeIndexOpponentAdvantage).ExpectedValue);
				CacheState(stateAfterTurn_OpponentAdvantage, hashCode_OpponentAdvantage, stateResult_OpponentAdvantage, nodeIndexOpponentAdvantage);
			}
			
			// The two outcomes are treated as complementary, so their weights sum to 1.
			float opponentAdvantageProbability = 1 - advantageProbability;
			return new StateResultInfo(Game.GameData.ShipDuelActionType.None, advantageProbability * stateResult_PlayerAdvantage.ExpectedValue + opponentAdvantageProbability * stateResult_OpponentAdvantage.ExpectedValue);
		}

		/// <summary>
		/// Looks up the state only when the ShipManager enables the transposition cache. A miss
		/// returns a NaN value that callers replace.
		/// </summary>
		private static bool TryGetCachedState(ShipDuelState state, int hashCode, out StateResultInfo info)
		{
			ShipStateCached cache = new ShipStateCached(state, hashCode);
			// Every hit is counted in LastGameTreeCacheHits.
			if (Onyx.SingletonBehavior<ShipManager>.Instance.AiUseTranspositionCache && s_stateCache.TryGetValue(cache, out info))
			{
				LastGameTreeCacheHits++;
				return true;
			}

			// Miss result: no action and a NaN value.
			info = new StateResultInfo(Game.GameData.ShipDuelActionType.None, float.NaN);
			return false;
		}

		/// <summary>
		/// Stores the result with its node index, overwriting any earlier entry for an equal state.
		/// It stores even when lookups are disabled.
		/// </summary>
		private static void CacheState(ShipDuelState state, int hashCode, StateResultInfo info, int nodeIndex)
		{
			ShipStateCached cache = new ShipStateCached(state, hashCode);
			// The state object itself becomes part of the key, so it must not be modified
			// afterwards.
			s_stateCache[cache] = new StateResultInfo(info.ActionKey, info.ExpectedValue, nodeIndex);
		}

		/// <summary>
		/// Returns the current count of DebugGameTreeNodes as the index.
		/// </summary>
		private static int ReserveDebugNode()
		{
			int index = DebugGameTreeNodes.Count;
			return index;
		}

		private static void SetDebugNode(int reservedIndex, ShipGameTreeNode node)
		{
		}

		/// <summary>
		/// Maps each action type to its settings audio event and plays it from the actor's
		/// perspective. Unmapped types log an error and play nothing.
		/// </summary>
		public void PlayActionAudioEvent(ShipDuelParticipant participant, ShipDuelActionKey action)
		{
			switch(action.ActionType)
			{
				case Game.GameData.ShipDuelActionType.SailFull:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.FullSailEvent);
					break;
				case Game.GameData.ShipDuelActionType.SailHalf:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.HalfSailEvent);
					break;
				case Game.GameData.ShipDuelActionType.Board:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.BoardEvent);
					break;
				case Game.GameData.ShipDuelActionType.Hold:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.HoldEvent);
					break;
				case Game.GameData.ShipDuelActionType.TurnPort:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.TurnPortEvent);
					break;
				case Game.GameData.ShipDuelActionType.TurnStarboard:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.TurnStarboardEvent);
					break;
				case Game.GameData.ShipDuelActionType.TurnReverse:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.TurnReverseEvent);
					break;
				case Game.GameData.ShipDuelActionType.FireCannons:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.FireCannonsEvents);
					break;
				case Game.GameData.ShipDuelActionType.Report:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.ReportEvent);
					break;
				case Game.GameData.ShipDuelActionType.BraceForImpact:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.BraceForImpactEvent);
					break;
				case Game.GameData.ShipDuelActionType.Flee:
					PlayAudioEvent(participant, Game.GameData.ShipDuelSettingsGameData.Instance.FleeEvent);
					break;
				default:
					Debug.LogError("No audio event implemented for ship action '" + action.ActionType +"'.");
					break;
			}
		}

		/// <summary>
		/// Plays at once, ignoring pause.
		/// </summary>
		public void PlayAudioEvent(ShipDuelParticipant participant, string eventName)
		{
			PlayAudioEvent(participant, eventName, 0.0f, true);
		}
		
		/// <summary>
		/// Sets three audio parameters before playing: the perspective as the participant's numeric
		/// value, the acting ship's type value and the other ship's type value.
		/// </summary>
		public void PlayAudioEvent(ShipDuelParticipant participant, string eventName, float delay, bool ignorePause)
		{
			// Parameters are set first so the event starts with them in place.
			Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.SetParameter("ship_duel_event_perspective", (float)participant);
			Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.SetParameter("ship_duel_event_actor_ship_type", this.GetShipConfiguration(participant).ShipData.RTPCValue);
			Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.SetParameter("ship_duel_event_other_ship_type", this.GetShipConfiguration(CurrentState.FlattenParticipant(participant) == ShipDuelParticipant.Player ? ShipDuelParticipant.Opponent : ShipDuelParticipant.Player).ShipData.RTPCValue);
			Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.PlayEvent(eventName, delay, ignorePause);
		}
		
		/// <summary>
		/// Stops at once, ignoring pause, with the given fade-out.
		/// </summary>
		public void StopAudioEvent(string eventName, float fadeOutTime)
		{
			StopAudioEvent(eventName, fadeOutTime, 0.0f, true);
		}
		
		public void StopAudioEvent(string eventName, float fadeOutTime, float delay, bool ignorePause)
		{
			Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.StopEvent(eventName, delay, fadeOutTime, ignorePause);
		}
	}
}
