using UnityEngine;
using System;
using System.Collections.Generic;
using Game.GameData;
using Game.AI;
using Game.UI;
using Onyx;
using System.Linq;

namespace Game
{
    /// <summary>
    /// A type of usable which handles starting a conversation.
    /// </summary>
    [Serializable]
    [ScriptEventType(new ScriptEvent.ScriptEvents[2] { ScriptEvent.ScriptEvents.OnPickpocket, ScriptEvent.ScriptEvents.OnCaughtItemStealing })]
    public class NPCInteraction : UsableWithExposedRadius
    {
        public static readonly System.Guid  TypeID = new System.Guid( "fa1b69c8-ecb3-4d06-84bc-92d5d970f189" );

        // Don't forget to update SaveVersionNPCInteraction in GameSettings.asset !!!!!!!
        public const int SaveVersion = 1;

        /// <summary>
        /// This is the version captured on Load().  It should be used instead of NPCInteraction.SaveVersion when using 
        /// a Loading Manager to synchronize object loads.
        /// </summary>        
        [System.NonSerialized()]
        private int m_loadVersion = 0;

        /// <summary>
        /// This is the conversation to play
        /// </summary>
        [Tooltip( "The conversation to play on interaction." )]
        public ConversationReference Conversation = new ConversationReference();

        /// <summary>
        /// This is the reactive bark to play if the conversation reference is empty.
        /// </summary>
        [Tooltip( "The reactive bark chatter to play on interaction." )]
        public ChatterReference ReactiveBark = new ChatterReference();


        /// <summary>
        /// let party members attack us for pickpocketing rather than killscript/OnPickpocket execution
        /// if this isn't true.
        /// </summary>
        public bool AttackPickpocket = false;

        /// <summary>
        /// If true, the player won't be able to pickpocket.
        /// </summary>
        public bool CannotPickpocket = false;

        /// <summary>
        /// If true, this conversation will interrupt NPC barks and idles. Hostile conversations don't ever do this.
        /// </summary>
        [Tooltip("Does this dialogue interrupt and pause any other conversations the character might be participating in?")]
        public bool Interrupts = true;

        // Whether the object should show a name over it's head to assist in identifying it.
        public enum ShowNameTooltipBehavior
        {
            Default,
            ForceShow,
            ForceHide
        };

        // Tooltip
        public ShowNameTooltipBehavior TooltipBehavior = ShowNameTooltipBehavior.Default;

        // Force the tooltip onto the character's head, because we suspect the character root node is located outside the character's torso
        // which breaks the dot product check to see which side of the character the camera is facing.
        // used only on special characters who are laying down.
        [Tooltip("If set, forces tooltips to be tied to the character's head position. Used for characters that are laying down.")]
        public bool ForceTooltipOnHead;

        /// <summary>
        /// If true, the character should face the user who initiated this interaction.
        /// </summary>
        [Tooltip("If set, the character faces the user when interacted with.")]
        public bool FaceInteractionUser = true;

        /// <summary>
        /// True if this character wants to talk to the player about something. This value is serialized.
        /// </summary>
        public bool WantsToTalk
        {
            get { return m_persistentNPCInteraction.WantsToTalk; }
            set { m_persistentNPCInteraction.WantsToTalk = value; }
        }

        /// <summary>
        /// True if the player has ever been caught pickpocketing this character. This value is serialized.
        /// </summary>
        public bool PlayerCaughtPickpocketing
        {
            get { return m_persistentNPCInteraction.PlayerCaughtPickpocketing; }
            set { m_persistentNPCInteraction.PlayerCaughtPickpocketing = value; }
        }

        /// <summary>
        /// The number of times this character has caught the entire party pickpocketing them.
        /// </summary>
        public int CaughtPartyPickpocketingCount
        {
            get { return m_persistentNPCInteraction.CaughtPartyPickpocketingCount; }
            set { m_persistentNPCInteraction.CaughtPartyPickpocketingCount = value; }
        }

        /// <summary>
        /// The number of times this character has caught the entire party stealing from a container.
        /// </summary>
        public int CaughtPartyStealingCount
        {
            get { return m_persistentNPCInteraction.CaughtPartyStealingCount; }
            set { m_persistentNPCInteraction.CaughtPartyStealingCount = value; }
        }

