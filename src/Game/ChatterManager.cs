using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

using Game.GameData;
using SaveLoadParams = System.Collections.Generic.Dictionary<string, object>;


namespace Game
{
///////////////////////////////////////////////////////////////////////
//
// ChatterManager
// 
// Handles naturally flowing streams of dialogue that play as players move around.
//
///////////////////////////////////////////////////////////////////////
public class ChatterManager : SingletonBehavior<ChatterManager>
{
public delegate void FlowChartPlayerDelegate(FlowChartPlayer chartPlayer);
public FlowChartPlayerDelegate FlowChartPlayerAdded;
public FlowChartPlayerDelegate FlowChartPlayerRemoved;

	private class FloatReference
	{
		public float	Float;
		
		public FloatReference(float floatValue)
		{
			Float =  floatValue;
		}
	}


///////////////////////////////////////////////////////////////////////
				                //C H A T T E R   D A T A//
///////////////////////////////////////////////////////////////////////

	// Cooldown group index - indexes into the ChatterManager.m_cooldownSets and
	// m_activeChatterPlayerGroups arrays.
	private enum CooldownGroup
	{
		Party,
		NPCs,
	}


	List<GameObject>												m_availablePartyChatters = new List<GameObject>();

	// Keeps track of the minimum amount of time that needs to elaspe before the particular ChatterEventType can play again.
	// This is done on a per cooldown group basis.
	Dictionary<ChatterEventType, float>[]							m_cooldownSets = new Dictionary<ChatterEventType, float>[Enum.GetValues(typeof(CooldownGroup)).Length];
	
	// These Dictionaries keeps track of cooldown timers for a given character's vocalizati'on of a particular event. The dictionaries are keyed 
	// based off the instance ID of the owner of the ChatterFile. The value is a dictionary keyed off the ChatterEventType and returns a FloatReference,
	// which is just a wrapper for a Float. The FloatReference class is neccessary so we don't have to copy values around between collection and 
	// the original source.
	Dictionary<int, Dictionary<ChatterEventType, FloatReference>>	m_characterCooldowns = new Dictionary<int, Dictionary<ChatterEventType, FloatReference>>();
	
	// We track Chatter variables based on our event groups
	private Dictionary<ChatterEventType, object>[]					m_chatterVariables = new Dictionary<ChatterEventType, object>[Enum.GetValues(typeof(CooldownGroup)).Length];

///////////////////////////////////////////////////////////////////////
			            //A C T I V E   C H A T T E R   P L A Y E R S//
///////////////////////////////////////////////////////////////////////
	// To save on GC, we cache all the Chatter Enum values into an array we can iterate because
	// otherwise we'd being letting go of a bunch of List objects every ReleaseChatterPlayer call.
	private ChatterEventType []										m_chatterEventTypes = new ChatterEventType[Enum.GetValues(typeof(ChatterEventType)).Length];

	// List containing all active ChatterPlayers.
	List<ChatterPlayer>												m_activeChatterPlayers = new List<ChatterPlayer>();

	// We keep track of our active players in ActiveChatterPlayerGroups which in turn contains
	// another list containing all the players in that group and each index into that is a 
	// Dictionary keyed off the instanceid of the chatterfile's owner. It returns back the
	// chatter player that is running the file.
	private class ActiveChatterPlayerGroup
	{
		// An array of all the active ChatterPlayers in a given CooldownGroup
		public List<ChatterPlayer> GroupPlayers = new List<ChatterPlayer>();

		// This dictionary is keyed off the ChatterEventType and contains a list of active ChatterPlayers that are playing that event
		public Dictionary<ChatterEventType, List<ChatterPlayer>> EventPlayers = DictionaryHelper.CreateWithEnumKey<ChatterEventType, List<ChatterPlayer>>();

		// This dictionary is keyed off the owner's instance ID and contains a reference to the ChatterPlayer that is assgined to that owner  
		public Dictionary<int, ChatterPlayer> OwnerPlayers = new Dictionary<int, ChatterPlayer>();
	}

	// This is an array of ActiveChatterPlayerGroup type
	private ActiveChatterPlayerGroup [] m_activeChatterPlayerGroups = new ActiveChatterPlayerGroup[Enum.GetValues(typeof(ChatterEventType)).Length];

///////////////////////////////////////////////////////////////////////
			            //Q U E U E D   C H A T T E R   P L A Y E R S//
///////////////////////////////////////////////////////////////////////
	public class WwiseChatterEvent
	{
		public string Event = String.Empty;
		public string Voice = String.Empty;
	}

	// This is are the chatter events that have been queued up to play
	private class QueuedChatterEvent
	{
		public float			Priority;
		public float			MaxWaitTime;
		public Chatter			Chatter;
		public ChatterEventType	ChatterEventType;
		public GameObject		Owner;
		public int				CooldownGroupIndex;
	}

	// The number of QueuedChatterEvent objects allocated for the queue.
	private const int MaxQueuedChatterEvents	= 15;

	// The number of WwiseChatterEvent objects allocated in each event pool.
	private const int MaxWwiseEvents			= 20;
	// The list of QueuedChatterEvent objects that are currently available for use. This list returns objects back to itself
	// when they have been played or expired.
	private List<QueuedChatterEvent> m_availableQueueEvents = new List<QueuedChatterEvent>();

	// This holds all the curretly queued chatter events that are wainting to play.
	private List<QueuedChatterEvent> m_chatterEventQueue	= new List<QueuedChatterEvent>();

	private Dictionary<string, List<WwiseChatterEvent>>			m_availableWwiseEventPools = new Dictionary<string, List<WwiseChatterEvent>>();
	private Dictionary<string, List<WwiseChatterEvent>>			m_usedWwiseEventPools = new Dictionary<string, List<WwiseChatterEvent>>();
///////////////////////////////////////////////////////////////////////
			                //C H A T T E R   M E T H O D S//
///////////////////////////////////////////////////////////////////////

