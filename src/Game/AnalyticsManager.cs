using FluentdNetIO;

using Onyx;

using Steamworks;

using UnityEngine;

using Game.GameData;

using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace Game
{
	public class AnalyticsManager : MonoBehaviour
	{
		#region Public Static Enumerations

		public enum EApplicationEndType
		{
			EndFrontend,
			EndIngame,
			EndTelemetryDisabled,
		}

		public enum ECharacterUpdateType
		{
			NewPlayer,
			NewCompanion,
			LevelUp,
			InitialState,
			EndGame,
			PartyDeath,
			Respec,
		}

		public enum ECombatStatus
		{
			CombatStart,
			CombatEnd,
		}

		public enum EConversationState
		{
			ConversationStart,
			ConversationEnd,
		}

		public enum EGameEndType
		{
			EndFrontend,
			EndReload,
			EndTelemetryDisabled,
		}

		public enum EQuestState
		{
			QuestStart,
			QuestUpdate,
			QuestUpdateNoLog,
			QuestComplete,
			QuestFailed,
			QuestAddendum,
		}

		public enum EShipCombatResult
		{
			EnemySunk,
			EnemyFlee,
			PlayerSunk,
			PlayerFlee,
			DeckVictory,
			DeckDefeat,
			Error,
		}

		public enum ESlotType
		{
			SlotWeapon,
			SlotArmor,
			SlotPet,
		}

		public enum ETelemetry
		{
			LogMessage = 1,
			LogMessageDev,
			MapEnter,
			SavedGame,
			StateEvent_CharacterUpdate,
			CheatsEnabled,
			CharacterUnconscious,
			StateEvent_Ship,
			CharacterDeath,
			ShipCombatResult,
			KillCreature,
			WorldMapShipState,
			WorldMapEncounter,
			WorldMapMovement,
			PartyDeath,
			GameSessionBegin,
			GameSessionEnd,
			CharacterAttack,
			ApplicationSessionBegin,
			ApplicationSessionEnd,
			QuestUpdated,
			CharacterDamaged,
			CharacterReceiveInjury,
			CombatAbilityUsed,
			CombatStatusChanged,
			CombatPauseChanged,
			PlayerMoved,
			ItemAcquired,
			ItemUsed,
			PartyChange,
			ConversationState,
			ConversationResponse,
			UIHudInteraction,
			StateEvent_Progression,
			EmpowerClassResources,
			StateEvent_Options,
			PlayerResting,
			StateEvent_Member,
			StateEvent_Armor,
			StateEvent_Weapon,
			StateEvent_Party,
			StateEvent_Master,
			StateEvent_Pet,
			ShipChange,
		}
		#endregion

		public class EquipmentNode
		{
			public EquipmentSlot slot;
			public Guid id = Guid.Empty;
			public string name = string.Empty;
		}

		public class StateTracker
		{
			public int m_memberStateId;
			public int m_weaponStateId;
			public int m_armorStateId;
			public int m_petStateId;
			public int m_characterStateId;
		}

		public class LogTracker
		{
			public int m_count;
			public LogType m_logType = LogType.Log;
			public string m_message = string.Empty;
			public string m_stackTrace = string.Empty;
			public string m_userName = string.Empty;
			public bool m_eventSent;
			public bool m_spam;
		}

		#region Private Constants
		private const float MinMovementDistSq = 225.0f;
		private const int MessageSpamNum = 5;
		private static uint VERSION = 77;
		#endregion

		#region	Public Members
		public int port = 0;
		public string tableTagDev = string.Empty;
		public string tableTagLive = string.Empty;
		public string tableTagKey = string.Empty;

		[Tooltip("The relative path from StreamingAssets for the Root CA Certificate needed to make a secure transmission to the Telemetry Server.")]
		public string certificatePath = string.Empty;
		#endregion

		#region	Private Variables
		private bool m_gameSessionNewGame;
		private bool m_gameSessionLoadedGame;
		private Guid m_applicationSessionGuid = Guid.Empty;
		private Guid m_gameSessionGuid = Guid.Empty;
		private Guid m_currentPlayerGuid = Guid.Empty;
		private Guid m_previousPlayerGuid = Guid.Empty; //Used to differentiate reload game from new game
		private Guid m_saveGuid = Guid.Empty;
		private string m_saveName = string.Empty;
		private string m_mapName = string.Empty;
		private string m_windowName = "0";
		private string m_externalIpAddress = "unknown";
		private string m_certPath = string.Empty;
		private bool m_sentApplicationStart;
		private bool m_inCombat;
		private bool m_inCombatPause;
		private bool m_inConversation;
		private float m_conversationTimeElapsed;
		private float m_conversationNodeElapsed;
		private int m_characterAttackId;
		private int m_characterDamageId;
		private int m_combatEventId;
		private int m_abilityUseId;
		private int m_combatPauseId;
		private int m_unconsciousId;
		private int m_enemyKilledId;
		private int m_itemAcquiredId;
		private int m_itemUsedId;
		private int m_partyChangeId;
		private int m_hudInteractionId;
		private int m_hudOpenId;
		private int m_playerRestId;
		private int m_conversationId;
		private int m_convResponseStepId;
		private int m_global_MasterStateId;
		private int m_global_PartyStateId;
		private int m_global_ShipStateId;
		private int m_global_MemberStateId;
		private int m_global_WeaponStateId;
		private int m_global_ArmorStateId;
		private int m_global_PetStateId;
		private int m_global_CharacterStateId;
		private int m_global_OptionsStateId;
		private int m_global_ProgressionStateId;
		private Vector3 m_previousPlayerPosition = Vector3.zero;
		private FluentdConnector m_connection;
		private Dictionary<Guid, int> m_attackIdTracker = new Dictionary<Guid, int>(256);
		private Dictionary<string, int> m_hudOpenIdTracker = new Dictionary<string, int>();
		private Dictionary<Guid, List<EquipmentNode>> m_savedPartyEquipment = new Dictionary<Guid, List<EquipmentNode>>();
		private Dictionary<Guid, List<EquipmentNode>> m_currPartyEquipment = new Dictionary<Guid, List<EquipmentNode>>();
		private Dictionary<Guid, StateTracker> m_partyMemberTracker = new Dictionary<Guid, StateTracker>();
		private TeleMsg m_message = new TeleMsg();
		#endregion

		#region Hidden Members
		public string IpAddress = string.Empty;
		public string HostName = string.Empty;
		#endregion

		#region	Properties
		private bool AskedToEnableAnalytics => PlayerPrefs.HasKey("AskedToEnableAnalytics");
		private bool AnalyticsEnabled	// Global control of Analytics in the game
		{
			get
			{
				if(m_connection != null && !m_connection.IsActive)
				{
					return false;
				}

				return GameState.Option.GetOption(GameOption.BoolOption.ANALYTICS_ENABLED);
			}
		}

		public bool InCombatPause
		{
			get { return m_inCombatPause; }
		}
		#endregion  //Properties

		static private AnalyticsManager s_instance = null;
		static public AnalyticsManager Instance
		{
			get
			{
				if(s_instance == null)
				{
					s_instance = ResourceManager.FindObjectOfType<AnalyticsManager>();
				}

				return s_instance;
			}
		}
		
		private void OnOptionsReloaded(GameMode options)
		{
			if(AskedToEnableAnalytics)
			{
				if(AnalyticsEnabled)
				{
					//Player opted to enable analytics. Establish a sesssion
					if(m_applicationSessionGuid == Guid.Empty)
					{
						Instance.ApplicationSessionBegin();
					}
					if(m_gameSessionGuid == Guid.Empty && GameState.PlayerCharacter)
					{
						Guid playerGuid = GameState.PlayerCharacter.GetComponent<Player>().SessionID;	//Used to differentiate reload and new games
						Instance.GameSessionBegin(playerGuid, m_gameSessionNewGame, m_gameSessionLoadedGame, true);
					}
				}
				else
				{
					//Player opted to disable analytics. Tear down sessions.
					if(m_gameSessionGuid != Guid.Empty)
					{
						Instance.GameSessionEnd(EGameEndType.EndTelemetryDisabled);
					}
					Instance.ApplicationSessionEnd(EApplicationEndType.EndTelemetryDisabled);
				}
			}
		}

		#region Log Management
		private int m_logDataPoolIndex;
		private Dictionary<int, LogTracker> m_logTracker = new Dictionary<int, LogTracker>(128);
		private LogTracker[] m_logDataPool = new LogTracker[128];

		private void OnLevelUnload( MapGameData nextMap )
		{
			m_FPSAllowCapture = false;
			m_logTracker.Clear();
			m_logDataPoolIndex = 0;
		}

		public void IncrementMasterStateId()
		{
			++m_global_MasterStateId;
		}

        public void IncrementPartyStateId()
        {
            ++m_global_PartyStateId;
        }

        public void IncrementMemberStateId()
        {
			++m_global_MemberStateId;
		}
        #endregion

        #region Behaviours
        public void Start()
		{
			for(int i = 0; i < m_logDataPool.Length; ++i)
			{
				m_logDataPool[i] = new LogTracker();
			}

			GameState.Option.OptionsReloaded += OnOptionsReloaded;
			GameState.OnLevelUnload.Subscribe( OnLevelUnload );
			m_certPath = FileUtility.CombinePath(Application.streamingAssetsPath, certificatePath);
			m_sentApplicationStart = false;
			GetExternalIpAddress();
		}

		private void OnEnable()
		{
			Application.logMessageReceived += HandleLog;
		}

		private void OnDisable()
		{
			Application.logMessageReceived -= HandleLog;
		}

		void HandleLog(string logString, string stackTrace, LogType type)
		{
			switch(type)
			{
				case LogType.Error:
				case LogType.Warning:
				case LogType.Exception:
				{
					if(!AnalyticsEnabled)
					{
						return;
					}

					int key = logString.GetHashCode();

					if(!m_logTracker.ContainsKey(key))
					{
						//Allocating objects in the MainThread every time we get a log message was causing a log feedback loop
						//Use a pool of LogTrackers instead
						LogTracker tmpTracker = null;

						if(m_logDataPoolIndex >= m_logDataPool.Length)
						{
							//Dyanmically double the available tracking objects
							LogTracker[] newLogDataPool = new LogTracker[ m_logDataPool.Length * 2 ];
							m_logDataPool.CopyTo( newLogDataPool, 0 );
							m_logDataPool = newLogDataPool;
							for(int i = 0; i < m_logDataPool.Length; ++i)
							{
								if(m_logDataPool[i] == null)
								{
									m_logDataPool[ i ] = new LogTracker();
								}
							}
						}

						tmpTracker = m_logDataPool[ m_logDataPoolIndex ];
						++m_logDataPoolIndex;

						tmpTracker.m_count = 0;
						tmpTracker.m_logType = type;
						tmpTracker.m_message = logString;
						tmpTracker.m_stackTrace = stackTrace;
						tmpTracker.m_userName = Environment.UserName;
						tmpTracker.m_eventSent = false;
						tmpTracker.m_spam = false;
						m_logTracker.Add(key, tmpTracker);
					}

					LogTracker trackedLog = m_logTracker[ key ];
					++trackedLog.m_count;

					if(m_isDevAnalytics)
					{
						if(trackedLog.m_count == 1 || trackedLog.m_count == MessageSpamNum)
						{
							trackedLog.m_spam = (trackedLog.m_count == MessageSpamNum);
							LogMessageDev(trackedLog);
						}
					}
					else if(!trackedLog.m_eventSent && trackedLog.m_count >= MessageSpamNum)
					{
						trackedLog.m_eventSent = true;
						trackedLog.m_spam = true;
						LogMessage(trackedLog);
					}
				}
				break;
			}
		}

		public void Update()
		{
			//Cache this so it doesn't go negative if GameState.IsFrozen
			float deltaTime = Time.unscaledDeltaTime;

			if((!m_sentApplicationStart) && m_connection != null && (AskedToEnableAnalytics == true && AnalyticsEnabled == true))
			{
				m_sentApplicationStart = true;
				ApplicationSessionBegin();
			}

			//Conversation Timer
			if(m_inConversation)
			{
				m_conversationTimeElapsed += deltaTime;
				m_conversationNodeElapsed += deltaTime;
			}
			
			if(m_FPSAllowCapture && GameState.IsLoading == false && GameState.IsInGameSession == true && deltaTime > 0.0f)
			{
				if(m_inCombat)
				{
					m_FPSCombatAccumulatedTime += 1.0f / deltaTime;
					++m_FPSCombatNumCaptures;
				}
				else
				{
					m_FPSAccumulatedTime += 1.0f / deltaTime;
					++m_FPSNumCaptures;
				}
			}
		}
        #endregion

        #region FPS Tracker
		private bool m_FPSAllowCapture;
		private float m_FPSAccumulatedTime;
		private float m_FPSCombatAccumulatedTime;
		private int m_FPSNumCaptures;
		private int m_FPSCombatNumCaptures;

        private void GetFPSStats( out float avgFPS, out float avgCombatFPS )
		{
			avgFPS = 0.0f;
			avgCombatFPS = 0.0f;

			if(m_FPSNumCaptures > 1)
			{
				avgFPS = m_FPSAccumulatedTime / m_FPSNumCaptures;
			}

			if(m_FPSCombatNumCaptures > 1)
			{
				avgCombatFPS = m_FPSCombatAccumulatedTime / m_FPSCombatNumCaptures;
			}
		}
        #endregion

        #region Telemetry Transmission Setup

        private void CreateConnector()
        {
            if (IpAddress.Length == 0 || port == 0 || File.Exists(m_certPath) == false )
            {
                return;
            }

			ConnectorConfig Config = new ConnectorConfig();

			InitDevAnalytics();

			if (m_isDevAnalytics)
				Config.TableTag = tableTagDev;
			else
				Config.TableTag = tableTagLive;

			Config.SendDataKeys = false;
			Config.DataKeyTableTag = tableTagKey;

			Config.Host = IpAddress;
			Config.Port = port;
			Config.HostName = HostName;
			Config.CertificatePath = m_certPath;

			m_connection = new FluentdConnector(Config);
		}

		

		private bool m_isDevAnalytics = false;

		private void InitDevAnalytics()
		{
			try
			{
				IPHostEntry toCompare = Dns.GetHostEntry(Environment.GetEnvironmentVariable("TELEMETRY_DEV_HOST") ?? "localhost");

				if (toCompare != null)
				{

					for (int i = 0; i < toCompare.AddressList.Length; ++i)
					{
						IPAddress ip = toCompare.AddressList[i];
						if (ip == null)
							continue;

						if (ip.ToString() == m_externalIpAddress)
						{
							m_isDevAnalytics = true;
							break;
						}
					}
				}
			}
			catch ( Exception e)
			{
				Debug.LogWarning("Analytics: InitDevAnalytics: " + e.ToString());
			}
		}
        #endregion

        #region Telemetry Transmission Tear Down

        void OnDestroy()
		{
			GameState.Option.OptionsReloaded -= OnOptionsReloaded;
			GameState.OnLevelUnload.UnsubscribeSafe( OnLevelUnload );
		}

		public void Shutdown()
		{
			if(m_connection == null)
			{
				return;
			}

			if(AnalyticsEnabled)
			{
				m_connection.Shutdown();
			}

			m_connection = null;
		}
		#endregion  //Telem Tear Down

		#region IP Address
		private string GetMacAddress()
		{
			string MacAddress = string.Empty;
			NetworkInterface[] Interfaces = NetworkInterface.GetAllNetworkInterfaces();

			foreach (NetworkInterface n in Interfaces)
			{
				PhysicalAddress NetInterface = n.GetPhysicalAddress();
				if (NetInterface.ToString() != string.Empty)
				{
					MacAddress = NetInterface.ToString();
					return MacAddress;
				}
			}
			return "error mac address";
		}

		#region IP Address Calls

		private void GetExternalIpAddress()
		{
			try
			{
				using (WebClient client = new WebClient())
				{
					//Callfinished function.
					client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(OnIPAddressCompleted);
					client.DownloadStringAsync(new System.Uri(Environment.GetEnvironmentVariable("EXTERNAL_IP_LOOKUP_URL") ?? "http://127.0.0.1:47880/ip"));
				}
			}
			catch (WebException ex)
			{
				Debug.LogWarning("There was an error when connecting to the amazonaws: " + ex);
			}
		}

		private void OnIPAddressCompleted(object sender, DownloadStringCompletedEventArgs args)
		{
			m_externalIpAddress = "unknown";
			if (args.Error == null)
			{
				IPAddress address = null;
				string finalResult = string.Empty;

				finalResult = args.Result;
				finalResult = Regex.Replace(finalResult, @"[\u000A\u000B\u000C\u000D\u2028\u2029\u0085]+", string.Empty);

				if (IPAddress.TryParse(finalResult, out address) == true)
					m_externalIpAddress = finalResult;
			}
			else
			{
				Debug.LogWarning("There was an error when trying to obtain the eternal IP Address: " + args.Error.Message);
			}

			CreateConnector();	//We've gotten the external IP Address result. Create the connector.
		}

		#endregion
		#endregion      //IP Address

		#region Outgoing Message Pool
		private TeleMsg GetNodeFromPool()
		{
			m_message.Clear();
			return m_message;
		}
		#endregion

		#region Transmission Control
		private bool SendMessage(TeleMsg msg)
		{
			if((AskedToEnableAnalytics == false || AnalyticsEnabled == false) &&
				(msg.ID != (uint)ETelemetry.GameSessionEnd &&
				msg.ID != (uint)ETelemetry.ApplicationSessionEnd))
			{
				msg.Clear();
				return false;
			}

			if ( m_connection == null )
			{
				msg.Clear();
				return false;
			}

			m_connection.SendMessage(msg);
			msg.Clear();
			return true;
		}
		#endregion

		#region TeleMsg Helpers
		private void AddGuid(ref TeleMsg msg, string name, Guid theGuid)
		{
			AddString(ref msg, name, theGuid.ToString());
		}

		private void AddString(ref TeleMsg msg, string name, string theString)
		{
			TeleMsg.FIELDstr stringField;

			stringField = new TeleMsg.FIELDstr();
			stringField.Name = name;
			stringField.Str = theString;
			msg.Strs.Add(stringField);
		}

		private void AddInt(ref TeleMsg msg, string name, long theInt)
		{
			TeleMsg.FIELDint intField;

			intField = new TeleMsg.FIELDint();
			intField.Name = name;
			intField.Int = theInt;
			msg.Ints.Add(intField);
		}

		private void AddDouble(ref TeleMsg msg, string name, double theDouble)
		{
			TeleMsg.FIELDdbl doubleField;

			doubleField = new TeleMsg.FIELDdbl();
			doubleField.Name = name;
			doubleField.Dbl = theDouble;
			msg.Dbls.Add(doubleField);
		}
		#endregion  //TeleMsg Helpers

		#region Tracking Variable Management
		private void ResetTracking()
		{
			m_gameSessionGuid	= Guid.Empty;
			m_previousPlayerGuid	= m_currentPlayerGuid;
			m_currentPlayerGuid	= Guid.Empty;
			m_saveGuid		= Guid.Empty;
			m_saveName		= string.Empty;
			m_mapName		= string.Empty;
			m_windowName		= "0";
			m_inCombat		= false;
			m_inCombatPause		= false;
			m_inConversation = false;
			m_conversationTimeElapsed = 0.0f;
			m_conversationNodeElapsed = 0.0f;
			m_characterAttackId	= 0;
			m_characterDamageId	= 0;
			m_combatEventId		= 0;
			m_abilityUseId		= 0;
			m_combatPauseId		= 0;
			m_unconsciousId		= 0;
			m_enemyKilledId		= 0;
			m_itemAcquiredId	= 0;
			m_itemUsedId		= 0;
			m_partyChangeId		= 0;
			m_hudInteractionId	= 0;
			m_hudOpenId			= 0;
			m_playerRestId = 0;
			m_conversationId = 0;
			m_convResponseStepId = 0;
			m_hudOpenIdTracker.Clear();
			m_attackIdTracker.Clear();
			m_partyMemberTracker.Clear();
			m_global_MasterStateId	= 0;
			m_global_PartyStateId	= 0;
			m_global_ShipStateId	= 0;
			m_global_MemberStateId	= 0;
			m_global_WeaponStateId	= 0;
			m_global_ArmorStateId	= 0;
			m_global_PetStateId		= 0;
			m_global_CharacterStateId	= 0;
			m_global_OptionsStateId	= 0;
			m_global_ProgressionStateId = 0;

			ResetFPSTracking();
		}

		private void ResetFPSTracking()
		{
			m_FPSAllowCapture = false;
			m_FPSAccumulatedTime = 0.0f;
			m_FPSCombatAccumulatedTime = 0.0f;
			m_FPSNumCaptures = 0;
			m_FPSCombatNumCaptures = 0;
		}

		private int GetAttackSourceId(Guid sourceGuid)
		{
			if(sourceGuid != Guid.Empty && m_attackIdTracker.ContainsKey(sourceGuid))
			{
				return m_attackIdTracker[sourceGuid];
			}
			return -1;
		}

		private int GetHudOpenId(string windowName)
		{
			if(m_hudOpenIdTracker.ContainsKey(windowName))
			{
				return m_hudOpenIdTracker[windowName];
			}

			return -1;
		}
		#endregion  //Tracking Variable Management

		#region Properties History Methods

		private void GenerateDLCDetails(Dictionary<string, string> dictionary)
		{
			string lax1 = "0";
			string lax2 = "0";
			string lax3 = "0";
			string lax4 = "0";
			string laxa = "0";
			string laxb = "0";
			string laxc = "0";
			string laxd = "0";
			string laxe = "0";
			string laxf = "0";
			string laxg = "0";
			string laxh = "0";
			string laxi = "0";

			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAX1) > 0)
			{
				lax1 = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAX2) > 0)
			{
				lax2 = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAX3) > 0)
			{
				lax3 = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAX4) > 0)
			{
				lax4 = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXA) > 0)
			{
				laxa = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXB) > 0)
			{
				laxb = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXC) > 0)
			{
				laxc = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXD) > 0)
			{
				laxd = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXE) > 0)
			{
				laxe = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXF) > 0)
			{
				laxf = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXG) > 0)
			{
				laxg = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXH) > 0)
			{
				laxh = "1";
			}
			if(((int)ProductConfiguration.ActivePackage & (int)ProductPackage.LAXI) > 0)
			{
				laxi = "1";
			}

			dictionary.Add("LAX1", lax1);
			dictionary.Add("LAX2", lax2);
			dictionary.Add("LAX3", lax3);
			dictionary.Add("LAX4", lax4);
			dictionary.Add("LAXA", laxa);
			dictionary.Add("LAXB", laxb);
			dictionary.Add("LAXC", laxc);
			dictionary.Add("LAXD", laxd);
			dictionary.Add("LAXE", laxe);
			dictionary.Add("LAXF", laxf);
			dictionary.Add("LAXG", laxg);
			dictionary.Add("LAXH", laxh);
			dictionary.Add("LAXI", laxi);
		}

		private void GenerateGodChallengeDetails(Dictionary<string, string> dictionary)
		{
			foreach(var godChallenge in CustomGameDataLookup.GetAllGodChallenges())
			{
				string enabled = "0";

				if(GameState.Option.EnabledGodChallenges.Contains(godChallenge))
				{
					enabled = "1";
				}

				dictionary.Add(godChallenge.DebugName, enabled);
			}
		}
		#endregion  //Properties History Methods

		#region Application Session Init Methods
		public void ApplicationSessionBegin()
		{
			if(m_applicationSessionGuid != Guid.Empty)
			{
				return;
			}

			m_applicationSessionGuid = Guid.NewGuid();

			ulong steamId = 0;

			if (SteamManager.AppUsesSteam)
			{
				CSteamID playerSteamID = SteamManager.GetSteamID();
				if (playerSteamID.IsValid())
				{
					steamId = playerSteamID.m_SteamID;
				}
			}			
			
			TeleMsg newMsg = GetNodeFromPool();
			string platformStr = string.Empty;
#if UNITY_WIN
			platformStr = "WIN";
#elif UNITY_MAC_OSX_INTEL
			platformStr = "MAC_INTEL";
#elif UNITY_MAC_OSX_PPC
			platformStr = "MAC_PPC";
#endif
			int buildType = 0;
#if OBSIDIAN_DEVELOPMENT_RELEASE
			buildType = 1;
#elif OBSIDIAN_EXTERNAL_RELEASE
			buildType = 2;
#endif

			newMsg.ID = (uint)ETelemetry.ApplicationSessionBegin;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.ApplicationSessionBegin).ToString(); ;
			AddGuid(ref newMsg, "ApplicationSessionGuid", m_applicationSessionGuid);
			AddString(ref newMsg, "SteamId", steamId.ToString());
			AddString(ref newMsg, "IpAddress", m_externalIpAddress);
			AddString(ref newMsg, "MACAddress", GetMacAddress());
			AddString(ref newMsg, "BuildVersion", ProductConfiguration.GetVersion());
			AddString(ref newMsg, "SystemLocale", CultureInfo.CurrentCulture.ThreeLetterISOLanguageName);
			AddString(ref newMsg, "Language", GameState.Option.LanguageName);
			AddString(ref newMsg, "Platform", platformStr);
			AddString(ref newMsg, "TimeZone", TimeZone.CurrentTimeZone.StandardName);

			//Hardware dictionary
			Dictionary<string, string> hardwareInfo = new Dictionary<string, string>();
			hardwareInfo.Add("OS", SystemInfo.operatingSystem.ToString());
			hardwareInfo.Add("CPUType", SystemInfo.processorType.ToString());
			hardwareInfo.Add("CPUCount", SystemInfo.processorCount.ToString());
			hardwareInfo.Add("SystemMemory", SystemInfo.systemMemorySize.ToString());
			hardwareInfo.Add("GPUDevice", SystemInfo.graphicsDeviceName.ToString());
			hardwareInfo.Add("GPUVersion", SystemInfo.graphicsDeviceVersion.ToString());
			hardwareInfo.Add("GPUMemory", SystemInfo.graphicsMemorySize.ToString());

			string jsonString = JsonConvert.SerializeObject(hardwareInfo);

			AddString(ref newMsg, "Hardware", jsonString);
			AddInt(ref newMsg, "BuildType", buildType);

			if(SendMessage(newMsg))
			{
				Debug.Log("Analytics: Application Session Begin " + m_applicationSessionGuid);
			}
		}
		#endregion  //Application Init Methods

		#region Application Session Teardown Methods
		public void ApplicationSessionEnd(EApplicationEndType endType)
		{
			if(m_applicationSessionGuid == Guid.Empty)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();
			string endTypeStr = string.Empty;
			switch(endType)
			{
				case EApplicationEndType.EndFrontend:
				{
					endTypeStr = "frontend exit";
				}
				break;
				case EApplicationEndType.EndIngame:
				{
					endTypeStr = "ingame exit";
				}
				break;
				case EApplicationEndType.EndTelemetryDisabled:
				{
					endTypeStr = "telemetry exit";
				}
				break;
				default:
				{
					endTypeStr = "invalid exit";
				}
				break;
			}

			newMsg.ID = (uint)ETelemetry.ApplicationSessionEnd;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.ApplicationSessionEnd).ToString(); ;
			AddGuid(ref newMsg, "ApplicationSessionGuid", m_applicationSessionGuid);
			AddString(ref newMsg, "EndCode", endTypeStr);

			if(SendMessage(newMsg))
			{
				Debug.Log("Analytics: Application Session End " + m_applicationSessionGuid);
			}

			m_applicationSessionGuid = Guid.Empty;
			m_currentPlayerGuid = Guid.Empty;
			m_previousPlayerGuid = Guid.Empty;
		}
		#endregion  //Application Teardown Methods
		
		#region Game Session Init Methods
		public void GameSessionBegin(Guid playerGuid, bool newGame, bool loadedGame, bool onTelemetryEnabled)
		{
			m_gameSessionNewGame = newGame;
			m_gameSessionLoadedGame = loadedGame;

			if(m_applicationSessionGuid == Guid.Empty)
			{
				if(AnalyticsEnabled)
				{
					Debug.Log("Analytics: GameSessionBegin: invalid application session!");
				}
				return;
			}

			if(m_gameSessionGuid != Guid.Empty)
			{
				Debug.Log("Analytics: GameSessionBegin: stomping previous game session!");
				return;
			}

			m_currentPlayerGuid		= playerGuid;
			m_gameSessionGuid		= Guid.NewGuid();

			bool isPlayerGuidSame = false;
			if(m_currentPlayerGuid == m_previousPlayerGuid)
			{
				isPlayerGuidSame		= true;		//Include in GameSessionBegin msg to determine reload vs new
			}
			m_previousPlayerGuid = m_currentPlayerGuid;

			TeleMsg newMsg = GetNodeFromPool();
			++m_global_MasterStateId;
			++m_global_PartyStateId;
			OptionsStateEvent(false);
			ProgressionStateEvent("initial_state", "0", false);
			ShipStateEvent(false);

			PartyManager party = PartyManager.Instance;
			if(party != null)
			{
				List<PartyMember> partyMembers = party.GetActivePrimaryPartyMembers();
				for(int i = 0; i < partyMembers.Count; ++i)
				{
					PartyMember pm = partyMembers[i];
					if(pm == null)
					{
						continue;
					}
					
					++m_global_MemberStateId;
					WeaponStateEvent(pm, false);
					ArmorStateEvent(pm, false);

					if(pm.GetComponent<Player>() != null)
					{
						PetStateEvent(pm, false);
					}
					CharacterStateEvent(pm.gameObject, ECharacterUpdateType.InitialState, false);
					MemberStateEvent(pm.gameObject.GetObjectID(), false);
				}
			}

			PartyStateEvent();

			//Game Session Begin
			newMsg.ID = (uint)ETelemetry.GameSessionBegin;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.GameSessionBegin).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "ApplicationSessionGuid", m_applicationSessionGuid);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "Difficulty", GameState.Option.Difficulty.ToString());
			AddInt(ref newMsg, "NewGame", (newGame == true ? 1 : 0));
			AddInt(ref newMsg, "LoadGame", (loadedGame == true ? 1 : 0));
			AddInt(ref newMsg, "ReloadGame", (isPlayerGuidSame == true ? 1 : 0));
			AddInt(ref newMsg, "OnTelemetryEnabled", (onTelemetryEnabled == true ? 1 : 0));
			AddInt(ref newMsg, "TrialOfIron", (GameState.Option.TrialOfIron == true ? 1 : 0));
			AddInt(ref newMsg, "ExpertMode", (GameState.Option.Expert == true ? 1 : 0));
			AddInt(ref newMsg, "Cheats", (GameState.Instance.CheatsEnabled == true ? 1 : 0));
			AddGuid(ref newMsg, "SaveGuid", m_saveGuid);
			AddString(ref newMsg, "SaveName", m_saveName);

			//DLC
			Dictionary<string, string> dlcDictionary = new Dictionary<string, string>();
			GenerateDLCDetails(dlcDictionary);

			string dlcJsonString = JsonConvert.SerializeObject(dlcDictionary);
			AddString(ref newMsg, "DLC", dlcJsonString);

			//GodChallenge
			Dictionary<string, string> challengeDictionary = new Dictionary<string, string>();
			GenerateGodChallengeDetails(challengeDictionary);
			string challengeJsonString = JsonConvert.SerializeObject(challengeDictionary);

			AddString(ref newMsg, "GodChallenges", challengeJsonString);

			if(SendMessage(newMsg))
			{
				Debug.Log("Analytics: Game Session Begin " + m_gameSessionGuid);
			}
		}
		#endregion  //Game Init Methods

		#region Game Session Teardown Methods
		public void GameSessionEnd(EGameEndType endType)
		{
			if(m_gameSessionGuid == Guid.Empty)
			{
				return;
			}

			if(m_currentPlayerGuid == Guid.Empty)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();
			string endTypeStr = string.Empty;
			switch(endType)
			{
				case EGameEndType.EndFrontend:
				{
					endTypeStr = "frontend exit";
				}
				break;
				case EGameEndType.EndReload:
				{
					endTypeStr = "loadgame exit";
				}
				break;
				case EGameEndType.EndTelemetryDisabled:
				{
					endTypeStr = "telemetry exit";
				}
				break;
				default:
				{
					endTypeStr = "invalid exit";
				}
				break;
			}

			newMsg.ID = (uint)ETelemetry.GameSessionEnd;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.GameSessionEnd).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "ApplicationSessionGuid", m_applicationSessionGuid);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "EndCode", endTypeStr);

			if(SendMessage(newMsg))
			{
				Debug.Log("Analytics: Game Session End " + m_gameSessionGuid);
			}

			ResetTracking();
		}
		#endregion  //Game Teardown Methods

		#region Map Events
		public void MapEnter(MapGameData map)
		{
			//Called on new game as well
			if(m_gameSessionGuid == Guid.Empty)
			{
				if(AnalyticsEnabled)
				{
					Debug.Log("Analytics: MapEnter: invalid game session!");
				}
				return;
			}

			Guid oldMapGuid		= map.ID;
			string oldName		= m_mapName;
			m_mapName		= map.ToString();

			TeleMsg newMsg	= GetNodeFromPool();
			
			float oldAvgFPS;
			float combatAvgFPS;
			GetFPSStats(out oldAvgFPS, out combatAvgFPS);

			newMsg.ID = (uint)ETelemetry.MapEnter;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.MapEnter).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "NewMapName", m_mapName);
			AddString(ref newMsg, "OldMapName", oldName);
			AddDouble(ref newMsg, "OldMapAverageFPS", oldAvgFPS);
			AddDouble(ref newMsg, "OldMapAverageCombatFPS", combatAvgFPS);
			SendMessage(newMsg);

			ResetFPSTracking();
			m_FPSAllowCapture = true;
		}

		public void SetLoadGameData(Guid saveGuid, string saveName)
		{
			m_saveGuid = saveGuid;
			m_saveName = saveName;
		}

		public void SavedGame(Guid saveGuid, string saveName, SaveLoadManager.SaveGameType saveType)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.SavedGame;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.SavedGame).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddGuid(ref newMsg, "SaveGuid", saveGuid);
			AddString(ref newMsg, "SaveName", saveName);
			AddString(ref newMsg, "SaveType", saveType.ToString());
			SendMessage(newMsg);
		}
		#endregion  //Map Events

		#region Character Events
		public void CharacterAttack(GameObject attacker, AttackBase attack)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid attackerGuid	= attacker.GetObjectID();
			Vector3 attackerPos	= attacker.transform.position;
			//^has to be set outside the newMsg
			m_characterAttackId++;
			m_attackIdTracker[attackerGuid] = m_characterAttackId;

			newMsg.ID = (uint)ETelemetry.CharacterAttack;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CharacterAttack).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "AttackId", m_characterAttackId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddGuid(ref newMsg, "AttackerGuid", attackerGuid);
			AddString(ref newMsg, "AttackerName", attacker.name);
			AddString(ref newMsg, "AttackType", attack.GetAnalyticName());
			AddDouble(ref newMsg, "AttackerPosX", attackerPos.x);
			AddDouble(ref newMsg, "AttackerPosY", attackerPos.y);
			AddDouble(ref newMsg, "AttackerPosZ", attackerPos.z);
			AddString(ref newMsg, "AttackDataName", attack.AttackData.DebugName);
			SendMessage(newMsg);
		}

		public void CharacterReceiveDamage(GameObject target, float damage, DamageInfo damageInfo)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid targetGuid		= target.GetObjectID();
			Vector3 targetPos	= target.transform.position;

			Guid attackerGuid = Guid.Empty;
			if(damageInfo != null && damageInfo.Attacker != null)
			{
				attackerGuid		= damageInfo.Attacker.GetObjectID();
			}
			int sourceId = GetAttackSourceId(attackerGuid);

			//Character Damaged
			newMsg.ID = (uint)ETelemetry.CharacterDamaged;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CharacterDamaged).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "DamageId", ++m_characterDamageId);
			AddInt(ref newMsg, "SourceId", sourceId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddGuid(ref newMsg, "TargetGuid", targetGuid);
			AddString(ref newMsg, "TargetName", target.name);
			AddString(ref newMsg, "DamageAmount", damage.ToString());
			AddDouble(ref newMsg, "TargetPosX", targetPos.x);
			AddDouble(ref newMsg, "TargetPosY", targetPos.y);
			AddDouble(ref newMsg, "TargetPosZ", targetPos.z);
			SendMessage(newMsg);
		}

		public void CharacterReceiveInjury(GameObject target, Guid sourceGuid, string sourceName, int injuryCount, 
										bool fatalInjury)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid targetGuid		= target.GetObjectID();
			Vector3 targetPos	= target.transform.position;
			int sourceId		= GetAttackSourceId(sourceGuid);

			newMsg.ID = (uint)ETelemetry.CharacterReceiveInjury;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CharacterReceiveInjury).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "DamageId", m_characterDamageId);
			AddInt(ref newMsg, "SourceId", sourceId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddGuid(ref newMsg, "TargetGuid", targetGuid);
			AddString(ref newMsg, "TargetName", target.name);
			AddDouble(ref newMsg, "TargetPosX", targetPos.x);
			AddDouble(ref newMsg, "TargetPosY", targetPos.y);
			AddDouble(ref newMsg, "TargetPosZ", targetPos.z);
			AddInt(ref newMsg, "InjuryCount", injuryCount);
			AddInt(ref newMsg, "FatalInjury", (fatalInjury == true ? 1 : 0));
			AddGuid(ref newMsg, "SourceGuid", sourceGuid);
			AddString(ref newMsg, "SourceName", sourceName);
			SendMessage(newMsg);
		}

		public void CombatAbilityUsed(GameObject abilityUser, bool isPartyMember, GenericAbility ability, GameObject target, Vector3 targetPosition)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			if(ability.IsPassiveOrModal)
			{
				return;
			}

			if(isPartyMember)
			{
				//Only care about abilities that can be used by the player
				if(ability.IsVisibleOnUI == false || ability.TriggeredAutomatically)
				{
					return;
				}
			}
			else
			{
				//NPCs can only use abilities in Combat right now
				if(m_inCombat == false)
				{
					return;
				}
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid abilityUserGuid	= abilityUser.GetObjectID();
			Guid targetGuid		= target ? target.GetObjectID() : Guid.Empty;
			string targetName	= target ? target.name : string.Empty;
			//^has to be set outside the newMsg
			m_characterAttackId++;
			m_attackIdTracker[abilityUserGuid] = m_characterAttackId;

			int emp = ability.Empowered ? 1 : 0;
			newMsg.ID = (uint)ETelemetry.CombatAbilityUsed;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CombatAbilityUsed).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "AbilityUseId", ++m_abilityUseId);
			AddInt(ref newMsg, "Empowered", emp);
			AddInt(ref newMsg, "AttackId", m_characterAttackId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddGuid(ref newMsg, "AbilityUserGuid", abilityUserGuid);
			AddString(ref newMsg, "AbilityUserName", abilityUser.name);
			AddString(ref newMsg, "AbilityName", ability.DebugName);
			AddGuid(ref newMsg, "TargetGuid", targetGuid);
			AddString(ref newMsg, "TargetName", targetName);
			AddDouble(ref newMsg, "TargetPosX", targetPosition.x);
			AddDouble(ref newMsg, "TargetPosY", targetPosition.y);
			AddDouble(ref newMsg, "TargetPosZ", targetPosition.z);
			SendMessage(newMsg);
		}

		public void CombatStatusChanged(ECombatStatus combatStatus)
		{
			if(combatStatus == ECombatStatus.CombatStart)
			{
				m_inCombat = true;
				//Increment on start
				++m_combatEventId;

				//No need to send abilityUseId and attackId to start because they are still 0
				//Members might be using abilities though, so it is important we reset it
				m_abilityUseId = 0;
				m_combatPauseId = 0;
			}
			else		//CombatEnd
			{
				m_inCombat = false;
			}

			TeleMsg newMsg		= GetNodeFromPool();
			Vector3 playerPos	= GameState.PlayerCharacter.transform.position;

			newMsg.ID = (uint)ETelemetry.CombatStatusChanged;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CombatStatusChanged).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "CombatStatus", combatStatus.ToString());
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddDouble(ref newMsg, "PlayerPosX", playerPos.x);
			AddDouble(ref newMsg, "PlayerPosY", playerPos.y);
			AddDouble(ref newMsg, "PlayerPosZ", playerPos.z);
			SendMessage(newMsg);
		}

		public void CombatPauseChanged(bool pause)
		{
			if(pause == m_inCombatPause)
			{
				//No change
				return;
			}

			m_inCombatPause = pause;
			if(pause)
			{
				++m_combatPauseId;
			}

			TeleMsg newMsg		= GetNodeFromPool();
			int changeType		= (pause ? 1 : 0);

			newMsg.ID = (uint)ETelemetry.CombatPauseChanged;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CombatPauseChanged).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "CombatPauseId", m_combatPauseId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddInt(ref newMsg, "ChangeType", changeType);
			SendMessage(newMsg);
		}

		public void PlayerMoved(Vector3 playerPosition)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			if(playerPosition == m_previousPlayerPosition)
			{
				return;
			}

			float dist = Onyx.Math.Distance2DSquared(playerPosition, m_previousPlayerPosition);
			if(dist < MinMovementDistSq)
			{
				return;
			}

			m_previousPlayerPosition = playerPosition;

			TeleMsg newMsg = GetNodeFromPool();
			newMsg.ID = (uint)ETelemetry.PlayerMoved;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.PlayerMoved).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddDouble(ref newMsg, "PlayerPosX", playerPosition.x);
			AddDouble(ref newMsg, "PlayerPosY", playerPosition.y);
			AddDouble(ref newMsg, "PlayerPosZ", playerPosition.z);
			SendMessage(newMsg);
		}

		#region Character Events HelperFuntions
		private void GetPrimarySecondaryClassesHelper(CharacterStats stats, out string primaryString, 
														out string primarySubString, out string secondaryString, 
														out string secondarySubString)
		{
			if(stats == null)
			{
				primaryString = "None";
				primarySubString = "None";
				secondaryString = "None";
				secondarySubString = "None";
				Debug.Log("Analytics ERROR: Null Stats Object");
				return;
			}

			CharacterClassGameData primaryClass = CharacterClassGameData.Empty;
			CharacterClassGameData secondaryClass = CharacterClassGameData.Empty;
			stats.GetPrimarySecondaryClasses(out primaryClass, out secondaryClass);
			primaryString = primaryClass.ToString();
			secondaryString = secondaryClass.ToString();

			primarySubString = "None";
			CharacterSubClassGameData primarySubClass = stats.GetSubClass(primaryClass);
			if(!DataObject.IsNullOrEmpty(primarySubClass))
			{
				primarySubString = primarySubClass.ToString();
			}

			secondarySubString = "None";
			CharacterSubClassGameData secondarySubClass = stats.GetSubClass(secondaryClass);
			if(!DataObject.IsNullOrEmpty(secondarySubClass))
			{
				secondarySubString = secondarySubClass.ToString();
			}
		}

		public void CheatsEnabled(bool enabled)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg msg = GetNodeFromPool();

			msg.ID = (uint)ETelemetry.CheatsEnabled;
			msg.Version = VERSION;
			msg.Name = (ETelemetry.CheatsEnabled).ToString(); ;
			AddInt(ref msg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref msg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref msg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref msg, "MapName", m_mapName);
			AddInt(ref msg, "Enabled", (enabled == true ? 1 : 0));
			SendMessage(msg);
		}

		public void CharacterUnconscious(GameObject character, GameObject killer)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			string charState	= string.Empty;
			if(character.GetComponent<Player>() != null)
			{
				charState = "PlayerUnconscious";
			}
			else
			{
				charState = "PartyMemberUnconscious";
			}

			Guid charGuid		= character.GetObjectID();
			Vector3 charPos		= character.transform.position;
			Guid killerGuid		= killer ? killer.GetObjectID() : Guid.Empty;
			string killerName	= killer ? killer.name : string.Empty;
			Vector3 killerPos	= killer ? killer.transform.position : Vector3.zero;
			int sourceId		= GetAttackSourceId(killerGuid);

			//Character Unconscious
			newMsg.ID = (uint)ETelemetry.CharacterUnconscious;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CharacterUnconscious).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "CharacterState", charState);
			AddInt(ref newMsg, "UnconsciousId", ++m_unconsciousId);
			AddInt(ref newMsg, "SourceId", sourceId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddGuid(ref newMsg, "CharacterGuid", charGuid);
			AddString(ref newMsg, "CharacterName", character.name);
			AddDouble(ref newMsg, "CharacterPosX", charPos.x);
			AddDouble(ref newMsg, "CharacterPosY", charPos.y);
			AddDouble(ref newMsg, "CharacterPosZ", charPos.z);
			AddGuid(ref newMsg, "KillerGuid", killerGuid);
			AddString(ref newMsg, "KillerName", killerName);
			AddDouble(ref newMsg, "KillerPosX", killerPos.x);
			AddDouble(ref newMsg, "KillerPosY", killerPos.y);
			AddDouble(ref newMsg, "KillerPosZ", killerPos.z);
			SendMessage(newMsg);
		}

		public void CharacterDeath(GameObject character, GameObject killer)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();

			Guid charGuid		= character.GetObjectID();
			Vector3 charPos		= character.transform.position;
			Guid killerGuid		= killer ? killer.GetObjectID() : Guid.Empty;
			string killerName	= killer ? killer.name : string.Empty;
			Vector3 killerPos	= killer ? killer.transform.position : Vector3.zero;
			int sourceId		= GetAttackSourceId(killerGuid);
			string charState	= string.Empty;
			if(character.GetComponent<Player>() != null)
			{
				charState = "PlayerDead";
			}
			else
			{
				charState = "PartyMemberDead";
			}

			newMsg.ID = (uint)ETelemetry.CharacterDeath;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.CharacterDeath).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "CharacterState", charState);
			AddInt(ref newMsg, "UnconsciousId", ++m_unconsciousId);
			AddInt(ref newMsg, "SourceId", sourceId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddGuid(ref newMsg, "CharacterGuid", charGuid);
			AddString(ref newMsg, "CharacterName", character.name);
			AddDouble(ref newMsg, "CharacterPosX", charPos.x);
			AddDouble(ref newMsg, "CharacterPosY", charPos.y);
			AddDouble(ref newMsg, "CharacterPosZ", charPos.z);
			AddGuid(ref newMsg, "KillerGuid", killerGuid);
			AddString(ref newMsg, "KillerName", killerName);
			AddDouble(ref newMsg, "KillerPosX", killerPos.x);
			AddDouble(ref newMsg, "KillerPosY", killerPos.y);
			AddDouble(ref newMsg, "KillerPosZ", killerPos.z);
			SendMessage(newMsg);
		}

		public void KillCreature(GameObject creature, GameObject killer, DamageInfo damageInfo)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid creatureGuid	= creature.GetObjectID();
			Vector3 creaturePos	= creature.transform.position;
			Guid killerGuid		= killer ? killer.GetObjectID() : Guid.Empty;
			string killerName	= killer ? killer.name : string.Empty;
			Vector3 killerPos	= killer ? killer.transform.position : Vector3.zero;
			string damageAmount	= damageInfo == null ? ("0") : damageInfo.DamageAmount.ToString();
			int sourceId		= GetAttackSourceId(killerGuid);

			newMsg.ID = (uint)ETelemetry.KillCreature;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.KillCreature).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "EnemyKilledId", ++m_enemyKilledId);
			AddInt(ref newMsg, "SourceId", sourceId);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddGuid(ref newMsg, "CreatureGuid", creatureGuid);
			AddString(ref newMsg, "CreatureName", creature.name);
			AddDouble(ref newMsg, "CreaturePosX", creaturePos.x);
			AddDouble(ref newMsg, "CreaturePosY", creaturePos.y);
			AddDouble(ref newMsg, "CreaturePosZ", creaturePos.z);
			AddString(ref newMsg, "DamageAmount", damageAmount);
			AddGuid(ref newMsg, "KillerGuid", killerGuid);
			AddString(ref newMsg, "KillerName", killerName);
			AddDouble(ref newMsg, "KillerPosX", killerPos.x);
			AddDouble(ref newMsg, "KillerPosY", killerPos.y);
			AddDouble(ref newMsg, "KillerPosZ", killerPos.z);
			SendMessage(newMsg);

		}

		public void QuestUpdated(Quest quest, EQuestState questState)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid questGuid		= quest.ID;
			string questName	= quest.DebugName;
			string questType	= quest.GetQuestType().ToString();
			string questStateStr	= string.Empty;
			bool sendMasterState = false;
			switch(questState)
			{
				case EQuestState.QuestStart:
				{
					questStateStr = "quest_start";
					sendMasterState = true;
				}
				break;
				case EQuestState.QuestUpdate:
				{
					questStateStr = "quest_update";
				}
				break;
				case EQuestState.QuestUpdateNoLog:
				{
					questStateStr = "quest_update_no_log";
				}
				break;
				case EQuestState.QuestComplete:
				{
					questStateStr = "quest_complete";
					sendMasterState = true;
				}
				break;
				case EQuestState.QuestFailed:
				{
					questStateStr = "quest_failed";
					sendMasterState = true;
				}
				break;
				case EQuestState.QuestAddendum:
				{
					questStateStr = "quest_addendum";
				}
				break;
				default:
				{
					questStateStr = "quest_error";
				}
				break;
			}

			newMsg.ID = (uint)ETelemetry.QuestUpdated;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.QuestUpdated).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddGuid(ref newMsg, "QuestGuid", questGuid);
			AddString(ref newMsg, "QuestName", questName);
			AddString(ref newMsg, "QuestType", questType);
			AddString(ref newMsg, "QuestState", questStateStr);
			SendMessage(newMsg);

			//When a Quest starting or ending, increment the MasterStateId and add a ProgressionState event
			if(sendMasterState)
			{
				++m_global_MasterStateId;
				ProgressionStateEvent(questName, questStateStr, true);
			}
		}

		public void PartyDeath()
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();
			Health playerHealth = GameState.PlayerCharacter.GetComponent<Health>();
			bool isPlayerDead = true;
			if(playerHealth != null &&
				!playerHealth.IsDead)
			{
				isPlayerDead = false;
			}
			Vector3 playerPos	= GameState.PlayerCharacter.transform.position;
			int isPlayerDeadInt	= (isPlayerDead ? 1 : 0);

			newMsg.ID = (uint)ETelemetry.PartyDeath;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.PartyDeath).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "CombatEventId", m_combatEventId);
			AddInt(ref newMsg, "PlayerDead", isPlayerDeadInt);
			AddDouble(ref newMsg, "PlayerPosX", playerPos.x);
			AddDouble(ref newMsg, "PlayerPosY", playerPos.y);
			AddDouble(ref newMsg, "PlayerPosZ", playerPos.z);
			SendMessage(newMsg);
		}

		public void ItemAcquired(Item item)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			if(GameState.IsLoading || m_gameSessionGuid == Guid.Empty)	//On new game this is null. Use Guid == Empty instead
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid itemGuid		= item.GetUniqueID();
			Vector3 playerPos	= GameState.PlayerCharacter.transform.position;

			newMsg.ID = (uint)ETelemetry.ItemAcquired;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.ItemAcquired).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "ItemAcquiredId", ++m_itemAcquiredId);
			AddGuid(ref newMsg, "ItemGuid", itemGuid);
			AddString(ref newMsg, "ItemName", item.GetDebugName());
			AddString(ref newMsg, "WindowName", m_windowName);
			AddDouble(ref newMsg, "PlayerPosX", playerPos.x);
			AddDouble(ref newMsg, "PlayerPosY", playerPos.y);
			AddDouble(ref newMsg, "PlayerPosZ", playerPos.z);
			SendMessage(newMsg);
		}

		public void ItemUsed(Consumable item, GameObject target)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			if(!PartyManager.Instance.IsActivePartyMember(target))
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid itemGuid		= item.GetUniqueID();
			Guid targetGuid		= target.GetObjectID();
			Vector3 targetPos	= target.transform.position;
			int combatStatus	= (m_inCombat == true ? 1 : 0);

			newMsg.ID = (uint)ETelemetry.ItemUsed;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.ItemUsed).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "ItemUsedId", ++m_itemUsedId);
			AddInt(ref newMsg, "CombatStatus", combatStatus);
			AddGuid(ref newMsg, "ItemGuid", itemGuid);
			AddString(ref newMsg, "ItemName", item.GetDebugName());
			AddString(ref newMsg, "ItemType", item.ConsumableType.ToString());
			AddGuid(ref newMsg, "TargetGuid", targetGuid);
			AddString(ref newMsg, "TargetName", target.name);
			AddDouble(ref newMsg, "TargetPosX", targetPos.x);
			AddDouble(ref newMsg, "TargetPosY", targetPos.y);
			AddDouble(ref newMsg, "TargetPosZ", targetPos.z);
			SendMessage(newMsg);
		}

		public void PartyChange(GameObject gameObject, PartyMemberStatus newStatus)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			if(GameState.IsLoading)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();

			Guid objectId		= gameObject.GetObjectID();
			Vector3 objectPos	= gameObject.transform.position;

			newMsg.ID = (uint)ETelemetry.PartyChange;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.PartyChange).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "PartyChangeId", ++m_partyChangeId);
			AddGuid(ref newMsg, "PartyMemberGuid", objectId);
			AddString(ref newMsg, "PartyMemberName", gameObject.name);
			AddString(ref newMsg, "NewStatus", newStatus.ToString());
			SendMessage(newMsg);

			++m_global_MasterStateId;
			++m_global_PartyStateId;
			++m_global_MemberStateId;
			if(newStatus == PartyMemberStatus.Active)
			{
				PartyMember pm = gameObject.GetComponent<PartyMember>();
				WeaponStateEvent(pm, false);
				ArmorStateEvent(pm, false);
				CharacterStateEvent(gameObject, ECharacterUpdateType.InitialState, false);
				MemberStateEvent(pm.gameObject.GetObjectID(), false);
			}
			else
			{
				//Removed from active party, remove tracker
				m_partyMemberTracker.Remove(objectId);
			}
			PartyStateEvent();
		}

		public void ConversationStateChanged(EConversationState convState, string convName)
		{
			TeleMsg newMsg = GetNodeFromPool();

			string convStateStr = string.Empty;
			float convTime = 0.0f;
			if(convState == EConversationState.ConversationStart)
			{
				//Conversation Start
				++m_conversationId;
				m_inConversation = true;
				m_conversationTimeElapsed = 0.0f;
				m_conversationNodeElapsed = 0.0f;
				convStateStr = "conv_start";
				m_convResponseStepId = 0;
			}
			else
			{
				if(!m_inConversation)
				{
					return;
				}
				//Conversation End
				m_inConversation = false;
				convTime = m_conversationTimeElapsed;
				convStateStr = "conv_end";
			}

			newMsg.ID = (uint)ETelemetry.ConversationState;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.ConversationState).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "ConversationId", m_conversationId);
			AddString(ref newMsg, "ConversationState", convStateStr);
			AddString(ref newMsg, "ConversationName", convName);
			AddDouble(ref newMsg, "ConversationTime", convTime);
			SendMessage(newMsg);
		}

		public void ConversationResponse(string convName, string currentNode, string responseNode)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg						= GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.ConversationResponse;
			newMsg.Version						= VERSION;
			newMsg.Name = (ETelemetry.ConversationResponse).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "ConversationId", m_conversationId);
			AddString(ref newMsg, "ConversationName", convName);
			AddString(ref newMsg, "CurrentNode", currentNode);
			AddString(ref newMsg, "ResponseNode", responseNode);
			AddInt(ref newMsg, "ConvStepId", ++m_convResponseStepId);
			AddDouble(ref newMsg, "DecisionTime", m_conversationNodeElapsed);
			SendMessage(newMsg);

			//Reset the decision timer
			m_conversationNodeElapsed = 0.0f;
		}

		public void CachePartyEquipment(Dictionary<Guid, List<EquipmentNode>> equipmentList)
		{
			equipmentList.Clear();

			List<PartyMember> party = PartyManager.Instance.GetActivePrimaryPartyMembers();
			for(int i = 0; i < party.Count; ++i)
			{
				PartyMember pm = party[ i ];
				if(pm == null)
				{
					continue;
				}

				Equipment eq = pm.AIController.Equipment;
				if(eq == null)
				{
					continue;
				}

				EquipmentSet eqSet = eq.CurrentItems;
				if(eqSet == null)
				{
					continue;
				}

				Guid ownerId = pm.gameObject.GetObjectID();
				List<EquipmentNode> itemList = new List<EquipmentNode>();
				for(EquipmentSlot slot = EquipmentSlot.Head; (int)slot < 19; ++slot)
				{
					Equippable item = eqSet.GetItemInSlot(slot);
					if(item != null)
					{
						EquipmentNode equipment = new EquipmentNode();
						equipment.id = item.GetUniqueID();
						equipment.slot = slot;
						equipment.name = item.GetDebugName();
						itemList.Add(equipment);
					}
				}

				equipmentList.Add(ownerId, itemList);
			}
		}

		public bool SlotIsType(EquipmentSlot searchSlot, ESlotType slotType)
		{
			if(slotType == ESlotType.SlotWeapon)
			{
				if(searchSlot == EquipmentSlot.PrimaryWeapon ||
					searchSlot == EquipmentSlot.PrimaryWeapon2 ||
					searchSlot == EquipmentSlot.SecondaryWeapon ||
					searchSlot == EquipmentSlot.SecondaryWeapon2)
				{
					return true;
				}
			}
			else if(slotType == ESlotType.SlotArmor)
			{
				if(searchSlot == EquipmentSlot.Head ||
					searchSlot == EquipmentSlot.Armor ||
					searchSlot == EquipmentSlot.Neck ||
					searchSlot == EquipmentSlot.Waist ||
					searchSlot == EquipmentSlot.Hands ||
					searchSlot == EquipmentSlot.Feet ||
					searchSlot == EquipmentSlot.LeftRing ||
					searchSlot == EquipmentSlot.RightRing ||
					searchSlot == EquipmentSlot.GrimoireOrTrinket ||
					searchSlot == EquipmentSlot.Cape)
				{
					return true;
				}
			}
			else if(slotType == ESlotType.SlotPet)
			{
				if(searchSlot == EquipmentSlot.Pet)
				{
					return true;
				}
			}

			return false;
		}

		private bool CompareItemsChanged(List<EquipmentNode> itemList1, List<EquipmentNode> itemList2, ESlotType slotType)
		{
			for(int i = 0; i < itemList1.Count; ++i)
			{
				EquipmentNode node1 = itemList1[ i ];
				if(!SlotIsType(node1.slot, slotType))
				{
					continue;
				}

				EquipmentSlot slot = node1.slot;
				Guid id = node1.id;

				bool foundMatch = false;
				for(int j = 0; j < itemList2.Count; ++j)
				{
					EquipmentNode node2 = itemList2[ j ];
					if(node2.slot == slot &&
						node2.id == id)
					{
						//Found Match
						foundMatch = true;
						break;
					}
				}

				if(!foundMatch)
				{
					return true;
				}
			}

			for(int i = 0; i < itemList2.Count; ++i)
			{
				EquipmentNode node1 = itemList2[ i ];
				if(!SlotIsType(node1.slot, slotType))
				{
					continue;
				}

				EquipmentSlot slot = node1.slot;
				Guid id = node1.id;

				bool foundMatch = false;
				for(int j = 0; j < itemList1.Count; ++j)
				{
					EquipmentNode node2 = itemList1[ j ];
					if(node2.slot == slot &&
						node2.id == id)
					{
						//Found Match
						foundMatch = true;
						break;
					}
				}

				if(!foundMatch)
				{
					return true;
				}
			}

			return false;
		}

		private void HandleEquipmentChanges(Dictionary<Guid, List<EquipmentNode>> oldEquipment, Dictionary<Guid, List<EquipmentNode>> newEquipment)
        {
			foreach(KeyValuePair<Guid, List<EquipmentNode>> keyValuePair in newEquipment)
			{
				Guid ownerId = keyValuePair.Key;

				if(!oldEquipment.ContainsKey(ownerId))
				{
					//Problem
					continue;
				}

				GameObject owner = InstanceID.GetObjectByID(ownerId);
				if(owner == null)
				{
					//Problem
					continue;
				}

				PartyMember pm = owner.GetComponent<PartyMember>();

				if(pm == null)
				{
					//Problem
					continue;
				}

				++m_global_MemberStateId;
				++m_global_PartyStateId;

				bool changed = false;

				if(CompareItemsChanged(keyValuePair.Value, oldEquipment[ownerId], ESlotType.SlotWeapon))
				{
					WeaponStateEvent(pm, false);
					changed = true;
				}

				if(CompareItemsChanged(keyValuePair.Value, oldEquipment[ownerId], ESlotType.SlotArmor))
				{
					ArmorStateEvent(pm, false);
					changed = true;
				}

				if(CompareItemsChanged(keyValuePair.Value, oldEquipment[ownerId], ESlotType.SlotPet))
				{
					PetStateEvent(pm, false);
					changed = true;
				}

				if(changed)
				{
					MemberStateEvent(pm.gameObject.GetObjectID(), true);
				}
			}
		}

		public void UIHudInteraction(GameData.WindowType windowType, string windowName, bool open)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			if(m_gameSessionGuid == Guid.Empty)
			{
				//Starting new game...do not send hudUIEvents
				return;
			}

			TeleMsg newMsg	= GetNodeFromPool();

			string hudOpenId	= windowType.ToString();
			if(open == true)	//Open
			{
				++m_hudOpenId;
				m_hudOpenIdTracker[ hudOpenId ] = m_hudOpenId;
				m_windowName = windowName;
			}
			else
			{
				m_windowName = "0";
			}

			int tmpInt		= (open == true ? m_hudOpenId : GetHudOpenId(hudOpenId));
			string eventType	= (open == false ? "close_ui" : "open_ui");

			newMsg.ID = (uint)ETelemetry.UIHudInteraction;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.UIHudInteraction).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "UIHudInteractionId", ++m_hudInteractionId);
			AddString(ref newMsg, "WindowType", hudOpenId);
			AddString(ref newMsg, "WindowName", windowName);
			AddString(ref newMsg, "EventType", eventType);
			AddInt(ref newMsg, "OpenId", tmpInt);

			SendMessage(newMsg);			
			
			if(windowType == GameData.WindowType.Inventory)
			{
				if(open)
				{
					//Opening Inventory: Cache the equipment for comparison later.
					CachePartyEquipment(m_savedPartyEquipment);
				}
				else
				{
					//Closing Inventory: retrieve the new equipment. Compare to previous and send if different
					CachePartyEquipment(m_currPartyEquipment);

					HandleEquipmentChanges(m_savedPartyEquipment, m_currPartyEquipment);
				}
			}

			if(windowName == "ShipManagementWindow" && open == false)
			{
				++m_global_MasterStateId;
				ShipStateEvent(true);
			}
		}

		public void EmpowerClassResources(CharacterStats userStats)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg	= GetNodeFromPool();

			string userName	= userStats.name;
			string primary, primarySub, secondary, secondarySub;
			GetPrimarySecondaryClassesHelper(userStats, out primary, out primarySub, out secondary, out secondarySub);

			newMsg.ID = (uint)ETelemetry.EmpowerClassResources;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.EmpowerClassResources).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "UserName", userName);
			AddString(ref newMsg, "PrimaryClass", primary);
			AddString(ref newMsg, "PrimarySubClass", primarySub);
			AddString(ref newMsg, "SecondaryClass", secondary);
			AddString(ref newMsg, "SecondarySubClass", secondarySub);
			SendMessage(newMsg);
		}

		public void PlayerResting(bool isFullRestore)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newmsg = GetNodeFromPool();
			int fullRestore = (isFullRestore == true ? 1 : 0);

			newmsg.ID = (uint)ETelemetry.PlayerResting;
			newmsg.Version = VERSION;
			newmsg.Name = (ETelemetry.PlayerResting).ToString(); ;
			AddInt(ref newmsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newmsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newmsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newmsg, "MapName", m_mapName);
			AddInt(ref newmsg, "PlayerRestId", ++m_playerRestId);
			AddInt(ref newmsg, "FullRestore", fullRestore);
			SendMessage(newmsg);
		}
		#endregion  //Character Events
		#endregion  //Character Events HelperFunctions

		#region World Events
		private void GenerateShipDetails(ShipConfiguration ship, Dictionary<string, string> shipDictionary)
		{
			string captainName = "0";
			string moraleTag = "0";
			string sails = "0";
			string hull = "0";
			string cannonsFore = "0";
			string cannonsStar = "0";
			string cannonsAft = "0";
			string cannonsPort = "0";
			string flag = "0";
			string captainRank = "0";
			string boatswainRank = "0";
			string navigatorRank = "0";
			string helmsmanRank = "0";
			string deckhandRank = "0";
			string cannoneerRank = "0";
			string cookRank = "0";
			string surgeonRank = "0";
			string reserveRank = "0";

			if(ship != null)
			{
				GameObject c = ship.CaptainObject;
				if(c)
				{
					captainName = c.name;
				}

				MoraleStateType tag = ShipCrewManager.Instance.GetCurrentMoraleState();
				moraleTag = tag.ToString();

				ShipUpgradeItem s = ship.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.Sails));
				if(s != null)
				{
					sails = s.GetDebugName();
				}

				ShipUpgradeItem h = ship.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.Hull));
				if(h != null)
				{
					hull = h.GetDebugName();
				}

				ShipUpgradeItem cf = ship.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.CannonsFore));
				if(cf != null)
				{
					cannonsFore = cf.GetDebugName();
				}

				ShipUpgradeItem cs = ship.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.CannonsStarboard));
				if(cs != null)
				{
					cannonsStar = cs.GetDebugName();
				}

				ShipUpgradeItem ca = ship.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.CannonsAft));
				if(ca != null)
				{
					cannonsAft = ca.GetDebugName();
				}

				ShipUpgradeItem cp = ship.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.CannonsPort));
				if(cp != null)
				{
					cannonsPort = cp.GetDebugName();
				}

				ShipUpgradeItem f = ship.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.Flag));
				if(f != null)
				{
					flag = f.GetDebugName();
				}

				int tmpCaptainRank = ship.GetTotalJobRanks(ShipCrewJobType.Captain);
				captainRank = tmpCaptainRank.ToString();

				int tmpBoatswainRank = ship.GetTotalJobRanks(ShipCrewJobType.Boatswain);
				boatswainRank = tmpBoatswainRank.ToString();

				int tmpNavigatorRank = ship.GetTotalJobRanks(ShipCrewJobType.Navigator);
				navigatorRank = tmpNavigatorRank.ToString();

				int tmpHelmsmanRank = ship.GetTotalJobRanks(ShipCrewJobType.Helmsman);
				helmsmanRank = tmpHelmsmanRank.ToString();

				int tmpDeckhandRank = ship.GetTotalJobRanks(ShipCrewJobType.Deckhand);
				deckhandRank = tmpDeckhandRank.ToString();

				int tmpCannoneerRank = ship.GetTotalJobRanks(ShipCrewJobType.Cannoneer);
				cannoneerRank = tmpCannoneerRank.ToString();

				int tmpCookRank = ship.GetTotalJobRanks(ShipCrewJobType.Cook);
				cookRank = tmpCookRank.ToString();

				int tmpSurgeonRank = ship.GetTotalJobRanks(ShipCrewJobType.Surgeon);
				surgeonRank = tmpSurgeonRank.ToString();

				int tmpReserveRank = ship.GetTotalJobRanks(ShipCrewJobType.Reserve);
				reserveRank = tmpReserveRank.ToString();
			}

			shipDictionary.Add("CaptainName", captainName);
			shipDictionary.Add("HullHealth", ship == null ? ("0") : ship.CurrentHullHealth.ToString());
			shipDictionary.Add("SailHealth", ship == null ? ("0") : ship.CurrentSailHealth.ToString());
			shipDictionary.Add("ShipMorale", moraleTag);
			shipDictionary.Add("Sails", sails);
			shipDictionary.Add("Hull", hull);
			shipDictionary.Add("Flag", flag);
			shipDictionary.Add("CannonsFore", cannonsFore);
			shipDictionary.Add("CannonsStarboard", cannonsStar);
			shipDictionary.Add("CannonsAft", cannonsAft);
			shipDictionary.Add("CannonsPort", cannonsPort);
			shipDictionary.Add("CaptainRank", captainRank);
			shipDictionary.Add("BoatswainRank", boatswainRank);
			shipDictionary.Add("NavigatorRank", navigatorRank);
			shipDictionary.Add("HelmsmanRank", helmsmanRank);
			shipDictionary.Add("DeckhandRank", deckhandRank);
			shipDictionary.Add("CannoneerRank", cannoneerRank);
			shipDictionary.Add("CookRank", cookRank);
			shipDictionary.Add("SurgeonRank", surgeonRank);
			shipDictionary.Add("ReserveRank", reserveRank);
		}

		public void WorldMapShipState(ShipDockedState state)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();
			ShipConfiguration playerShip = ShipManager.Instance.GetActivePlayerShip();

			newMsg.ID = (uint)ETelemetry.WorldMapShipState;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.WorldMapShipState).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "ShipState", state.ToString());
			AddString(ref newMsg, "PlayerShip", (playerShip == null ? "0" : playerShip.GetDebugName()));
			SendMessage(newMsg);
		}

		public void WorldMapEncounter(WorldMapEncounterGameData encounterData)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.WorldMapEncounter;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.WorldMapEncounter).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "EncounterName", encounterData.DebugName);
			AddString(ref newMsg, "EncounterType", encounterData.EncounterType.ToString());
			SendMessage(newMsg);
		}

		public void WorldMapMovement(Vector3 playerPosition, WorldMapTransitMode transitMode)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.WorldMapMovement;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.WorldMapMovement).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "MovementMode", transitMode.ToString());
			AddDouble(ref newMsg, "PlayerPosX", playerPosition.x);
			AddDouble(ref newMsg, "PlayerPosY", playerPosition.y);
			AddDouble(ref newMsg, "PlayerPosZ", playerPosition.z);
			SendMessage(newMsg);
		}

		public void ShipAcquired(ShipConfiguration ship)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			if(GameState.IsLoading || !GameState.IsInGameSession)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.ShipChange;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.ShipChange).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "PlayerShip", (ship == null ? "0" : ship.GetDebugName()));
			SendMessage(newMsg);
		}

		public void ShipCombatResult(ShipDuelState duelState)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg		= GetNodeFromPool();
			ShipConfiguration playerShip = ShipManager.Instance.GetActivePlayerShip();
			ShipConfiguration enemyShip = null;
			EShipCombatResult result = EShipCombatResult.Error;

			if(duelState != null)
			{
				if(ShipDuelManager.IsInDeckToDeckCombat())
				{
					if(GameState.PartyDead)
					{
						result = EShipCombatResult.DeckDefeat;
					}
					else
					{
						result = EShipCombatResult.DeckVictory;
					}
				}
				else
				{
					if(duelState.Opponent != null && duelState.Opponent.CurrentHullHealth <= 0.0f)
					{
						result = EShipCombatResult.EnemySunk;
					}
					else if(duelState.Player != null && duelState.Player.CurrentHullHealth <= 0.0f)
					{
						result = EShipCombatResult.PlayerSunk;
					}
					else
					{
						result = EShipCombatResult.PlayerFlee;
					}

					if(duelState.Opponent != null)
					{
						enemyShip = duelState.Opponent.Configuration;
					}
				}
			}

			newMsg.ID = (uint)ETelemetry.ShipCombatResult;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.ShipCombatResult).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "PlayerShip", (playerShip == null ? "0" : playerShip.GetDebugName()));
			AddString(ref newMsg, "EnemyShip", (enemyShip == null ? "0" : enemyShip.GetDebugName()));
			AddString(ref newMsg, "Result", result.ToString());
			AddString(ref newMsg, "EnemySuperior", (ShipDuelManager.Instance.IsEnemySuperior == true ? "1" : "0"));
			SendMessage(newMsg);
		}
		#endregion  //World Events

		#region State Events
		private void MasterStateEvent()
		{
			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Master;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Master).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddInt(ref newMsg, "PartyStateId", m_global_PartyStateId);
			AddInt(ref newMsg, "ShipStateId", m_global_ShipStateId);
			AddInt(ref newMsg, "OptionsStateId", m_global_OptionsStateId);
			AddInt(ref newMsg, "ProgressionStateId", m_global_ProgressionStateId);
			SendMessage(newMsg);
		}

		private void PartyStateEvent()
		{
			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Party;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Party).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddInt(ref newMsg, "PartyStateId", m_global_PartyStateId);

			OnyxInt totalWorth = 0;
			foreach(Item item in PartyManager.Instance.GetAllPartyItems(true))
			{
				totalWorth = totalWorth + item.GetBuyValue();
			}
			AddInt(ref newMsg, "TotalPartyWorth", totalWorth.Value);

			int member1 = -1;
			int member2 = -1;
			int member3 = -1;
			int member4 = -1;
			int member5 = -1;
			var e = m_partyMemberTracker.GetEnumerator();
			int i = 1;
			while(e.MoveNext())
			{
				switch(i)
				{
					case 1:
					{
						member1 = e.Current.Value.m_memberStateId;
					}
					break;
					case 2:
					{
						member2 = e.Current.Value.m_memberStateId;
					}
					break;
					case 3:
					{
						member3 = e.Current.Value.m_memberStateId;
					}
					break;
					case 4:
					{
						member4 = e.Current.Value.m_memberStateId;
					}
					break;
					case 5:
					{
						member5 = e.Current.Value.m_memberStateId;
					}
					break;
					default:
					break;
				}
				++i;
			}

			AddInt(ref newMsg, "MemberStateId1", member1);
			AddInt(ref newMsg, "MemberStateId2", member2);
			AddInt(ref newMsg, "MemberStateId3", member3);
			AddInt(ref newMsg, "MemberStateId4", member4);
			AddInt(ref newMsg, "MemberStateId5", member5);
			SendMessage(newMsg);
			MasterStateEvent();
		}

		private void MemberStateEvent(Guid objectGuid, bool updatePartyEvent)
		{
			if(!m_partyMemberTracker.ContainsKey(objectGuid))
			{
				StateTracker newTracker = new StateTracker();
				m_partyMemberTracker.Add(objectGuid, newTracker);
			}
			m_partyMemberTracker[objectGuid].m_memberStateId = m_global_MemberStateId;

			TeleMsg newMsg		= GetNodeFromPool();

			string memberName	= string.Empty;
			int charLevel		= 0;
			int charExp			= 0;
			GameObject charObj	= InstanceID.GetObjectByID(objectGuid);
			if(charObj)
			{
				memberName		= charObj.name;
				CharacterStats charStats = charObj.GetComponent<CharacterStats>();
				if(charStats)
				{
					charLevel = charStats.Level;
					charExp	= charStats.Experience;
				}
			}

			newMsg.ID = (uint)ETelemetry.StateEvent_Member;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Member).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "PartyStateId", m_global_PartyStateId);
			AddInt(ref newMsg, "MemberStateId", m_global_MemberStateId);
			AddInt(ref newMsg, "ArmorStateId", m_partyMemberTracker[objectGuid].m_armorStateId);
			AddInt(ref newMsg, "WeaponStateId", m_partyMemberTracker[objectGuid].m_weaponStateId);
			AddInt(ref newMsg, "PetStateId", m_partyMemberTracker[objectGuid].m_petStateId);
			AddInt(ref newMsg, "CharacterStateId", m_partyMemberTracker[objectGuid].m_characterStateId);
			AddString(ref newMsg, "CharacterName", memberName);
			AddInt(ref newMsg, "Level", charLevel);
			AddInt(ref newMsg, "Experience", charExp);
			SendMessage(newMsg);

			if(updatePartyEvent)
			{
				++m_global_MasterStateId;
				PartyStateEvent();
			}
		}

		private void WeaponStateEvent(PartyMember partyMember, bool updateMemberEvent)
		{
			Guid objectGuid = partyMember.gameObject.GetObjectID();

			++m_global_WeaponStateId;
			if(!m_partyMemberTracker.ContainsKey(objectGuid))
			{
				StateTracker newTracker = new StateTracker();
				m_partyMemberTracker.Add(objectGuid, newTracker);
			}
			m_partyMemberTracker[objectGuid].m_weaponStateId = m_global_WeaponStateId;

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Weapon;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Weapon).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MemberStateId", m_global_MemberStateId);
			AddInt(ref newMsg, "WeaponStateId", m_partyMemberTracker[objectGuid].m_weaponStateId);

			Equipment eq = partyMember.AIController.Equipment;
			if(eq == null)
			{
				return;
			}

			EquipmentSet eqSet = eq.CurrentItems;
			if(eqSet == null)
			{
				return;
			}

			string primaryWeapon1 = "0";
			string primaryWeapon2 = "0";
			string secondaryWeapon1 = "0";
			string secondaryWeapon2 = "0";
			for(EquipmentSlot slot = EquipmentSlot.Head; (int)slot < 19; ++slot)
			{
				Equippable item = eqSet.GetItemInSlot(slot);
				if(item == null)
				{
					continue;
				}

				switch(item.EquippedSlot)
				{
					case EquipmentSlot.PrimaryWeapon:
					{
						primaryWeapon1 = item.GetDebugName();
					}
					break;
					case EquipmentSlot.PrimaryWeapon2:
					{
						primaryWeapon2 = item.GetDebugName();
					}
					break;
					case EquipmentSlot.SecondaryWeapon:
					{
						secondaryWeapon1 = item.GetDebugName();
					}
					break;
					case EquipmentSlot.SecondaryWeapon2:
					{
						secondaryWeapon2 = item.GetDebugName();
					}
					break;
					default:
					break;
				}
			}
			AddString(ref newMsg, "PrimaryWeapon1", primaryWeapon1);
			AddString(ref newMsg, "PrimaryWeapon2", primaryWeapon2);
			AddString(ref newMsg, "SecondaryWeapon1", secondaryWeapon1);
			AddString(ref newMsg, "SecondaryWeapon2", secondaryWeapon2);
			SendMessage(newMsg);

			if(updateMemberEvent)
			{
				++m_global_PartyStateId;
				MemberStateEvent(objectGuid, true);
			}
		}

		private void ArmorStateEvent(PartyMember partyMember, bool updateMemberEvent)
		{
			Guid objectGuid = partyMember.gameObject.GetObjectID();

			++m_global_ArmorStateId;
			if(!m_partyMemberTracker.ContainsKey(objectGuid))
			{
				StateTracker newTracker = new StateTracker();
				m_partyMemberTracker.Add(objectGuid, newTracker);
			}
			m_partyMemberTracker[objectGuid].m_armorStateId = m_global_ArmorStateId;

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Armor;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Armor).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MemberStateId", m_global_MemberStateId);
			AddInt(ref newMsg, "ArmorStateId", m_partyMemberTracker[objectGuid].m_armorStateId);

			Equipment equipment = partyMember.AIController.Equipment;
			if(equipment == null)
			{
				return;
			}

			EquipmentSet setEquipment = equipment.CurrentItems;
			if(setEquipment == null)
			{
				return;
			}

			string armor = "0";
			string cape = "0";
			string head = "0";
			string neck = "0";
			string waist = "0";
			string hands = "0";
			string feet = "0";
			string leftRing = "0";
			string rightRing = "0";
			string trinket = "0";
			for(EquipmentSlot slot = EquipmentSlot.Head; (int)slot < 19; ++slot)
			{
				Equippable item = setEquipment.GetItemInSlot(slot);
				if(item == null)
				{
					continue;
				}

				switch(item.EquippedSlot)
				{
					case EquipmentSlot.Armor:
					{
						armor = item.GetDebugName();
					}
					break;
					case EquipmentSlot.Cape:
					{
						cape = item.GetDebugName();
					}
					break;
					case EquipmentSlot.Head:
					{
						head = item.GetDebugName();
					}
					break;
					case EquipmentSlot.Neck:
					{
						neck = item.GetDebugName();
					}
					break;
					case EquipmentSlot.Waist:
					{
						waist = item.GetDebugName();
					}
					break;
					case EquipmentSlot.Hands:
					{
						hands = item.GetDebugName();
					}
					break;
					case EquipmentSlot.Feet:
					{
						feet = item.GetDebugName();
					}
					break;
					case EquipmentSlot.LeftRing:
					{
						leftRing = item.GetDebugName();
					}
					break;
					case EquipmentSlot.RightRing:
					{
						rightRing = item.GetDebugName();
					}
					break;
					case EquipmentSlot.GrimoireOrTrinket:
					{
						trinket = item.GetDebugName();
					}
					break;
					default:
					break;
				}
			}
			AddString(ref newMsg, "Armor", armor);
			AddString(ref newMsg, "Cape", cape);
			AddString(ref newMsg, "Head", head);
			AddString(ref newMsg, "Neck", neck);
			AddString(ref newMsg, "Waist", waist);
			AddString(ref newMsg, "Hands", hands);
			AddString(ref newMsg, "Feet", feet);
			AddString(ref newMsg, "LeftRing", leftRing);
			AddString(ref newMsg, "RightRing", rightRing);
			AddString(ref newMsg, "Trinket", trinket);
			SendMessage(newMsg);

			if(updateMemberEvent)
			{
				++m_global_PartyStateId;
				MemberStateEvent(objectGuid, true);
			}
		}

		private void PetStateEvent(PartyMember partyMember, bool updateMemberEvent)
		{
			Guid objectGuid = partyMember.gameObject.GetObjectID();

			++m_global_PetStateId;
			if(!m_partyMemberTracker.ContainsKey(objectGuid))
			{
				StateTracker newTracker = new StateTracker();
				m_partyMemberTracker.Add(objectGuid, newTracker);
			}
			m_partyMemberTracker[objectGuid].m_petStateId = m_global_PetStateId;

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Pet;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Pet).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MemberStateId", m_global_MemberStateId);
			AddInt(ref newMsg, "PetStateId", m_partyMemberTracker[objectGuid].m_petStateId);

			Equipment equipment = partyMember.AIController.Equipment;
			if(equipment == null)
			{
				return;
			}

			EquipmentSet setEquipment = equipment.CurrentItems;
			if(setEquipment == null)
			{
				return;
			}

			string pet = "0";

			for(EquipmentSlot slot = EquipmentSlot.Head; (int)slot < 19; ++slot)
			{
				Equippable item = setEquipment.GetItemInSlot(slot);
				if(item == null)
				{
					continue;
				}

				if(item.EquippedSlot == EquipmentSlot.Pet)
				{
					pet = item.GetDebugName();
					break;
				}
			}
			AddString(ref newMsg, "Pet", pet);
			SendMessage(newMsg);

			if(updateMemberEvent)
			{
				++m_global_PartyStateId;
				MemberStateEvent(objectGuid, true);
			}
		}

		private void GenerateRelationships(GameObject character, Guid characterGuid, Dictionary<string, string> relationshipDictionary)
		{
			if(character.GetComponent<Player>() != null)
			{
				//Player: all members
				List<PartyMember> members = PartyManager.Instance.GetActivePrimaryPartyMembers();
                
				for(int i = 0; i < members.Count; ++i)
				{
					PartyMember pm = members[ i ];
					if(pm == null)
					{
						continue;
					}

					Guid pmGuid = pm.gameObject.GetObjectID();
					if(pmGuid == characterGuid)
					{
						continue;
					}

					CompanionGameData companion = CompanionManager.GetCompanionData(pmGuid);
					if(companion == null)
					{
						//Key problem
						continue;
					}
					RelationshipThreshold playerRelationship = PartyManager.Instance.GetPlayerRelationship(companion);

					if(!relationshipDictionary.ContainsKey(pm.name))
					{
						//add name, relationship
						relationshipDictionary.Add(pm.name, playerRelationship.ToString());
					}
				}
			}
			else
			{
				//PartyMember: Player + other members
				CompanionGameData compGameData = CompanionManager.GetCompanionData(characterGuid);
				List<PartyMember> members = PartyManager.Instance.GetActivePrimaryPartyMembers();

				for(int i = 0; i < members.Count; ++i)
				{
					PartyMember pm = members[ i ];
					if(pm == null)
					{
						continue;
					}

					Guid pmGuid = pm.gameObject.GetObjectID();
					if(pmGuid == characterGuid)
					{
						//Don't add self
						continue;
					}

					RelationshipThreshold relation = RelationshipThreshold.Neutral;
					if(pm.GetComponent<Player>() == null)
					{
						CompanionGameData pmCompGameData = CompanionManager.GetCompanionData(pmGuid);
						if(compGameData != null && pmCompGameData != null)
						{
							relation = PartyManager.Instance.GetRelationship(pmCompGameData, compGameData);
						}
					}

					if(!relationshipDictionary.ContainsKey(pm.name))
					{
						relationshipDictionary.Add(pm.name, relation.ToString());
					}
				}
			}
		}

		private void GenerateCharacterDetails(GameObject character, CharacterStatsMutable stats, Dictionary<string, string> detailsDictionary)
		{
			string primaryClass;
			string primarySubClass;
			string secondaryClass;
			string secondarySubClass;
			GetPrimarySecondaryClassesHelper(stats, out primaryClass, out primarySubClass, out secondaryClass, out secondarySubClass);

			string charRace;
			Race raceTmp = stats.CharacterRace;
			charRace = raceTmp.ToString();
			string charSubRace;
			Subrace subraceTmp = stats.CharacterSubrace;
			charSubRace = subraceTmp.ToString();
			string charGender;
			Gender genderTmp = stats.Gender;
			charGender = genderTmp.ToString();
			string charBackground = stats.Background.ToString();
			string charCulture = stats.Culture.ToString();

			string charHeadType = "0";
			string charHairType = "0";
			string charFacialHairType = "0";
			string charClothColor = "0";
			string charSkinColor = "0";
			string charHairColor = "0";
			string charEyeColor = "0";
			string charPortrait = "0";
			string charSpeaker = "0";
			string charPersonality = stats.PersonalityData.DebugName;

			NPCAppearance appearance = character.GetComponent<NPCAppearance>();
			if(appearance != null)
			{
				charHeadType = appearance.headAppearance.GetModelFileName(appearance, false);
				charHairType = appearance.hairAppearance.GetModelFileName(appearance, false);
				charFacialHairType = appearance.facialHairAppearance.GetModelFileName(appearance, false);

				Color clothColor = appearance.GetColor(CharacterColorType.Major);
				charClothColor	= clothColor.ToString();
				Color skinColor = appearance.GetColor(CharacterColorType.Skin);
				charSkinColor = skinColor.ToString();
				Color hairColor = appearance.GetColor(CharacterColorType.Hair);
				charHairColor = hairColor.ToString();
				Color eyeColor = appearance.GetColor(CharacterColorType.Eye);
				charEyeColor = eyeColor.ToString();
			}

			PartyMemberData partyMemberData = PartyManager.Instance.GetPartyMemberData(character);
			if(partyMemberData != null)
			{
				charPortrait = partyMemberData.SmallPortraitData;
				if(!string.IsNullOrEmpty(charPortrait))
				{
					charPortrait = Path.GetFileNameWithoutExtension(charPortrait);
				}
			}

			SpeakerGameData speaker = stats.Speaker;
			if(speaker != null)
			{
				charSpeaker = speaker.DebugName;
			}

			detailsDictionary.Add("PrimaryClass", primaryClass);
			detailsDictionary.Add("PrimarySubClass", primarySubClass);
			detailsDictionary.Add("SecondaryClass", secondaryClass);
			detailsDictionary.Add("SecondarySubClass", secondarySubClass);
			detailsDictionary.Add("Race", charRace);
			detailsDictionary.Add("SubRace", charSubRace);
			detailsDictionary.Add("Gender", charGender);
			detailsDictionary.Add("Background", charBackground);
			detailsDictionary.Add("Culture", charCulture);
			detailsDictionary.Add("HeadType", charHeadType);
			detailsDictionary.Add("HairType", charHairType);
			detailsDictionary.Add("FacialHairType", charFacialHairType);
			detailsDictionary.Add("ClothColor", charClothColor);
			detailsDictionary.Add("SkinColor", charSkinColor);
			detailsDictionary.Add("HairColor", charHairColor);
			detailsDictionary.Add("EyeColor", charEyeColor);
			detailsDictionary.Add("Portrait", charPortrait);
			detailsDictionary.Add("Speaker", charSpeaker);
			detailsDictionary.Add("Personality", charPersonality);
		}

		private void CharacterStateEventInternal(GameObject character, ECharacterUpdateType updateType, bool updateMemberEvent)
		{
			if(character == null)
			{
				Debug.Log("Analytics: CharacterStateEvent: invalid character!");
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();
			CharacterStatsMutable stats = character.GetComponent<CharacterStatsMutable>();
			if(stats == null)
			{
				return;
			}
			Guid objectGuid = character.GetObjectID();

			++m_global_CharacterStateId;
			if(!m_partyMemberTracker.ContainsKey(objectGuid))
			{
				StateTracker newTracker = new StateTracker();
				m_partyMemberTracker.Add(objectGuid, newTracker);
			}
			m_partyMemberTracker[objectGuid].m_characterStateId = m_global_CharacterStateId;
			string charStateStr = string.Empty;
			switch(updateType)
			{
				case ECharacterUpdateType.NewPlayer:
				{
					charStateStr = "NewPlayer";

				}
				break;
				case ECharacterUpdateType.NewCompanion:
				{
					charStateStr = "NewCompanion";

				}
				break;
				case ECharacterUpdateType.LevelUp:
				{
					charStateStr = "LevelUp";

				}
				break;
				case ECharacterUpdateType.InitialState:
				{
					charStateStr = "InitialState";

				}
				break;
				case ECharacterUpdateType.EndGame:
				{
					charStateStr = "EndGame";

				}
				break;
				case ECharacterUpdateType.PartyDeath:
				{
					charStateStr = "PartyDeath";

				}
				break;
				case ECharacterUpdateType.Respec:
				{
					charStateStr = "Respec";
				}
				break;
				default:
				{
					charStateStr = "error";
				}
				break;
			}

			//Character Stats
			newMsg.ID = (uint)ETelemetry.StateEvent_CharacterUpdate;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_CharacterUpdate).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MemberStateId", m_global_MemberStateId);
			AddInt(ref newMsg, "CharacterStateId", m_global_CharacterStateId);
			AddString(ref newMsg, "CharacterState", charStateStr);

			Dictionary<string, int> statsDictionary = new Dictionary<string, int>();
			statsDictionary.Add("STR", stats.BaseMight);
			statsDictionary.Add("CON", stats.BaseConstitution);
			statsDictionary.Add("DEX", stats.BaseDexterity);
			statsDictionary.Add("PER", stats.BasePerception);
			statsDictionary.Add("INT", stats.BaseIntellect);
			statsDictionary.Add("RES", stats.BaseResolve);

			string statsJsonString = JsonConvert.SerializeObject(statsDictionary);
			AddString(ref newMsg, "STATS", statsJsonString);

			//Skills
			Dictionary<string, int> skillDictionary = new Dictionary<string, int>();
			Dictionary<SkillGameData, int> skillDict = stats.GetSkillData();
			foreach(KeyValuePair<SkillGameData, int> keyValuePair in skillDict)
			{
				skillDictionary.Add(keyValuePair.Key.DebugName, keyValuePair.Value);
			}

			string skillJsonString = JsonConvert.SerializeObject(skillDictionary);
			AddString(ref newMsg, "SKILLS", skillJsonString);

			//Abilities
			Dictionary<string, string> abilityDictionary = new Dictionary<string, string>();
			int abIdx = 1;
			AbilityList abList = stats.AbilityList;
			for(int i = 0; i < abList.Abilities.Count; ++i)
			{
				GenericAbility ab = abList.Abilities[i];
				if(ab.IsPassiveOrModal)
				{
					continue;
				}

				string name = "Ab" + abIdx.ToString();
				abilityDictionary.Add(name, ab.DebugName);
				++abIdx;
			}

			string abilityJsonString = JsonConvert.SerializeObject(abilityDictionary);
			AddString(ref newMsg, "ABILITIES", abilityJsonString);

			//Disposition
			Dictionary<string, string> dispoDictionary = new Dictionary<string, string>();
			foreach(var keyValuePair in ReputationManager.Instance.PlayerDisposition.Dispositions)
			{
				DispositionGameData dispo = keyValuePair.Key;
				Disposition.Rank rank = (Disposition.Rank)keyValuePair.Value;

				string dispoRemoveStr = dispo.DebugName.Replace("Disposition", string.Empty);
				dispoDictionary.Add(dispoRemoveStr, rank.ToString());
			}

			string dispoJsonString = JsonConvert.SerializeObject(dispoDictionary);
			AddString(ref newMsg, "DISPOSITIONS", dispoJsonString);

			//Relationships
			Dictionary<string, string> charRelationDictionary = new Dictionary<string, string>();
			GenerateRelationships(character, objectGuid, charRelationDictionary);

			string charRelationJsonString = JsonConvert.SerializeObject(charRelationDictionary);
			AddString(ref newMsg, "RELATIONSHIPS", charRelationJsonString);

			//Details
			Dictionary<string, string> charDetailsDictionary = new Dictionary<string, string>();
			GenerateCharacterDetails(character, stats, charDetailsDictionary);

			string charDetailsJsonString = JsonConvert.SerializeObject(charDetailsDictionary);
			AddString(ref newMsg, "DETAILS", charDetailsJsonString);

			SendMessage(newMsg);

			if(updateMemberEvent)
			{
				++m_global_PartyStateId;
				MemberStateEvent(objectGuid, true);
			}
		}

		public void CharacterStateEvent(GameObject character, ECharacterUpdateType updateType, bool updateMemberEvent)
		{
			try
			{
				CharacterStateEventInternal(character, updateType, updateMemberEvent);
			}
			catch(Exception e)
			{
				Debug.Log("Analytics: CharacterStateEvent: " + e.ToString());
			}
		}

		public void OptionsStateEvent(bool updateMasterEvent)
		{
			if(!AnalyticsEnabled)
			{
				return;
			}

			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Options;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Options).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddInt(ref newMsg, "OptionsStateId", ++m_global_OptionsStateId);

			//GAME TAB
			GameMode options = GameState.Option;
			Dictionary<string, string> gameDictionary = new Dictionary<string, string>();
			gameDictionary.Add("QuestUpdates", (options.GetOption(GameOption.BoolOption.QUEST_UPDATES_UI) == true ? "1" : "0"));
			gameDictionary.Add("StopOnEngagement", (options.GetOption(GameOption.BoolOption.DISABLE_PARTY_MOVEMENT_STOP_ON_ENGAGEMENT) == true ? "1" : "0"));
			gameDictionary.Add("DevCommentary", (options.GetOption(GameOption.BoolOption.DEVELOPER_COMMENTARY) == true ? "1" : "0"));
			gameDictionary.Add("EdgeScrolling", (options.GetOption(GameOption.BoolOption.SCREEN_EDGE_SCROLLING) == true ? "1" : "0"));
			gameDictionary.Add("ShowNews", (options.GetOption(GameOption.BoolOption.SHOW_NEWS) == true ? "1" : "0"));
			gameDictionary.Add("SeaMotion", (options.GetOption(GameOption.BoolOption.CAMERA_SEA_BOB) == true ? "1" : "0"));
			gameDictionary.Add("ScrollSpeed", options.ScrollSpeed.ToString());
			gameDictionary.Add("LootRadius", options.AreaLootRange.ToString());
			gameDictionary.Add("VoiceFreq", options.VoiceFrequency.ToString());
			gameDictionary.Add("CombatSpeed", options.CombatSpeed.ToString());

			string gameJsonString = JsonConvert.SerializeObject(gameDictionary);
			if(gameJsonString.Length > 1023)
			{
				gameJsonString = "overflow error";
				Debug.Log("Analytics: OptionsStateEvent: Game Options string cannot be serialized!");
			}
			AddString(ref newMsg, "Game", gameJsonString);
			//Game Tab

			//Auto-Pause
			Dictionary<string, string> pauseDictionary = new Dictionary<string, string>();
			pauseDictionary.Add("PartyAttacked", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.PartyMemberAttacked) == true ? "1" : "0"));
			pauseDictionary.Add("CharacterDown", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.CharacterDown) == true ? "1" : "0"));
			pauseDictionary.Add("WeaponIneffective", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.WeaponIneffective) == true ? "1" : "0"));
			pauseDictionary.Add("CombatTimer", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.CombatTimer) == true ? "1" : "0"));
			pauseDictionary.Add("SpellCast", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.SpellCast) == true ? "1" : "0"));
			pauseDictionary.Add("CharacterDamaged", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.CharacterDamaged) == true ? "1" : "0"));
			pauseDictionary.Add("CharacterAttacked", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.CharacterAttacked) == true ? "1" : "0"));
			pauseDictionary.Add("TargetDestroyed", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.TargetDestroyed) == true ? "1" : "0"));
			pauseDictionary.Add("HiddenObjectFound", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.HiddenObjectFound) == true ? "1" : "0"));
			pauseDictionary.Add("CombatStart", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.CombatStart) == true ? "1" : "0"));
			pauseDictionary.Add("MeleeEngaged", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.MeleeEngaged) == true ? "1" : "0"));
			pauseDictionary.Add("ExtraordinaryDefence", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.ExtraordinaryDefence) == true ? "1" : "0"));
			pauseDictionary.Add("LowHealth", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.LowHealth) == true ? "1" : "0"));
			pauseDictionary.Add("EnemySpotted", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.EnemySpotted) == true ? "1" : "0"));
			pauseDictionary.Add("PartyCastFinished", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.PartyMemberCastFinished) == true ? "1" : "0"));
			pauseDictionary.Add("PartyCastLongAbility", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.PartyMemberAboutToCastLongAbility) == true ? "1" : "0"));
			pauseDictionary.Add("TrapDetected", (options.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.TrapDetected) == true ? "1" : "0"));

			string pauseJsonString = JsonConvert.SerializeObject(pauseDictionary);
			if(pauseJsonString.Length > 1023)
			{
				pauseJsonString = "overflow error";
				Debug.Log("Analytics: OptionsStateEvent: AutoPause Options string cannot be serialized!");
			}
			AddString(ref newMsg, "AutoPause", pauseJsonString);

			//Difficulty
			Dictionary<string, string> diffDictionary = new Dictionary<string, string>();
			diffDictionary.Add("AOEHighlights", (options.GetOption(GameOption.BoolOption.AOE_HIGHLIGHTING) == true ? "1" : "0"));
			diffDictionary.Add("AutoLevelCompanions", (options.GetOption(GameOption.BoolOption.AUTO_LEVEL_COMPANIONS) == true ? "1" : "0"));
			diffDictionary.Add("ShowQualifiers", (options.GetOption(GameOption.BoolOption.DISPLAY_INTERACTION_QUALIFIER) == true ? "1" : "0"));
			diffDictionary.Add("ShowUnqualifiedInteractions", (options.GetOption(GameOption.BoolOption.DISPLAY_UNQUALIFIED_INTERACTIONS) == true ? "1" : "0"));
			diffDictionary.Add("ShowTutorials", (options.GetOption(GameOption.BoolOption.SHOW_TUTORIALS) == true ? "1" : "0"));
			diffDictionary.Add("CombatTooltips", (options.GetOption(GameOption.BoolOption.COMBAT_TOOLTIPS_UI) == true ? "1" : "0"));
			diffDictionary.Add("ShowPersonality", (options.GetOption(GameOption.BoolOption.DISPLAY_PERSONALITY_REPUTATION_INDICATORS) == true ? "1" : "0"));
			diffDictionary.Add("ShowRelativeDefenses", (options.GetOption(GameOption.BoolOption.DISPLAY_RELATIVE_DEFENSES) == true ? "1" : "0"));
			diffDictionary.Add("ShowCompanionRelationships", (options.GetOption(GameOption.BoolOption.DISPLAY_COMPANION_RELATIONSHIP_INFO) == true ? "1" : "0"));
			diffDictionary.Add("LevelScaling", options.LevelScaling.ToString());
			diffDictionary.Add("LevelScalingUpwards", (options.GetOption(GameOption.BoolOption.LEVEL_SCALE_UP_ONLY) == true ? "1" : "0"));
			diffDictionary.Add("ShowDifficultyIndicators", (options.GetOption(GameOption.BoolOption.SHOW_DIFFICULTY_INDICATORS) == true ? "1" : "0"));

			string diffJsonString = JsonConvert.SerializeObject(diffDictionary);
			if(diffJsonString.Length > 1023)
			{
				diffJsonString = "overflow error";
				Debug.Log("Analytics: OptionsStateEvent: Difficulty Options string cannot be serialized!");
			}
			AddString(ref newMsg, "Difficulty", diffJsonString);

			//Graphics
			Dictionary<string, string> graphicsDictionary = new Dictionary<string, string>();
			graphicsDictionary.Add("Resolution", (options.Resolution == null ? string.Empty : options.Resolution.ToString()));
			graphicsDictionary.Add("Fullscreen", options.DisplayMode.ToString());
			graphicsDictionary.Add("VSync", (options.GetOption(GameOption.BoolOption.VSYNC) == true ? "1" : "0"));
			graphicsDictionary.Add("HideOffscreenPointers", (options.GetOption(GameOption.BoolOption.HIDE_OFFSCREEN_POINTERS) == true ? "1" : "0"));
			graphicsDictionary.Add("ColorblindMode", (options.GetOption(GameOption.BoolOption.COLORBLIND_MODE) == true ? "1" : "0"));
			graphicsDictionary.Add("SolidHUD", (options.GetOption(GameOption.BoolOption.SOLID_HUD) == true ? "1" : "0"));
			graphicsDictionary.Add("BigHeads", (options.GetOption(GameOption.BoolOption.BIG_HEADS) == true ? "1" : "0"));
			graphicsDictionary.Add("HideCircles", (options.GetOption(GameOption.BoolOption.HIDE_CIRCLES) == true ? "1" : "0"));
			graphicsDictionary.Add("FontLigatures", (options.GetOption(GameOption.BoolOption.LIGATURES) == true ? "1" : "0"));
			graphicsDictionary.Add("Gibs", (options.GetOption(GameOption.BoolOption.GIBS) == true ? "1" : "0"));
			graphicsDictionary.Add("CageCursor", (options.GetOption(GameOption.BoolOption.CLIP_CURSOR) == true ? "1" : "0"));
			graphicsDictionary.Add("GlowEffect", (options.GetOption(GameOption.BoolOption.FDR_GLOW_ENABLED) == true ? "1" : "0"));
			graphicsDictionary.Add("BuoyantObjects", (options.GetOption(GameOption.BoolOption.BUOYANT_OBJECTS_ENABLED) == true ? "1" : "0"));
			graphicsDictionary.Add("AmbientWildlife", (options.GetOption(GameOption.BoolOption.AMBIENT_LIFE_ENABLED) == true ? "1" : "0"));
			graphicsDictionary.Add("HighQualityShadows", (options.GetOption(GameOption.BoolOption.SHADOW_MAPS_HIGH_QUALITY) == true ? "1" : "0"));
			graphicsDictionary.Add("AmbientOcclusion", (options.GetOption(GameOption.BoolOption.AMBIENT_OCCLUSION_ENABLED) == true ? "1" : "0"));
			graphicsDictionary.Add("HighQualityOcean", (options.GetOption(GameOption.BoolOption.OCEAN_HIGH_QUALITY) == true ? "1" : "0"));
			graphicsDictionary.Add("WeatherEffects", (options.GetOption(GameOption.BoolOption.WEATHER_EFFECTS) == true ? "1" : "0"));
			graphicsDictionary.Add("Lights", (options.GetOption(GameOption.BoolOption.LIGHTS) == true ? "1" : "0"));
			graphicsDictionary.Add("HairTransparency", (options.GetOption(GameOption.BoolOption.HAIR_TRANSPARENCY) == true ? "1" : "0"));
			graphicsDictionary.Add("FXAA", (options.GetOption(GameOption.BoolOption.FXAA) == true ? "1" : "0"));
			graphicsDictionary.Add("Vegetation", (options.GetOption(GameOption.BoolOption.VEGETATION) == true ? "1" : "0"));
			graphicsDictionary.Add("FootstepEffects", (options.GetOption(GameOption.BoolOption.FOOTSTEP_EFFECTS) == true ? "1" : "0"));
			graphicsDictionary.Add("CombatText", (options.GetOption(GameOption.BoolOption.COMBAT_TEXT) == true ? "1" : "0"));
			graphicsDictionary.Add("Gamma", options.Gamma.ToString());
			graphicsDictionary.Add("FrameRateMax", options.FrameRateMax.ToString());
			graphicsDictionary.Add("FontScale", options.FontScale.ToString());
			graphicsDictionary.Add("Occlusion", options.OcclusionOpacity.ToString());
			graphicsDictionary.Add("VFXOpacity", options.FXPauseOpacity.ToString());
			graphicsDictionary.Add("Multisamples", options.MultiSamples.ToString());

			string graphicsJsonString = JsonConvert.SerializeObject(graphicsDictionary);
			if(graphicsJsonString.Length > 1023)
			{
				graphicsJsonString = "overflow error";
				Debug.Log("Analytics: OptionsStateEvent: Graphics Options string cannot be serialized!");
			}
			AddString(ref newMsg, "Graphics", graphicsJsonString);

			//UI Tab
			AddInt(ref newMsg, "UILayout", options.UILayout);

			SendMessage(newMsg);

			if(updateMasterEvent)
			{
				MasterStateEvent();
			}
		}

		private string SanitizeQuestString(string questString)
		{
			questString = questString.Replace("QST_", string.Empty);
			questString = questString.Replace("qst_", string.Empty);
			questString = questString.Replace("TSK_", string.Empty);
			questString = questString.Replace("tsk_", string.Empty);
			questString = questString.Replace("FCT_", string.Empty);
			questString = questString.Replace("BOUNTY_", string.Empty);
			questString = questString.Replace("LAX01_00_", string.Empty);
			questString = questString.Replace("lax01_00_", string.Empty);
			questString = questString.Replace("LAX02_00_", string.Empty);
			questString = questString.Replace("LAX02_", string.Empty);

			questString = questString.Replace("artifact_", string.Empty);

			return questString;
		}

		public void ProgressionStateEvent(string questName, string questState, bool updateMasterEvent)
		{
			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Progression;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Progression).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddInt(ref newMsg, "ProgressionStateId", ++m_global_ProgressionStateId);
			AddString(ref newMsg, "Trigger", questName);
			AddString(ref newMsg, "TriggerState", questState);

			List<Quest> loadedQuests = QuestManager.Instance.GetLoadedQuestList();

			Dictionary<string, string> mainQuestDictionary = new Dictionary<string, string>();
			Dictionary<string, string> stdQuestDictionary = new Dictionary<string, string>();
			Dictionary<string, string> factionQuestDictionary = new Dictionary<string, string>();
			Dictionary<string, string> taskJournalDictionary = new Dictionary<string, string>();

			string questStateTemp = "0";

			for(int i = 0; i < loadedQuests.Count; ++i)
			{
				Quest quest = loadedQuests[i];
				if(quest == null)
				{
					continue;
				}

				questStateTemp = "0";
				if(quest.IsStarted())
				{
					questStateTemp = "1";

					if(quest.IsComplete())
					{
						questStateTemp = "2";
					}

					if(quest.IsQuestFailed())
					{
						questStateTemp = "3";
					}
				}

				switch(quest.GetQuestType())
				{
					case QuestType.MainQuest:
						mainQuestDictionary.Add(quest.DebugName, questStateTemp);
						break;
					case QuestType.MainQuestLAX1:
						if(GameUtilities.HasPackage(ProductPackage.LAX1))
							mainQuestDictionary.Add(quest.DebugName, questStateTemp);
						break;
					case QuestType.MainQuestLAX2:
						if(GameUtilities.HasPackage(ProductPackage.LAX2))
							mainQuestDictionary.Add(quest.DebugName, questStateTemp);
						break;
					case QuestType.MainQuestLAX3:
						if(GameUtilities.HasPackage(ProductPackage.LAX3))
							mainQuestDictionary.Add(quest.DebugName, questStateTemp);
						break;
					case QuestType.MainQuestLAX4:
						if(GameUtilities.HasPackage(ProductPackage.LAX4))
							mainQuestDictionary.Add(quest.DebugName, questStateTemp);
						break;
					case QuestType.Quest:
						stdQuestDictionary.Add(quest.DebugName, questStateTemp);
						break;
					case QuestType.Journal:
                    case QuestType.Task:
						taskJournalDictionary.Add(quest.DebugName, questStateTemp);
						break;
					case QuestType.FactionHuana:
					case QuestType.FactionPirate:
					case QuestType.FactionVTC:
					case QuestType.FactionRDC:
					{
						factionQuestDictionary.Add(quest.DebugName, questStateTemp);
					}
					break;

					default:
					break;
				}
			}

			string mainJsonString = JsonConvert.SerializeObject(mainQuestDictionary);
			mainJsonString = SanitizeQuestString(mainJsonString);
			if(mainJsonString.Length > 1023)
			{
				mainJsonString = "overflow error";
				Debug.Log("Analytics: ProgressionStateEvent: Main Quest string cannot be serialized!");
			}
			AddString(ref newMsg, "MainQuest", mainJsonString);

			string stdJsonString = JsonConvert.SerializeObject(stdQuestDictionary);
			stdJsonString = SanitizeQuestString(stdJsonString);
			if(stdJsonString.Length > 1023)
			{
				stdJsonString = "overflow error";
				Debug.Log("Analytics: ProgressionStateEvent: Standard Quest string cannot be serialized!");
			}
			AddString(ref newMsg, "StandardQuest", stdJsonString);

			string factionJsonString = JsonConvert.SerializeObject(factionQuestDictionary);
			factionJsonString = SanitizeQuestString(factionJsonString);
			if(factionJsonString.Length > 1023)
			{
				factionJsonString = "overflow error";
				Debug.Log("Analytics: ProgressionStateEvent: Faction Quest string cannot be serialized!");
			}
			AddString(ref newMsg, "FactionQuest", factionJsonString);

			string taskJsonString = JsonConvert.SerializeObject(taskJournalDictionary);
			taskJsonString = SanitizeQuestString(taskJsonString);
			if(taskJsonString.Length > 1023)
			{
				taskJsonString = "overflow error";
				Debug.Log("Analytics: ProgressionStateEvent: Task Quest string cannot be serialized!");
			}
			AddString(ref newMsg, "TaskJournalQuest", taskJsonString);

			SendMessage(newMsg);

			if(updateMasterEvent)
			{
				MasterStateEvent();
			}
		}

		private void ShipStateEvent(bool updateMasterEvent)
		{
			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.StateEvent_Ship;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.StateEvent_Ship).ToString(); ;
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddInt(ref newMsg, "ShipStateId", ++m_global_ShipStateId);

			ShipConfiguration ship = ShipManager.Instance.GetActivePlayerShip();
			AddString(ref newMsg, "PlayerShip", (ship == null ? "0" : ship.GetDebugName()));

			Dictionary<string, string> shipDictionary = new Dictionary<string, string>();
			GenerateShipDetails(ship, shipDictionary);

			string shipJsonString = JsonConvert.SerializeObject(shipDictionary);
			AddString(ref newMsg, "ShipDetails", shipJsonString);
			SendMessage(newMsg);

			if(updateMasterEvent)
			{
				MasterStateEvent();
			}
		}
		#endregion  //State Events

		#region Miscellaneous Events

		public void OnEndGame()
		{
			CaptureEndGameState(true);
		}

		public void OnPartyDeath()
		{
			CaptureEndGameState(false);
			PartyDeath();
		}

		private void CaptureEndGameState(bool success)
		{
			ECharacterUpdateType updateType = (success ? ECharacterUpdateType.EndGame : ECharacterUpdateType.PartyDeath);
			List<PartyMember> members = PartyManager.Instance.GetActivePrimaryPartyMembers();
			++m_global_MasterStateId;
			++m_global_PartyStateId;
			for(int i = 0; i < members.Count; ++i)
			{
				PartyMember pm = members[ i ];
				if(pm == null)
				{
					continue;
				}

				++m_global_MemberStateId;
				Guid pmGuid = pm.gameObject.GetObjectID();
				CharacterStateEvent(pm.gameObject, updateType, false);
				MemberStateEvent(pmGuid, false);
			}
			PartyStateEvent();
		}
		#endregion  //Miscellaneous Events

		#region Debug Events
		private void LogMessage(LogTracker data)
		{
			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.LogMessage;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.LogMessage).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "LogType", data.m_logType.ToString());
			AddString(ref newMsg, "Message", data.m_message);
			AddString(ref newMsg, "StackTrace", data.m_stackTrace);
			AddInt(ref newMsg, "Spam", (data.m_spam == true ? 1 : 0));

			SendMessage(newMsg);
		}

		private void LogMessageDev(LogTracker data)
		{
			TeleMsg newMsg = GetNodeFromPool();

			newMsg.ID = (uint)ETelemetry.LogMessageDev;
			newMsg.Version = VERSION;
			newMsg.Name = (ETelemetry.LogMessageDev).ToString(); ;
			AddInt(ref newMsg, "MasterStateId", m_global_MasterStateId);
			AddGuid(ref newMsg, "GameSessionGuid", m_gameSessionGuid);
			AddGuid(ref newMsg, "PlayerGuid", m_currentPlayerGuid);
			AddString(ref newMsg, "MapName", m_mapName);
			AddString(ref newMsg, "LogType", data.m_logType.ToString());
			AddString(ref newMsg, "Message", data.m_message);
			AddString(ref newMsg, "StackTrace", data.m_stackTrace);
			AddInt(ref newMsg, "Spam", (data.m_spam == true ? 1 : 0));
			AddString(ref newMsg, "UserName", data.m_userName);

			SendMessage(newMsg);
		}
		#endregion  //Debug Events
	}
}