        /// <summary>
        /// The total number of times this character has perceived the entire party not being in stealth.
        /// </summary>
        public int PerceivedPartyTotalCount
        {
            get { return m_persistentNPCInteraction.PerceivedPartyTotalCount; }
            set { m_persistentNPCInteraction.PerceivedPartyTotalCount = value; }
        }

        /// <summary>
        /// The number of times this character has perceived the entire party out of stealth.
        /// </summary>
        public int PerceivedPartyFromStealthCount
        {
            get { return m_persistentNPCInteraction.PerceivedPartyFromStealthCount; }
            set { m_persistentNPCInteraction.PerceivedPartyFromStealthCount = value; }
        }


        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public bool WantsToTalk = false;
            [NonSerialized]
            public bool PlayerCaughtPickpocketing = false;
            [NonSerialized]
            public int CaughtPartyPickpocketingCount = 0;
            [NonSerialized]
            public int CaughtPartyStealingCount = 0;
            [NonSerialized]
            public int PerceivedPartyTotalCount = 0;
            [NonSerialized]
            public int PerceivedPartyFromStealthCount = 0;
        }
        [HideInInspector]
        private PersistentData m_persistentNPCInteraction = new PersistentData();

        // Don't forget to update SaveVersionNPCInteraction in GameSettings.asset !!!!!!!
        public override Guid GetTypeID()
        {
            return TypeID; // MUST BE UNIQUE PER COMPONENT
        }
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }
        public override void Save(System.IO.BinaryWriter writer)
        {
            PersistentUtils.WriteInt( writer, base.GetSaveVersion() );

            base.Save(writer);

            PersistentUtils.WriteBool(writer, m_persistentNPCInteraction.WantsToTalk);
            PersistentUtils.WriteBool(writer, m_persistentNPCInteraction.PlayerCaughtPickpocketing);
            PersistentUtils.WriteInt(writer, m_persistentNPCInteraction.CaughtPartyPickpocketingCount);
            PersistentUtils.WriteInt(writer, m_persistentNPCInteraction.CaughtPartyStealingCount);
            PersistentUtils.WriteInt(writer, m_persistentNPCInteraction.PerceivedPartyTotalCount);
            PersistentUtils.WriteInt(writer, m_persistentNPCInteraction.PerceivedPartyFromStealthCount);
        }

        public override void SaveJson(System.Text.StringBuilder writer)
        {
            // Assuming the json writer is in StartObject mode.

            base.SaveJson(writer);

            PersistentUtils.WriteJsonBool(writer, "WantsToTalk", m_persistentNPCInteraction.WantsToTalk);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "PlayerCaughtPickpocketing", m_persistentNPCInteraction.PlayerCaughtPickpocketing);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "CaughtPartyPickpocketingCount", m_persistentNPCInteraction.CaughtPartyPickpocketingCount);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "CaughtPartyStealingCount", m_persistentNPCInteraction.CaughtPartyStealingCount);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "PerceivedPartyTotalCount", m_persistentNPCInteraction.PerceivedPartyTotalCount);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "PerceivedPartyFromStealthCount", m_persistentNPCInteraction.PerceivedPartyFromStealthCount);
        }

        public override void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion: LoadVersion1(reader); break;
                default: throw new System.Exception("Invalid version number " + version + " passed into NPCInteraction.");
            }
        }
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            int componentVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, componentVersion);

            m_persistentNPCInteraction.WantsToTalk = PersistentUtils.ReadBool(reader);
            m_persistentNPCInteraction.PlayerCaughtPickpocketing = PersistentUtils.ReadBool(reader);
            m_persistentNPCInteraction.CaughtPartyPickpocketingCount = PersistentUtils.ReadInt(reader);
            m_persistentNPCInteraction.CaughtPartyStealingCount = PersistentUtils.ReadInt(reader);
            m_persistentNPCInteraction.PerceivedPartyTotalCount = PersistentUtils.ReadInt(reader);
            m_persistentNPCInteraction.PerceivedPartyFromStealthCount = PersistentUtils.ReadInt(reader);
        }

        public int PickpocketDifficulty
        {
            get { return m_pickpocketDifficulty; }
        }

        public float AvailabilityRadius = 6.0f;

        private FlowChartPlayer m_activeConversation;
        private OEIFormats.FlowCharts.Conversations.ConversationData m_loadedConversation;
        private Faction m_faction;
        private CharacterStats m_stats;
        private Inventory m_inventory;
        private GameObject m_pickpocketer;
        private int m_pickpocketDifficulty;
        private int m_pickpocketLOSModifier;

        /// <summary>
        /// Whether of not the player can pickpocket this character.
        /// </summary>
        public bool CanPickpocket
        {
            get
            {
                // Can't steal if we have no one to steal from.
                if (m_inventory == null)
                    return false;

                // If we're the override set to false, we don't have pickpocketing.
                if (CannotPickpocket)
                    return false;

                // can't steal from people in the party.
                if (SingletonBehavior<PartyManager>.Instance.GetPartyMemberStatus( gameObject ) != Game.GameData.PartyMemberStatus.NotInParty)
                    return false;

                // If we're a creature, we can only pickpocket if we're a type that allows us to.
                if (m_stats != null && m_stats.CreatureType != null && m_stats.CreatureType != GameData.CreatureTypeGameData.Empty)
                    return m_stats.CreatureType.CanBePickpocketed;

                return true;
            }
        }

        /// <summary>
        /// Preload just the minimal needed for the conversation. 
        /// Library preactivation requires static data to be read only, so we can't double load the ConversationData.
        /// </summary>
        protected override void Preactivate()
        {
            base.Preactivate();
            
            if (!Conversation.IsEmpty())
            {
                m_loadedConversation = ResourceManager.ConversationDataManager.LoadConversationData(Conversation.ID);

                if (m_loadedConversation != null)
                    StringTableManager.LoadStringTable(Game.Conversation.GetStringTableName(m_loadedConversation));
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_inventory = GetComponent<Inventory>();
            if (m_inventory)
            {
                m_inventory.OnAdded.Subscribe(HandleItemAdded);
                m_inventory.OnRemoved.Subscribe(HandleItemRemoved);
            }

            AIController aiController = GetComponent<AIController>();
            if (aiController)
            {
                aiController.OnPerception += HandlePerception;
            }

            gameObject.layer = LayerUtility.FindLayerValue( "Character" );
        }

        protected override void OnyxDestroy()
        {
            MyDestroy();

            // NOTE: Conversation references cannot be fully unloaded since we unfortunately can't 
            // rely on OnDestroy to release shared references.
            if (!Conversation.IsEmpty())
            {
                if (m_loadedConversation != null)
                    StringTableManager.UnloadStringTable(Game.Conversation.GetStringTableName(m_loadedConversation));

                ResourceManager.ConversationDataManager.FreeConversationData(Conversation.ID);
            }

            base.OnyxDestroy();
        }


        public override void CacheComponents()
        {
            m_inventory = GetComponent<Inventory>();
            m_stats = GetComponent<CharacterStats>();
            m_faction = GetComponent<Faction>();

            base.CacheComponents();
        }

        private void OnApplicationQuit()
        {
            MyDestroy();
        }
        private void MyDestroy()
        {
            if (m_activeConversation != null && SingletonBehavior<ConversationManager>.Instance != null)
            {
                if (!m_activeConversation.Completed)
                {
                    // O-1094 Unity hangs when quitting immediately after boot
                    // (bad AI state, trying to start conversation while quitting app)
                    SingletonBehavior<ConversationManager>.Instance.EndConversation(m_activeConversation);
                }
                m_activeConversation = null;
            }

            if (m_inventory)
            {
                OnyxEventUtility.UnsubscribeSafe(m_inventory.OnAdded, HandleItemAdded);
                OnyxEventUtility.UnsubscribeSafe(m_inventory.OnRemoved, HandleItemRemoved);
            }

            AIController aiController = GetComponent<AIController>();
            if (aiController)
            {
                aiController.OnPerception -= HandlePerception;
            }
        }

        /// <summary>
        /// Retrieves the correct cursor for this item
        /// </summary>
        public override GameCursor.CursorType GetDesiredCursor()
        {
            if (IsUsable && SingletonBehavior<PartyManager>.Instance.IsPrimaryPartyMemberSelected() &&
                !SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(gameObject) )
            {
                // Don't try to pickpocket if we're not in stealth mode.
                bool anyoneInStealth = SingletonBehavior<PartyManager>.Instance.IsAnyPartyMemberInStealth(true);
                PartyMember member = SingletonBehavior<PartyManager>.Instance.GetClosestSelectedPrimaryMember(transform.position, !anyoneInStealth);
                Stealth stealth = member.GetComponent<Stealth>();
                if (CanPickpocket && stealth != null && stealth.IsInStealthMode(false))
                {
                    return GameCursor.CursorType.Pickpocket;
                }

                return GameCursor.CursorType.Talk;
            }

            return GameCursor.CursorType.Normal;
        }

        public override bool IsUsable
        {
            get
            {
                bool busy = false;

                // Don't allow this object to be usable if it's in a bad AI state.
                AIController ai = GetComponent<AIController>();
                if (ai != null)
                {
                    busy = ai.IsBusy || ai.IsTownieReacting;
                }

                // Don't allow this object to be usable if it's hostile to the player.
                if( m_faction && m_faction.GetRelationshipToPlayer() == Relationship.Hostile )
                {
                    return false;
                }

                return base.IsUsable && !busy && !GameState.InCombat && IsVisibleInFog;
            }
        }

        public override bool IsClickable
        {
            get
            {
                // Disallow clicking on active party members.
                if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(gameObject))
                    return false;

                return base.IsClickable;
            }
        }

        public override bool Use(GameObject user)
        {
            if (!IsUsable)
            {
                return false;
            }
            base.Use(user);

            m_pickpocketer = null;
            m_pickpocketDifficulty = 0;
            m_pickpocketLOSModifier = 0;
            if (user != null)
            {
                GameState.LastPersonToUseScriptedInteraction = user;
            }

            Stealth stealth = user != null ? user.GetComponent<Stealth>() : null;
            CharacterStats stats = GetComponent<CharacterStats>();
            if (CanPickpocket && stats != null && stealth != null && stealth.IsInStealthMode(false))
            {
                // start stealing

                Loot loot = GetComponent<Loot>();
                if (loot != null)
                {
                    loot.PopulateInventory();
                }

                m_pickpocketer = user;
                
                // if we have too much suspicion, we aren't allowed to pickpocket at all.
                if (stealth.HighestSuspicion >= 200f)
                {
                    CreateCannotPickpocketWarning();
                    return false;
                }
                
                m_pickpocketDifficulty = SkillManager.GetSleightOfHandLevelModifier(stats.Level);
                
                float angle = stats.StealthedCharacterVisionAngle;
                float distance = stats.StealthedCharacterVisionDistance;
                
                float distanceSq = Onyx.Math.Distance2DSquared(transform.position, m_pickpocketer.transform.position);
                if (distanceSq < distance*distance)
                {
                    Vector3 fromTarget = m_pickpocketer.transform.position - transform.position;
                    float visionAngle = Vector3.Angle(transform.forward, fromTarget);
                    if (visionAngle < angle * 0.5f)
                    {
                        m_pickpocketLOSModifier = SkillManager.SleightOfHandSettings.VisionModifier;
                    }
                }

                PartyMember member = user.GetComponent<PartyMember>();
                BaseInventory npcInventory = GetComponent<BaseInventory>();

                UISingletonHudWindow<UILootManager>.Instance.IsPickpocketing = true;
                UISingletonHudWindow<UILootManager>.Instance.SetData(member, npcInventory, null, gameObject);
                UISingletonHudWindow<UILootManager>.Instance.ShowWindow();

                UIAudioManager.Instance.Play(StealthUIAudioEventType.PickPocketBegin);
            }
            else
            {
                // start talking

                // NOTE: We must check for an active conversation on use, as well as in qualification.  The reason for this
                // is that the Qualification system is multi-threaded, which means that when this character IS in a conversation
                // that we converse with, having these two characters be "mutual dependencies" on each other's state can cause
                // Unity to lock up because of the attempt to do such an opereration while multithreaded operations are occurring.
                // Checking it here, we are able to avoid that entirely, because we'll be on the main thread again. (With no
                // parental conversations blocking the prompt from happening)
                if (m_activeConversation != null)
                    return false;

                IEnumerable<UIBarkString> barks = UIBarkstringManager.Instance.GetActiveBarks().Where( uibs => uibs.GetSpeaker() == gameObject );
                if( barks.Any() )
                {
                    if( Interrupts )
                    {
                        // kill all active barks if it's an interruptable conversation
                        IList<UIBarkString> activeBarks = UIBarkstringManager.Instance.GetActiveBarks();
                        for (int i = activeBarks.Count - 1; i >= 0; --i)
                        {
                            activeBarks[i].Kill( true );
                        }
                    }
                    else
                    {
                        // uninterruptable conversations will be queued if they can happen.
                        return false;
                    }
                }

                FireUseAudio();				

                // Start the conversation, if it exists
                StartConversation(user);
            }

            return true;
        }

        protected override void OnyxUpdate()
        {
            if (m_activeConversation != null)
            {
                if (SingletonBehavior<ConversationManager>.Instance.IsConversationActive(m_activeConversation))
                {
                    return;
                }
                m_activeConversation = null;
            }

            base.OnyxUpdate();
        }

        private void StartConversation(GameObject user)
        {
            if (!DataReference.IsNullOrEmpty(Conversation))
            {
                if (m_activeConversation == null)
                {
                    m_activeConversation = SingletonBehavior<ConversationManager>.Instance.StartConversation(Conversation.ID, gameObject);
                    SetSpeakerAI(m_activeConversation, gameObject, user, FaceInteractionUser);
                }
            }
            else
            {
                SingletonBehavior<ChatterManager>.Instance.StartNPCReactiveBarkChatter(ChatterEventType.NPCTalkStandard, gameObject);
            }
        }

        public bool IsPartyMemberInRange(PartyMember member)
        {
            if (member == null)
            {
                return false;
            }

            Vector3 playerPos = (GameState.LastPersonToUseScriptedInteraction != null)
                                    ? GameState.LastPersonToUseScriptedInteraction.transform.position
                                    : GameState.PlayerCharacter.transform.position;

            float QuestMinObtainDistance = AvailabilityRadius;
            float minDistanceSquared = QuestMinObtainDistance * QuestMinObtainDistance;

            // Set it true if we are within range to pickup quest outcome item.
            // Early exit if we are out of range.
            if ((member.transform.position - playerPos).sqrMagnitude > minDistanceSquared)
            {
                return false;
            }

            return true;
        }

        public static void SetSpeakerAI(FlowChartPlayer convo, GameObject speaker, GameObject user, bool faceUser)
        {
            AIController aiController = speaker.GetComponent<AIController>();
            if ( aiController != null )
            {
                // Always try to interrupt states which will handle the Dialogue wait pause.
                if ( aiController.GetCurrentBehaviorType() == AIBehaviorType.WaitForDialogueToEnd )
                {
                    // Setup dialogue wait params if we're already in the state.
                    DialogueParams param = aiController.BehaviorStack.CurrentBehavior.AIParams as DialogueParams;
                    param.Target = user;
                    param.FaceUser = faceUser;
                }
                else if ( aiController.ShouldConversationInterruptBehavior() )
                {
                    AIBehavior aiState = AIBehaviorManager.AllocateWaitForDialogueToEndBehavior( user, convo, faceUser, 0 );
                    aiController.BehaviorStack.PushBehavior( aiState );
                }
                else
                {
                    GameObject target = null;
                    if ( faceUser && aiController.CanFaceUserForConversation() )
                    {
                        target = user;
                    }

                    aiController.PauseStateForConversation( convo, target );
                }
            }
        }

        public override Vector3 GetClosestInteractionPoint(Vector3 worldPos, float arrivalDistance, GameObject interactor)
        {
            Mover mover = GetComponent<Mover>();
            if (mover != null) // only the AI gets to specify interaction points
            {
                // causes him to not be interactable until he has a place to walk to
                if (!HasInteractionObject || GetDesiredCursor() == GameCursor.CursorType.Pickpocket )
                {
                    return transform.position;
                }
            }

            return base.GetClosestInteractionPoint(worldPos, arrivalDistance, interactor);
        }



        private void HandleItemAdded(BaseInventory sender, Item item)
        {
            // do nothing if we aren't pickpocketing.
            if (m_pickpocketer == null)
            {
                return;
            }

            Consumable consumable = item as Consumable;
            if (consumable != null && consumable.PickpocketAbility != null)
            {
                consumable.SetTrigger(m_pickpocketer);
            }

            return;
        }
        private void HandleItemRemoved(BaseInventory sender, Item item, bool originalItem)
        {
            // do nothing if we aren't pickpocketing.
            if (m_pickpocketer == null)
            {
                return;
            }

            if (item != null)
            {
                Consumable consumable = item as Consumable;
                if (consumable != null && consumable.PickpocketAbility != null)
                {
                    consumable.StopTrigger();
                }

                if (!originalItem)
                {
                    return;
                }
            }

            // ignore removals if we aren't a faction with stats, or if we're a party faction.
            if (m_stats == null)
            {
                return;
            }
            if (m_faction == null || m_faction.IsInPlayerFaction)
            {
                return;
            }

            ScriptEvent scriptEvent = GetComponent<ScriptEvent>();
            if (scriptEvent)
            {
                scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnPickpocket);
            }
        }

        public int GetPickpocketDetectedRequirement(Item item)
        {
            int difficulty = m_pickpocketDifficulty + m_pickpocketLOSModifier + SkillManager.GetSleightOfHandDetectionModifier(item.ItemData.FilterType);
            if (difficulty <= 0) difficulty = 1;
            return difficulty;
        }

        public bool IsPickpocketDetected(Item item)
        {
            if (m_pickpocketer == null)
            {
                return false;
            }

            int requirement = GetPickpocketDetectedRequirement(item);

            CharacterStats pickpocketerStats = m_pickpocketer.GetComponent<CharacterStats>();
            int mySkill = pickpocketerStats.CalculateSkillWithAssists(SkillManager.SleightOfHandSkill);
            return mySkill < requirement;
        }

        public int GetPickpocketAllowedRequirement(Item item)
        {
            int difficulty = m_pickpocketDifficulty + SkillManager.GetSleightOfHandItemModifier(item.ItemData.FilterType);
            if (difficulty <= 0) difficulty = 1;
            return difficulty;
        }

        public bool IsPickpocketAllowed(Item item)
        {
            if (m_pickpocketer == null)
            {
                return false;
            }
            if (!item.ItemData.CanBePickpocketed)
            {
                return false;
            }

            int requirement = GetPickpocketAllowedRequirement(item);

            CharacterStats pickpocketerStats = m_pickpocketer.GetComponent<CharacterStats>();
            int mySkill = pickpocketerStats.CalculateSkillWithAssists(SkillManager.SleightOfHandSkill);
            return mySkill >= requirement;
        }

        private bool IsValidPickpocketItem(Item item)
        {
            return (item.ItemData.CanBePickpocketed &&
                    (item.ItemData.FilterType == ItemFilter.Consumables || item.ItemData.FilterType == ItemFilter.Quest));
        }

        private void CreateCannotPickpocketWarning()
        {
            string text = GuiStringTable.GetText(3911);
            Console.AddMessage(text, Scripts.ConsoleNotifyColor);
            UIPopcornTextManager.ShowWarning(text, m_pickpocketer, 3f);
        }

        public static void CreateTheftNotice(GameObject user)
        {
            string text = string.Empty;
            if (user == GameState.PlayerCharacter.gameObject || user == null)
            {
                text = GuiStringTable.GetText(1646);
            }
            else
            {
                CharacterStats userStats = user.GetComponent<CharacterStats>();
                if (userStats != null)
                {
                    // format = character was detected stealing [by character] : 
                    text = GuiStringTable.Format(1647, new object[1] { Game.CharacterStatsUtility.NameColored(userStats) });
                }
                else
                {
                    // default is character/not paying attention : character was detected stealing
                    text = GuiStringTable.GetText(1646);
                }
            }
            Console.AddMessage(text);
            UIPopcornTextManager.ShowWarning(text, user, 3f);
        }

        public void HandlePerception(GameObject owner, GameObject target, bool fromStealth)
        {
            if( target && target.GetComponent<PartyMember>() )
            {
                PerceivedPartyTotalCount += 1;
                if( fromStealth )
                {
                    PerceivedPartyFromStealthCount += 1;
                }
            }
        }
    }
}