	private Dictionary<Guid, Chatter> ActiveChatterFiles { get; set; }

	private Dictionary<Guid, Dictionary<int, int>> NodeCyclePositions { get; set; }

	private Dictionary<Guid, Dictionary<int, List<int>>> PlayedRandomCycleNodes { get; set; }

	private Dictionary<Guid, Dictionary<int, int>> LastPlayedRandomCycleNode { get; set; }

	public GameObject ActiveSpeaker { get; set;}

	//**********************************************************************
    protected override void Preactivate()
    //**********************************************************************
	{
		ActiveChatterFiles                = new Dictionary<Guid,Chatter>();
		NodeCyclePositions                = new Dictionary<Guid,Dictionary<int,int>>();
		PlayedRandomCycleNodes            = new Dictionary<Guid,Dictionary<int,List<int>>>();
		LastPlayedRandomCycleNode         = new Dictionary<Guid,Dictionary<int,int>>();
		
		// Create an array of our chatter event types so we can more easily index them
		{
			int count = 0;
			foreach(ChatterEventType eventType in Enum.GetValues(typeof(ChatterEventType)))
			{
				m_chatterEventTypes[count] = eventType;
				count++;
			}
		}

		// Create our cooldown sets
		for(int j = 0; j < m_cooldownSets.Length; j++)
		{
			m_cooldownSets[j] = DictionaryHelper.CreateWithEnumKey<ChatterEventType, float>();
			m_activeChatterPlayerGroups[j] = new ActiveChatterPlayerGroup();
			m_chatterVariables[j] = DictionaryHelper.CreateWithEnumKey<ChatterEventType, object>();
			
			for(int k = 0; k < m_chatterEventTypes.Length; k++)
			{
				m_cooldownSets[j].Add(m_chatterEventTypes[k], 0.0f);
				m_activeChatterPlayerGroups[j].EventPlayers.Add(m_chatterEventTypes[k], new List<ChatterPlayer>());
				m_chatterVariables[j].Add(m_chatterEventTypes[k], null);
			}
		}
			
		// Setup the queue
		m_availableQueueEvents.Clear();
		for(int count = 0; count < MaxQueuedChatterEvents; count++)
		{
			m_availableQueueEvents.Add(new QueuedChatterEvent());
		}

		// Setup the wwise streaming list
		// Create the pools
		m_availableWwiseEventPools.Add("None", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_npc_a", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_npc_b", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_npc_c", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_npc_d", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_pc_a", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_pc_b", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_pc_c", new List<WwiseChatterEvent>());
		m_availableWwiseEventPools.Add("test_chatter_pc_d", new List<WwiseChatterEvent>());
		
		m_usedWwiseEventPools.Add("None", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_npc_a", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_npc_b", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_npc_c", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_npc_d", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_pc_a", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_pc_b", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_pc_c", new List<WwiseChatterEvent>());
		m_usedWwiseEventPools.Add("test_chatter_pc_d", new List<WwiseChatterEvent>());
		
		// Populate the pools
		for(int count = 0; count < MaxWwiseEvents; count++)
		{
			WwiseChatterEvent wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("chatter_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("chatter_{0:D2}", count+1);
			m_availableWwiseEventPools["None"].Add(wwiseEvent);
			
			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_npc_a_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_npc_a_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_npc_a"].Add(wwiseEvent);
			
			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_npc_b_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_npc_b_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_npc_b"].Add(wwiseEvent);
			
			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_npc_c_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_npc_c_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_npc_c"].Add(wwiseEvent);
			
			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_npc_d_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_npc_d_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_npc_d"].Add(wwiseEvent);

			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_pc_a_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_pc_a_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_pc_a"].Add(wwiseEvent);

			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_pc_b_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_pc_b_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_pc_b"].Add(wwiseEvent);

			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_pc_c_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_pc_c_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_pc_c"].Add(wwiseEvent);

			wwiseEvent = new WwiseChatterEvent();
			wwiseEvent.Event = String.Format("test_chatter_pc_d_{0:D2}", count+1);
			wwiseEvent.Voice = String.Format("test_chatter_pc_d_{0:D2}", count+1);
			m_availableWwiseEventPools["test_chatter_pc_d"].Add(wwiseEvent);
		}

		ResourceManager.ChatterDataManager.ReloadChatterBundles();
	}
	
	//**********************************************************************
	protected override void OnyxUpdate()
	//**********************************************************************
	{
		UpdateCooldowns();
		UpdateQueuedEvents();
		
		for(int chatterIndex = 0; chatterIndex < m_activeChatterPlayers.Count; chatterIndex++)
		{
			FlowChartPlayer chatter = m_activeChatterPlayers[chatterIndex];

			chatter.CurrentFlowChart.UpdateFlowChart(chatter);
		}
		
		base.OnyxUpdate();
	}
	
	// --------------------------------------------------------------------
	private void UpdateCooldowns()
	// --------------------------------------------------------------------
	{
		// update all our chatterfiles
		foreach(int charKey in m_characterCooldowns.Keys)
		{
			Dictionary<ChatterEventType, FloatReference> values = m_characterCooldowns[charKey];

			foreach(ChatterEventType eventType in values.Keys)
			{
				FloatReference refValue = values[eventType];
				
				if(refValue.Float > 0.0f)
				{
					refValue.Float -= TimeController.UnscaledDeltaTime;
				}	
			}
		}
		
		// upate our cooldown groups
		int count = m_cooldownSets.Length;
		for(int cooldownSetIndex = 0; cooldownSetIndex < count; cooldownSetIndex++)
		{
			int enumCount = m_chatterEventTypes.Length;
			for(int enumIndex = 0; enumIndex < enumCount; enumIndex++)
			{
				ChatterEventType enumType = m_chatterEventTypes[enumIndex];
				
				if(m_cooldownSets[cooldownSetIndex][enumType] > 0.0f)
				{
					m_cooldownSets[cooldownSetIndex][enumType] -= TimeController.UnscaledDeltaTime;
				}
			}
		}
	}
	
	//**********************************************************************
	private void ResetChatter()
	//**********************************************************************
	{
		// reset all the timers
		m_characterCooldowns.Clear();
		for(int count = 0; count < m_cooldownSets.Length; count++)
		{
			for(int count2 = 0; count2 < m_chatterEventTypes.Length; count2++)
			{
				m_cooldownSets[count][m_chatterEventTypes[count2]] = 0.0f;
				m_activeChatterPlayerGroups[count].EventPlayers[m_chatterEventTypes[count2]].Clear();
				m_chatterVariables[count][m_chatterEventTypes[count2]] = null;
			}

			m_activeChatterPlayerGroups[count].GroupPlayers.Clear();
			m_activeChatterPlayerGroups[count].OwnerPlayers.Clear();
		}
		
		// Reset our WwiseChatterEvents
		m_availableWwiseEventPools["None"].AddRange(m_usedWwiseEventPools["None"]);
		m_availableWwiseEventPools["test_chatter_npc_a"].AddRange(m_usedWwiseEventPools["test_chatter_npc_a"]);
		m_availableWwiseEventPools["test_chatter_npc_b"].AddRange(m_usedWwiseEventPools["test_chatter_npc_b"]);
		m_availableWwiseEventPools["test_chatter_npc_c"].AddRange(m_usedWwiseEventPools["test_chatter_npc_c"]);
		m_availableWwiseEventPools["test_chatter_npc_d"].AddRange(m_usedWwiseEventPools["test_chatter_npc_d"]);
		m_availableWwiseEventPools["test_chatter_pc_a"].AddRange(m_usedWwiseEventPools["test_chatter_pc_a"]);
		m_availableWwiseEventPools["test_chatter_pc_b"].AddRange(m_usedWwiseEventPools["test_chatter_pc_b"]);
		m_availableWwiseEventPools["test_chatter_pc_c"].AddRange(m_usedWwiseEventPools["test_chatter_pc_c"]);
		m_availableWwiseEventPools["test_chatter_pc_d"].AddRange(m_usedWwiseEventPools["test_chatter_pc_d"]);
		foreach(List<WwiseChatterEvent> usedPool in m_usedWwiseEventPools.Values)
		{
			usedPool.Clear();
		}
	}
	
	//**********************************************************************
	public void KillAll()
	//**********************************************************************
	{
		for(int count = m_activeChatterPlayers.Count-1; count >= 0; count--)
		{
			if (!m_activeChatterPlayers[count].Completed)
			{
				EndChatter(m_activeChatterPlayers[count]);
			}
		}

		// Cleanup all the chatters
		foreach (Chatter activeChatter in ActiveChatterFiles.Values)
		{
			if (activeChatter != null)
			{
				Debug.LogWarning("Chatter: '" + activeChatter.DebugName + "' not cleaned up. in KillAll()");
				activeChatter.Unload();
				ResourceManager.DestroyScriptableObject(activeChatter);
			}
		}
		
		m_activeChatterPlayers.Clear();
		ActiveChatterFiles.Clear();

		// Queued events reference the unloaded chatters - recycle them
		m_availableQueueEvents.AddRange(m_chatterEventQueue);
		m_chatterEventQueue.Clear();
	}
	
	//**********************************************************************
	public WwiseChatterEvent AllocateWwiseEvent()
	//**********************************************************************
	{
		return AllocateWwiseEvent("None");
	}
	
	//*************************************************************************
	public WwiseChatterEvent AllocateWwiseEvent(string eventPool)
	//*************************************************************************
	{
		if (string.IsNullOrEmpty(eventPool))
		{
			eventPool = "None";
		}

		if (m_availableWwiseEventPools[eventPool].Count > 0)
			{
			WwiseChatterEvent output = m_availableWwiseEventPools[eventPool][0];
			m_usedWwiseEventPools[eventPool].Add(output);
			m_availableWwiseEventPools[eventPool].RemoveAt(0);

			return output;
			}
		
		return null;
	}
	
	//*************************************************************************
	public void FreeWwiseEvent(WwiseChatterEvent wwiseEvent)
	//*************************************************************************
	{
		FreeWwiseEvent("None", wwiseEvent);
	}
	
	//*************************************************************************
	public void FreeWwiseEvent(string eventPool, WwiseChatterEvent wwiseEvent)
	//*************************************************************************
	{
		if (string.IsNullOrEmpty(eventPool))
		{
			eventPool = "None";
		}

		if (wwiseEvent != null)
		{
			m_availableWwiseEventPools[eventPool].Add(wwiseEvent);
		
			m_usedWwiseEventPools[eventPool].Remove(wwiseEvent);
		}
	}

	//*************************************************************************
	public bool StartRandomPartyMemberChatter(ChatterEventType chatterEvent, bool mustBeSelected)
	//*************************************************************************
	{
		m_availablePartyChatters.Clear();

		List<PartyMember> list;
		if (mustBeSelected)
		{
			list = PartyManager.Instance.GetSelectedPartyMembers();
		}
		else
		{
			list = PartyManager.Instance.GetActivePrimaryPartyMembers();
		}
		
		for (int count = 0; count < list.Count; count++)
		{
			PartyMember partyMember = list[count];

			if (!partyMember.IsUnconscious)
			{
				m_availablePartyChatters.Add(partyMember.gameObject);
			}

			// Adding talking item to the array of objects that can possibly chatter
			if(TalkingItemManager.Instance)
			{      
				GameObject talkingItem = TalkingItemManager.Instance.GetTalkingItemEquippedBy(partyMember.gameObject);

				if (talkingItem)
				{
					m_availablePartyChatters.Add(talkingItem);
				}
			}
		}

		if (m_availablePartyChatters.Count > 0)
		{
			int randPC = UnityEngine.Random.Range(0, m_availablePartyChatters.Count);

			StartSoundSetChatter (chatterEvent, m_availablePartyChatters[randPC], false);

			return true;
		}
		return false;
	}

	//*************************************************************************
	public void StartNPCReactiveBarkChatter(ChatterEventType chatterEventType, GameObject owner)
	//*************************************************************************
	{
		if( owner == null )
		{
			Debug.LogWarning("Empty owner being passed to StartChatter.");
			return;
		}

		NPCInteraction interaction = owner.GetComponent<NPCInteraction>();
		if (interaction == null)
		{
			return;
		}

		Guid chatterID = interaction.ReactiveBark.ID;
		if (chatterID == Guid.Empty)
		{
			// No VO associated to this SoundSet.
			return;
		}

		StartChatter(chatterID, chatterEventType, owner);
	}

	//*************************************************************************
	public void StartSoundSetChatter(ChatterEventType chatterEventType, GameObject owner, bool forced = false)
	//*************************************************************************
	{
		if( owner == null )
		{
			Debug.LogWarning("Empty owner being passed to StartChatter.");
			return;
		}

		CharacterStats characterStats = owner.GetComponent<CharacterStats>();
		Health characterHealth = owner.GetComponent<Health>();

		// Early out if no VO or if the event cannot be played when he is dead or unconscious.
		Guid chatterID = Guid.Empty;
		SpeakerGameData speaker = null;

		if( characterHealth != null &&
			characterHealth.IsDeadOrUnconscious &&
			chatterEventType != ChatterEventType.Death &&
			chatterEventType != ChatterEventType.KnockedOut &&
			chatterEventType != ChatterEventType.Injured)
		{
			return;
		}

		if (characterStats == null)
		{
			TalkingItem talkingItem = owner.GetComponent<TalkingItem>();
			if (talkingItem == null)
			{
				return;
			}
			speaker = talkingItem.GameData.Speaker;
		}
		else
		{
			speaker = characterStats.Speaker; 
		}

		// Grab the original ChatterFile ID for the speaker.
		chatterID = speaker.ChatterFile;
		if ( chatterID == Guid.Empty )
		{
			speaker = speaker.ExternalChatterVO;
			chatterID = speaker.ChatterFile;
		}

		if (chatterID == Guid.Empty)
		{
			// No VO associated to this SoundSet.
			return;
		}

		StartChatter(chatterID, chatterEventType, owner, forced);
	}

	float m_frequencyCounter = 0;

	//**********************************************************************
	private void StartChatter(Guid chatterID, ChatterEventType chatterEventType, GameObject owner, bool forced = false)
	//**********************************************************************
	{
		// Delete the chatter some of the time based on the OPTION_VoiceFrequency setting.
		// This is a counter based solution, so if frequency is set to 25%, we'll get voices every 4th time.
		// If the chatter file is cut by the frequency check it won't count for cooldown or anything else.
		// We might want to block this from happening when we are designing or testing sound banks.
		if (GameState.Option.VoiceFrequency < 1.0f)
		{
			m_frequencyCounter += GameState.Option.VoiceFrequency;
			if (m_frequencyCounter < 1.0f)
			{ 
				return;
			}
			m_frequencyCounter = Mathf.Clamp01(m_frequencyCounter - 1.0f);
		}

		// Make sure that we have the VO loaded and ready.
		if (ActiveChatterFiles.ContainsKey(chatterID))
		{
			StartChatter(ActiveChatterFiles[chatterID], chatterEventType, owner, forced);
		}
		else
		{
			Chatter chatter = ScriptableObject.CreateInstance<Chatter>();
			ActiveChatterFiles.Add(chatterID, chatter);
			chatter.Load(chatterID);
			chatter.RefCount = 0;
			StartChatter(chatter, chatterEventType, owner, forced);
		}
	}

	//**********************************************************************
	private void StartChatter(Chatter chatter, ChatterEventType chatterEventType, GameObject owner, bool forced = false)
	//**********************************************************************
	{
		// No chatter during cutscenes, introductions, and conversations.
		if (Cutscene.CutsceneActive || CinematicIntroduction.IsAnyIntroductionRunning ||
			(ConversationManager.Instance.IsConversationOrSIRunning() && !ShipDuelManager.IsInCombatEncounter()))
		{
			return; 
		}
		
		ChatterEventData eventData = chatter.GetStartEvent(chatterEventType);
		
		if (eventData == null)
		{
			return;
		}
		
		ChatterEventOverridesComponent overrideComponent = eventData.Component as ChatterEventOverridesComponent;
		
		if( overrideComponent == null )
		{
			return;
		}
		
		// Check to see if he is already playing this event
		FloatReference timeRef;
		Dictionary<ChatterEventType, FloatReference> timers;
		int ownerInstanceID	= owner.GetInstanceID();
		if (!forced && m_characterCooldowns.TryGetValue(ownerInstanceID, out timers))
		{
			if (timers.TryGetValue(chatterEventType, out timeRef))
			{
				if (timeRef.Float > 0.0f)
				{
					return;
				}
			}
		}
		
		// Check to see if he can play because we are making this guy's voice depending on if 
		// he is party member or not
		CooldownGroup cooldownGroup = CooldownGroup.NPCs;
		if (PartyManager.Instance.IsActivePartyMember(owner))
		{
			cooldownGroup	= CooldownGroup.Party;
		}

		// If the cooldown for this event is still running then we cannot play
		float cooldownTimer = 0.0f;

		if (!forced && m_cooldownSets[(int)cooldownGroup].TryGetValue(chatterEventType, out cooldownTimer))
		{
			if (cooldownTimer > 0.0f)
			{
				return;
			}
		}
		
		ChatterPlayer	interruptedPlayer	= null;
		float			priority			= overrideComponent.Overrides.Priority; 
		float			maxWaitTime			= overrideComponent.Overrides.MaxWaitTime;
		
		// check to see if you can play using our interruption rules
		// we check owner first since it's quite permissive
		if (!forced && m_activeChatterPlayerGroups[(int) cooldownGroup].OwnerPlayers.TryGetValue(ownerInstanceID, out interruptedPlayer))
		{
			// determine if we will interrupt and I'm not dealing with the same event type (for cross eventtype prio intercept)
			// this logic could get more complicated and could live inside ChatterPlayer class
			// but sicne we already have the select statment for it, easier to keep here for now
			if (interruptedPlayer != null 
				&& interruptedPlayer.Priority > priority)
			{
				// a player is locked out of self interrupt by the InterruptType
				// if we were set to wait (queue) then do so
				switch (overrideComponent.Overrides.OnQueued)
				{
				case QueueType.Queue:
					QueueChatterEvent(priority, maxWaitTime, (int)cooldownGroup, chatter, chatterEventType, owner);
					return;
				case QueueType.Discard:
					return;
				}
			}
		}
		
		// Determine if the number of VO players for this group has capped out. In the future
		// we might want to add priority checks to kill off an existing player to make room for 
		// this guy, or allow the player to be queued up to wait for the next open slot.

		// check to see if the simultaneous vo count has capped out
		ChatterCooldownSettings settings = ChatterEventsGameData.Instance.CooldownSets[(int) cooldownGroup].ChatterEvents[(int) chatterEventType];

		if (!settings.PlayIfOffScreen && forced == false)
		{
			if (!IsOnScreen(owner))
			{
				return;
			}
		}

		List<ChatterPlayer> sameTypePlayers = m_activeChatterPlayerGroups[(int) cooldownGroup].EventPlayers[chatterEventType];

		// check against circumstance of configured simultaneousVO count per chatter type;
		if (!forced && settings.MaxSimultaneousVO > 0 && sameTypePlayers.Count >= settings.MaxSimultaneousVO)
		{
			// hey we want to queue, or discard
			switch (overrideComponent.Overrides.OnQueued)
			{
			case QueueType.Queue:
				QueueChatterEvent(priority, maxWaitTime, (int)cooldownGroup, chatter, chatterEventType, owner);
				return;
			case QueueType.Discard:
				return;
			}
		}

		// check against same group count and other rules first.
		if (!forced && m_activeChatterPlayerGroups[(int) cooldownGroup].GroupPlayers.Count >= ChatterEventsGameData.Instance.CooldownSets[(int) cooldownGroup].MaxSimultaneousVOInGroup)
		{
			// we are full up, attempt to see if there is a free lower prio slot we can take
			
			List<ChatterPlayer> groupPlayers = m_activeChatterPlayerGroups[(int) cooldownGroup].GroupPlayers;
			
			// iterate over the group players and find the player in this group with the lowest prio, 
			// then we can use that if we want 
			ChatterPlayer lowestPrioPlayer = null;

			for (int groupPlayerIndex = 0; groupPlayerIndex < groupPlayers.Count; groupPlayerIndex++)
			{
				if (groupPlayers[groupPlayerIndex].Priority < priority)
				{
					if (lowestPrioPlayer == null ||
						groupPlayers[groupPlayerIndex].Priority < lowestPrioPlayer.Priority)
					{
						lowestPrioPlayer = groupPlayers[groupPlayerIndex];
					}
				}
			}

			// this dude has a low enough priority to override, terminate and take his spot
			if (lowestPrioPlayer != null)
			{
				// player dies
				EndChatter(lowestPrioPlayer);
			}
			else
			{
				switch (overrideComponent.Overrides.OnQueued)
				{
				case QueueType.Queue:
					QueueChatterEvent(priority, maxWaitTime, (int)cooldownGroup, chatter, chatterEventType, owner);
					return;
				case QueueType.Discard:
					return;
				}
			}
		}

		StartChatterPlayer(chatter, chatterEventType, owner, (int)cooldownGroup, ownerInstanceID);
	}
	
	//**********************************************************************
	private void StartChatterPlayer(Chatter chatter, ChatterEventType chatterEventType, GameObject owner, int cooldownGroup, int ownerInstanceID)
	//**********************************************************************
	{
		ChatterEventData eventData = chatter.GetStartEvent(chatterEventType);
		ChatterEventOverridesComponent overrideComponent = eventData.Component as ChatterEventOverridesComponent;
		
		ChatterPlayer interruptedPlayer = null;
		
		// get cooldown settings
		ChatterCooldownSettings cooldownSettings = ChatterEventsGameData.Instance.CooldownSets[cooldownGroup].ChatterEvents[(int)chatterEventType];

		// allocate a player
		ChatterPlayer newPlayer = new ChatterPlayer(chatter, chatterEventType, owner);
		newPlayer.CooldownGroup		= cooldownGroup;
		newPlayer.OwnerInstanceID	= ownerInstanceID; 
		newPlayer.Priority			= overrideComponent.Overrides.Priority;
		
		// If we are still here we are good to go
		// if this guy has already got another event running then kill him off
		if(m_activeChatterPlayerGroups[cooldownGroup].OwnerPlayers.TryGetValue(ownerInstanceID, out interruptedPlayer) && interruptedPlayer != null)
		{
			EndChatter(interruptedPlayer);
		}

		//do we interrupt someone in the group or even ourselves?
		switch (overrideComponent.Overrides.OnInterrupt)
		{
		case InterruptType.Interrupt:
		{
			// handle interruption level
			switch (overrideComponent.Overrides.InterruptionLevel)
			{
			case ChatterLevel.All:
				// if set to all, kill everything
				while (m_activeChatterPlayers.Count > 0)
				{
					EndChatter(m_activeChatterPlayers[0]);
				}
				break;
			case ChatterLevel.Group:
				// kill all players in group
				while (m_activeChatterPlayerGroups[cooldownGroup].GroupPlayers.Count > 0)
				{
					EndChatter(m_activeChatterPlayerGroups[cooldownGroup].GroupPlayers[0]);
				}
				break;
			case ChatterLevel.EventType:
				while (m_activeChatterPlayerGroups[cooldownGroup].EventPlayers[chatterEventType].Count > 0)
				{
					EndChatter(m_activeChatterPlayerGroups[cooldownGroup].EventPlayers[chatterEventType][0]);
				}
				break;
			}
			break;
		}
		case InterruptType.PlaySimultaneously:
			// nop
			break;
			
		default:
			// discard, abort without playing
			return;
		}

		//record a ref count for chatter file
		chatter.RefCount++;

		m_activeChatterPlayers.Add(newPlayer);
		m_activeChatterPlayerGroups[cooldownGroup].GroupPlayers.Add(newPlayer);
		m_activeChatterPlayerGroups[cooldownGroup].EventPlayers[chatterEventType].Add(newPlayer);

		if(!m_activeChatterPlayerGroups[cooldownGroup].OwnerPlayers.ContainsKey(ownerInstanceID))
		{
			m_activeChatterPlayerGroups[cooldownGroup].OwnerPlayers.Add(ownerInstanceID, newPlayer);
		}
		else
		{
			m_activeChatterPlayerGroups[cooldownGroup].OwnerPlayers[ownerInstanceID] = newPlayer;
		}

		chatter.StartChatter(newPlayer, chatterEventType);
			
		newPlayer = chatter.StartFlowChart(newPlayer) as ChatterPlayer;
				
		// Update the characters individual timer
		Dictionary<ChatterEventType, FloatReference> timers;
		if (!m_characterCooldowns.TryGetValue(ownerInstanceID, out timers))
		{
			timers = DictionaryHelper.CreateWithEnumKey<ChatterEventType, FloatReference>();
			m_characterCooldowns.Add(ownerInstanceID, timers);
		}
		
		if (!timers.ContainsKey(chatterEventType))
		{
			timers.Add(chatterEventType, new FloatReference(overrideComponent.Overrides.Cooldown));
		}
		else
		{
			timers[chatterEventType].Float	= overrideComponent.Overrides.Cooldown;
		}

		// Update the timer for the group that was used
		m_cooldownSets[cooldownGroup][chatterEventType] = cooldownSettings.Cooldown;

		if (FlowChartPlayerAdded != null)
		{
			FlowChartPlayerAdded(newPlayer);
		}
	}
	
	//**********************************************************************
	public void EndChatter(ChatterPlayer player)
	//**********************************************************************
	{
		if (player == null || player.CurrentFlowChart == null || player.Completed)
		{
			return;
		}
		
		Chatter chatter = player.CurrentFlowChart as Chatter;
		if (chatter)
		{
			chatter.StopVO(player);
		}

		player.SetComplete();
		player.CurrentFlowChart.TriggerOnExitScripts(player);

		m_activeChatterPlayers.Remove(player);
		m_activeChatterPlayerGroups[player.CooldownGroup].GroupPlayers.Remove(player);
		m_activeChatterPlayerGroups[player.CooldownGroup].EventPlayers[player.ChatterEventType].Remove(player);
		m_activeChatterPlayerGroups[player.CooldownGroup].OwnerPlayers[player.OwnerInstanceID] = null;

		if (FlowChartPlayerRemoved != null)
		{
			FlowChartPlayerRemoved(player);
		}
	}

	//**********************************************************************
	private void QueueChatterEvent(float priority, float maxWaitTime, int cooldownGroupIndex, Chatter chatter, ChatterEventType chatterEventType, GameObject owner)
	//**********************************************************************
	{
		// Must have a valid event to play
		if (m_availableQueueEvents.Count <= 0)
		{
			return; 
		}

		QueuedChatterEvent queuedEvent = m_availableQueueEvents[0];
		m_availableQueueEvents.RemoveAt(0);
		
		queuedEvent.Priority				= priority;
		queuedEvent.CooldownGroupIndex		= cooldownGroupIndex;
		queuedEvent.Chatter					= chatter;
		queuedEvent.ChatterEventType		= chatterEventType;
		queuedEvent.Owner					= owner;
	
		if (maxWaitTime > 0.0f)
		{
			queuedEvent.MaxWaitTime			= maxWaitTime;
		}
		else
		{
			queuedEvent.MaxWaitTime			= Single.MaxValue;
		}

		for (int eventIndex = 0; eventIndex < m_chatterEventQueue.Count; eventIndex++)
		{
			if (m_chatterEventQueue[eventIndex].Priority < priority)
			{
				m_chatterEventQueue.Insert(eventIndex, queuedEvent);
				return;
			}
		}

		// All other events are higher priority
		m_chatterEventQueue.Add(queuedEvent);
	}
	
	//**********************************************************************
	private void UpdateQueuedEvents()
	//**********************************************************************
	{
		// Update and cull old chatter
		for (int queuedIndex = m_chatterEventQueue.Count-1; queuedIndex >= 0; queuedIndex--)	
		{
			QueuedChatterEvent queuedEvent			= m_chatterEventQueue[queuedIndex];
			queuedEvent.MaxWaitTime					-= TimeController.UnscaledDeltaTime;

			if (queuedEvent.MaxWaitTime <= 0.0f || queuedEvent.Owner == null)
			{
				// The event has expired or its owner is gone - recycle
				m_availableQueueEvents.Add(queuedEvent);
				m_chatterEventQueue.RemoveAt(queuedIndex);
			}
			else
			{
				// dude became dead while in the queue, remove
				Health health = queuedEvent.Owner.GetComponent<Health>();
				if (health != null)
				{
					if (health.IsDead || health.IsUnconscious)
					{
						// The event has expired - recycle
						m_availableQueueEvents.Add(queuedEvent);
						m_chatterEventQueue.RemoveAt(queuedIndex);
					}
				}
			}
		}

		// Determine the eligible event with the highest priority
		for (int queuedIndex = 0; queuedIndex < m_chatterEventQueue.Count; queuedIndex++)
		{
			QueuedChatterEvent queuedEvent = m_chatterEventQueue[queuedIndex];

			// Make sure the characters slot is free
			ChatterPlayer interruptedPlayer = null;
			int ownerInstanceID	= queuedEvent.Owner.GetInstanceID();
			if (m_activeChatterPlayerGroups[queuedEvent.CooldownGroupIndex].OwnerPlayers.TryGetValue(ownerInstanceID, out interruptedPlayer))
			{
				if (interruptedPlayer != null)
				{
					continue;
				}
			}

			// Make sure the max audibility count hasn't been hit yet
			ChatterCooldownSettings settings	= ChatterEventsGameData.Instance.CooldownSets[queuedEvent.CooldownGroupIndex].ChatterEvents[(int) queuedEvent.ChatterEventType];
			List<ChatterPlayer> activePlayers	= m_activeChatterPlayerGroups[queuedEvent.CooldownGroupIndex].EventPlayers[queuedEvent.ChatterEventType];

			if (settings.MaxSimultaneousVO > 0)
			{
				if (activePlayers.Count >= settings.MaxSimultaneousVO)
				{
					continue;
				}
			}

			// Make sure the overall group audibility count hasn't hit yet
			if (m_activeChatterPlayerGroups[queuedEvent.CooldownGroupIndex].GroupPlayers.Count >= ChatterEventsGameData.Instance.CooldownSets[queuedEvent.CooldownGroupIndex].MaxSimultaneousVOInGroup)
			{
				continue;
			}
			
			// Make sure this event isn't cut by more important events
			bool hasHigherEventThisFrame = false;
			for (int activeIndex = 0; activeIndex < m_activeChatterPlayers.Count; activeIndex++)
			{
				if (m_activeChatterPlayers[activeIndex].Priority > queuedEvent.Priority)
				{
					hasHigherEventThisFrame = true;
					break;
				}
			}
			
			if (hasHigherEventThisFrame == true)
			{
				continue;
			}
			
			// It should be safe to play this event			
			m_availableQueueEvents.Add(queuedEvent);
			m_chatterEventQueue.RemoveAt(queuedIndex);
			StartChatter(queuedEvent.Chatter, queuedEvent.ChatterEventType, queuedEvent.Owner);
			break;	// Only one queued up event should be played per frame
		}
	}

	//**********************************************************************
	private bool IsOnScreen(GameObject owner)
	//**********************************************************************
	{
		return GameUtilities.IsGameObjectOnScreen(owner);
	}
	
	//**********************************************************************
	public bool IsChatterActive(ChatterPlayer chatterObject)
	//**********************************************************************
	{
		if (chatterObject == null)
		{
			return false;
		}
		
		return m_activeChatterPlayers.Contains(chatterObject);
	}

	//**********************************************************************
	public List<ChatterPlayer> GetActiveBarkstringChatterForHUD()
	//**********************************************************************
	{
		return m_activeChatterPlayers;
	}

	//**********************************************************************
	public void SetNodeCyclePosition(Chatter chatter, int nodeID, int cyclePosition)
	//**********************************************************************
	{
		if (!NodeCyclePositions.ContainsKey(chatter.ID))
		{
			NodeCyclePositions.Add(chatter.ID, new Dictionary<int, int>());
		}

		Dictionary<int, int> chatterdata = NodeCyclePositions[chatter.ID];
		// If this node doesn't exist, go on. Otherwise, replace the cycle position.
		if (!chatterdata.ContainsKey(nodeID))
		{
			chatterdata.Add(nodeID, cyclePosition);
		}
		else
		{
			chatterdata[nodeID] = cyclePosition;
		}
	}

	//**********************************************************************
	public int GetNodeCyclePosition(Chatter chatter, int nodeID)
	//**********************************************************************
	{
		if (!NodeCyclePositions.ContainsKey(chatter.ID))
		{
			NodeCyclePositions.Add(chatter.ID, new Dictionary<int, int>());
		}

		Dictionary<int, int> chatterdata = NodeCyclePositions[chatter.ID];
		if (chatterdata.ContainsKey(nodeID))
		{
			return chatterdata[nodeID];
		}

		// If not, return -1.
		return -1;
	}

	//**********************************************************************
	public int GetLastPlayedRandomCycleNode(Chatter chatter, int nodeID)
	//**********************************************************************
	{
		if (!LastPlayedRandomCycleNode.ContainsKey(chatter.ID))
		{
			LastPlayedRandomCycleNode.Add(chatter.ID, new Dictionary<int, int>());
		}

		Dictionary<int, int> chatterdata = LastPlayedRandomCycleNode[chatter.ID];
		if (chatterdata.ContainsKey(nodeID))
		{
			return chatterdata[nodeID];
		}

		// If not, return -1.
		return -1;
	}

	//**********************************************************************
	public void AddPlayedRandomCycleNode(Chatter chatter, int nodeID, int playedNodeID)
	//**********************************************************************
	{
		if (!PlayedRandomCycleNodes.ContainsKey(chatter.ID))
		{
			PlayedRandomCycleNodes.Add(chatter.ID, new Dictionary<int, List<int>>());
		}

		Dictionary<int, List<int>> chatterdata = PlayedRandomCycleNodes[chatter.ID];
		if (!chatterdata.ContainsKey(nodeID))
		{
			chatterdata.Add(nodeID, new List<int>());
		}
		chatterdata[nodeID].Add(playedNodeID);

		if (!LastPlayedRandomCycleNode.ContainsKey(chatter.ID))
		{
			LastPlayedRandomCycleNode.Add(chatter.ID, new Dictionary<int, int>());
		}
		Dictionary<int, int> lastPlayedRandomCycleNode = LastPlayedRandomCycleNode[chatter.ID];
		if (!lastPlayedRandomCycleNode.ContainsKey(nodeID))
		{
			lastPlayedRandomCycleNode.Add(nodeID, -1);
		}
		lastPlayedRandomCycleNode[nodeID] = playedNodeID;
	}

	//**********************************************************************
	public bool HasRandomCycleNodeBeenPlayed(Chatter chatter, int nodeID, int playedNodeID)
	//**********************************************************************
	{
		Dictionary<int, List<int>> chatterdata = null;
		List<int> playedNodes = null;

		if (PlayedRandomCycleNodes.TryGetValue(chatter.ID, out chatterdata))
		{
			if (chatterdata.TryGetValue(nodeID, out playedNodes))
			{
				return playedNodes.Contains(playedNodeID);
			}
		}

		return false;
	}

	//**********************************************************************
	public void ClearPlayedRandomCycleNodes(Chatter chatter, int nodeID)
	//**********************************************************************
	{
		Dictionary<int, List<int>> chatterdata = null;
		List<int> playedNodes = null;

		if (PlayedRandomCycleNodes.TryGetValue(chatter.ID, out chatterdata))
		{
			if (chatterdata.TryGetValue(nodeID, out playedNodes))
			{
				playedNodes.Clear();
			}
		}
	}

	//**********************************************************************
	public void SetChatterVariable(ChatterEventType eventType, GameObject owner, object arg)
	//**********************************************************************
	{
		CooldownGroup cooldownGroup = CooldownGroup.NPCs;
		if (PartyManager.Instance.IsActivePartyMember(owner))
		{
			cooldownGroup 	= CooldownGroup.Party; 
		}
		
		m_chatterVariables[(int) cooldownGroup][eventType] = arg;
	}
	
	//**********************************************************************
	public object GetChatterVariable(ChatterEventType eventType)
	//**********************************************************************
	{
		CooldownGroup cooldownGroup = CooldownGroup.NPCs;
		if (PartyManager.Instance.IsActivePartyMember(ActiveSpeaker))
		{
			cooldownGroup 	= CooldownGroup.Party; 
		}
		
		return m_chatterVariables[(int) cooldownGroup][eventType];
	}
	//**********************************************************************
	public static ChatterEventType GetEventFromAbility(ChatterAbilityVocalization ability)
	//**********************************************************************
	{
		switch( ability )
		{
			case ChatterAbilityVocalization.AbilityCast:		return ChatterEventType.AbilityCast;
			case ChatterAbilityVocalization.BarbarianShout:		return ChatterEventType.BarbarianShout;
			case ChatterAbilityVocalization.ChanterChant1:		return ChatterEventType.ChanterChant1;
			case ChatterAbilityVocalization.ChanterChant2:		return ChatterEventType.ChanterChant2;
			case ChatterAbilityVocalization.ChanterChant3:		return ChatterEventType.ChanterChant3;
			case ChatterAbilityVocalization.ChanterChant4:		return ChatterEventType.ChanterChant4;
			case ChatterAbilityVocalization.ChanterChant5:		return ChatterEventType.ChanterChant5;
			case ChatterAbilityVocalization.ChanterInvocation1:	return ChatterEventType.ChanterInvocation1;
			case ChatterAbilityVocalization.ChanterInvocation2:	return ChatterEventType.ChanterInvocation2;
			case ChatterAbilityVocalization.ChanterInvocation3:	return ChatterEventType.ChanterInvocation3;
			case ChatterAbilityVocalization.ChanterInvocation4:	return ChatterEventType.ChanterInvocation4;
			case ChatterAbilityVocalization.ChanterInvocation5:	return ChatterEventType.ChanterInvocation5;
			case ChatterAbilityVocalization.CipherMindWhisper1:	return ChatterEventType.CipherMindWhisper1;
			case ChatterAbilityVocalization.CipherMindWhisper2:	return ChatterEventType.CipherMindWhisper2;
			case ChatterAbilityVocalization.CipherMindWhisper3:	return ChatterEventType.CipherMindWhisper3;
			case ChatterAbilityVocalization.CipherMindWhisper4:	return ChatterEventType.CipherMindWhisper4;
			case ChatterAbilityVocalization.CipherMindWhisper5:	return ChatterEventType.CipherMindWhisper5;
			case ChatterAbilityVocalization.GenericSpellCast1:	return ChatterEventType.GenericSpellCast1;
			case ChatterAbilityVocalization.GenericSpellCast2:	return ChatterEventType.GenericSpellCast2;
			case ChatterAbilityVocalization.GenericSpellCast3:	return ChatterEventType.GenericSpellCast3;
			case ChatterAbilityVocalization.GenericSpellCast4:	return ChatterEventType.GenericSpellCast4;
			case ChatterAbilityVocalization.GenericSpellCast5:	return ChatterEventType.GenericSpellCast5;
			case ChatterAbilityVocalization.PaladinCommandAllied:	return ChatterEventType.PaladinCommandAllied;
			case ChatterAbilityVocalization.PaladinCommandEnemy:	return ChatterEventType.PaladinCommandEnemy;
		}
		
		return ChatterEventType.AbilityCast;
	}
}
}
