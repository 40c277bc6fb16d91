/*
 * Holds one ship's changing state during a ship duel: hull and sail health, ammunition, bearing to
 * the other ship, the current action and how many turns it still takes, cannon reloads, injured
 * crew and active duel events. The parent ShipDuelState reaches each ship through GetShip and
 * GetOtherShip, and the hooks StartRound, StartAnyTurn and StartMyTurn advance reloads, events and
 * healing. In live play DoAction runs an action, logs messages, plays audio and queues damage
 * until FinalizeQueuedDamage applies it. In minimax evaluation, MinimaxDoAction clones the parent
 * state and applies expected average damage straight to the clone. Outside simulation, the health
 * and bearing setters also push values to the shared ShipConfiguration and to the audio manager.
 */
using UnityEngine;
using Game.GameData;
using System.Collections.Generic;
using System;
using Onyx;
using System.Linq;

namespace Game
{
    public class ShipState
    {
        /// <summary>
        /// Records that the cannon in one upgrade slot is reloading until a given turn key.
        /// StartReloading adds one entry per shot, and StartAnyTurn drops entries whose turn has
        /// come. Because it is a value type, it is copied each time it goes into or comes out of
        /// m_cannonReloadEvents.
        /// </summary>
        public struct CannonReloadEvent : ShipState.IEvent, IIcon
        {
            public readonly ShipUpgradeSlotKey Cannon;
            public readonly ShipDuelTurnKey ReloadedOnTurn;

            public CannonReloadEvent(ShipUpgradeSlotKey cannon, ShipDuelTurnKey reloadedOnTurn)
            {
                Cannon = cannon;
                ReloadedOnTurn = reloadedOnTurn;
            }

            /// <summary>
            /// Adds the cannon hash to the turn hash times 13, so two events that differ only by
            /// turn usually hash differently. Events that Equals treats as equal always give the
            /// same value.
            /// </summary>
            public override int GetHashCode()
            {
                return Cannon.GetHashCode() + ReloadedOnTurn.GetHashCode() * 13;
            }

            public override bool Equals(object obj)
            {
                // Only another boxed CannonReloadEvent can be equal; null and values of any other
                // type fall through to false.
                if (obj is ShipState.CannonReloadEvent)
                {
                    ShipState.CannonReloadEvent other = (ShipState.CannonReloadEvent)obj;
                    return other.Cannon.Equals(Cannon) && other.ReloadedOnTurn.Equals(ReloadedOnTurn);
                }
                return false;
            }

            public override string ToString()
            {
                return Cannon.ToString() + " (" + ReloadedOnTurn.ToString() + ")";
            }

            /// <summary>
            /// Matches only the exact turn key, participant included, on which the cannon becomes
            /// usable again. This is how GetEventsOnTurn picks out reloads for a given turn.
            /// </summary>
            public bool TicksOnTurn(ShipDuelTurnKey turn)
            {
                return turn == ReloadedOnTurn;
            }

            public SpriteKey GetSpriteIcon()
            {
                return new SpriteKey(SingletonBehavior<global::Game.UI.UIAtlasManager>.Instance.ShipTinted, "ic_ship_reload");
            }

            /// <summary>
            /// The struct keeps no reference to its ship, so it reads the upgrade through the duel
            /// manager's current state, using the participant stored in ReloadedOnTurn. It
            /// therefore needs a ShipDuelManager instance whose current state contains that ship.
            /// </summary>
            public string GetTickString()
            {
                ShipUpgradeItem upgradeInSlot = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(ReloadedOnTurn.Participant).Configuration.GetUpgradeInSlot(Cannon);
                return GuiStringTable.Format(4046, new object[]
                {
                    IDisplayNameUtilities.GetName(upgradeInSlot),
                    GuiStringTable.GetRelativeBearingString(ShipUpgradeTypeExtender.GetRelativeBearing(Cannon.Type))
                });
            }
        }

        /// <summary>
        /// Common shape of everything GetEventsOnTurn lists for a turn: an icon, a test for whether
        /// it fires on a given turn key, and a text line for that tick.
        /// </summary>
        public interface IEvent : IIcon
        {
            bool TicksOnTurn(ShipDuelTurnKey turnKey);
            string GetTickString();
        }

        /// <summary>
        /// Tracks one injured crewman's healing as Progress running from 0 to 1. ProcessHealing
        /// raises it and removes the entry once it reaches 1. A crewman with no entry counts as
        /// fully healed.
        /// </summary>
        private struct InjuredCrewmanEvent : ShipState.IEvent, IIcon
        {
            /// <summary>
            /// Predicts when healing completes: the parent's current turn advanced by the owner's
            /// GetTurnsToHeal estimate, with the participant forced to the owner's side. That makes
            /// it directly comparable to the turn keys passed to GetEventsOnTurn.
            /// </summary>
            public ShipDuelTurnKey ExpectedResolutionTurn
            {
                get
                {
                    ShipDuelTurnKey result = this.OwnerState.ParentState.CurrentTurn.Advance(this.OwnerState, this.OwnerState.GetTurnsToHeal(this.Crewman));
                    result.Participant = this.OwnerState.ParticipantType;
                    return result;
                }
            }

            /// <summary>
            /// Every new injury starts at zero progress. MarkCrewmanInjured resets an existing
            /// entry to zero instead of adding a second one for the same crewman.
            /// </summary>
            public InjuredCrewmanEvent(ShipState ownerState, ShipCrewMember crewman)
            {
                this.OwnerState = ownerState;
                this.Crewman = crewman;
                this.Progress = 0f;
            }

            /// <summary>
            /// Hashes crewman and progress only. OwnerState is left out here, as it is in Equals,
            /// so the two stay consistent.
            /// </summary>
            public override int GetHashCode()
            {
                return this.Crewman.GetHashCode() + 13 * this.Progress.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (obj is ShipState.InjuredCrewmanEvent)
                {
                    ShipState.InjuredCrewmanEvent other = (ShipState.InjuredCrewmanEvent)obj;
                    // Crewmen are compared by reference, and progress by exact float equality.
                    return other.Crewman == this.Crewman && other.Progress == this.Progress;
                }
                return false;
            }

            public override string ToString()
            {
                return GameDataUtility.GetDebugName(this.Crewman) + " (" + this.Progress.ToString("#0.0#") + "/1.0)";
            }

            /// <summary>
            /// Fires on every turn key whose participant is the owner's side. GetEventsOnTurn does
            /// not use this; it lists injured crew by ExpectedResolutionTurn instead.
            /// </summary>
            public bool TicksOnTurn(ShipDuelTurnKey turnKey)
            {
                return turnKey.Participant == this.OwnerState.ParticipantType;
            }

            public SpriteKey GetSpriteIcon()
            {
                return new SpriteKey(SingletonBehavior<global::Game.UI.UIAtlasManager>.Instance.ShipTinted, "ic_ship_healed_crew");
            }

            public string GetTickString()
            {
                return GuiStringTable.Format(4052, new object[]
                {
                    IDisplayNameUtilities.GetName(this.Crewman)
                });
            }

            /// <summary>
            /// The ship whose healing rate and turn counts ExpectedResolutionTurn reads, stored so
            /// the struct can compute its estimate without outside context.
            /// </summary>
            public readonly ShipState OwnerState;
            public readonly ShipCrewMember Crewman;
            /// <summary>
            /// Mutable, but the struct is stored in a list. Code that changes it must read the
            /// element, modify the copy and write it back, as ProcessHealing and MarkCrewmanInjured
            /// do.
            /// </summary>
            public float Progress;
        }

        /// <summary>
        /// How the ship went down. Sink sets it, Reset returns it to Normal, and it takes part in
        /// Equals and GetHashCode.
        /// </summary>
        public ShipDeathType DeathType;

        /// <summary>
        /// Fixed advantage roll that RollAdvantage gives opponent ships in place of the player's
        /// d100 roll.
        /// </summary>
        public const int OpponentAdvantageValue = 50;

        /// <summary>
        /// The parent is fixed for the object's lifetime. Initialize or Copy must run before most
        /// other members, since they read Configuration.
        /// </summary>
        public ShipState(ShipDuelState parentState)
        {
            this.ParentState = parentState;
        }

        /// <summary>
        /// Stored as a float so minimax can subtract fractional expected damage. When not
        /// simulating and a configuration is attached, each set also writes the value back to the
        /// configuration, truncated to int, so damage lasts beyond the duel; 37.8 stores 37 there.
        /// </summary>
        public float CurrentHullHealth
        {
            get
            {
                return this.m_currentHullHealth;
            }
            set
            {
                this.m_currentHullHealth = value;
                if (!this.ParentState.IsSimulating && this.Configuration != null)
                {
                    // Skipped during simulation because cloned states share this configuration,
                    // and search moves must not change it.
                    this.Configuration.CurrentHullHealth = (int)this.m_currentHullHealth;
                }
            }
        }

        public float CurrentHullHealthRatio
        {
            get
            {
                return this.GetHullHealthRatio();
            }
        }

        /// <summary>
        /// Works the same way as hull health: the full float is kept here, and a truncated int copy
        /// goes to the configuration only outside simulation.
        /// </summary>
        public float CurrentSailHealth
        {
            get
            {
                return this.m_currentSailHealth;
            }
            set
            {
                this.m_currentSailHealth = value;
                if (!this.ParentState.IsSimulating && this.Configuration != null)
                {
                    this.Configuration.CurrentSailHealth = (int)this.m_currentSailHealth;
                }
            }
        }

        public float CurrentSailHealthRatio
        {
            get
            {
                return this.GetSailHealthRatio();
            }
        }

        /// <summary>
        /// Counts injury entries, and is zero before any injury has happened. Entries leave the
        /// list once ProcessHealing finishes healing them.
        /// </summary>
        public int CurrentInjuredCrewCount
        {
            get
            {
                return this.m_injuredCrewmen != null
                    ? this.m_injuredCrewmen.Count
                    : 0;
            }
        }

        /// <summary>
        /// Injured entries divided by the layout's crew count; for example, 2 injured out of 8
        /// gives 0.25.
        /// </summary>
        public float CurrentInjuredCrewRatio
        {
            get
            {
                return (float) this.CurrentInjuredCrewCount / this.CrewLayout.Count;
            }
        }

        /// <summary>
        /// Player ships start with the ship manager's stored ammunition, opponents with their hull
        /// type's maximum. Each fired cannon subtracts its AmmoConsumption, in live play and in
        /// minimax alike.
        /// </summary>
        public int Ammunition { get; set; }

        /// <summary>
        /// Distance covered by the last sail or boarding move, and zero after any action that does
        /// not move. CalculateDefensiveHitChance turns it into a dodge bonus.
        /// </summary>
        public float LastMovementDistance { get; private set; }

        /// <summary>
        /// Turns still owed to a multi-turn action. PostExecutedAction sets it to the action's
        /// Duration minus one, and DoAction or MinimaxContinueOngoing counts it down.
        /// </summary>
        public int CurrentActionRemainingDuration { get; private set; }

        /// <summary>
        /// The last action started. Hit chance, injury prevention and the ongoing-action check in
        /// DoAction all read it.
        /// </summary>
        public ShipDuelActionType ImmediatePreviousAction { get; private set; }

        public bool HasOngoingAction
        {
            get
            {
                return this.CurrentActionRemainingDuration > 0;
            }
        }

        /// <summary>
        /// Which side of this ship faces the other. Besides storing the bearing, live play sets an
        /// audio parameter for this side: -1 for Port, 1 for Starboard and 0 for any other bearing.
        /// Copy and Reset write the backing field directly and so skip the audio update.
        /// </summary>
        public ShipCombatRelativeBearing BearingToOther
        {
            get
            {
                return this.m_bearingToOther;
            }

            set
            {
                this.m_bearingToOther = value;
                if (!this.ParentState.IsSimulating)
                {
                    if (this.ParticipantType == ShipDuelParticipant.Opponent)
                    {
                        SingletonBehavior<GlobalAudioManager>.Instance.SetParameter("ship_duel_orientation_enemy_to_player", this.m_bearingToOther == ShipCombatRelativeBearing.Port ? -1f : ((this.m_bearingToOther == ShipCombatRelativeBearing.Starboard) ? 1f : 0f));
                    }
                    else
                    {
                        SingletonBehavior<GlobalAudioManager>.Instance.SetParameter("ship_duel_orientation_player_to_enemy", this.m_bearingToOther == ShipCombatRelativeBearing.Port ? -1f : ((this.m_bearingToOther == ShipCombatRelativeBearing.Starboard) ? 1f : 0f));
                    }
                }
            }
        }

        /// <summary>
        /// Shared configuration. Copy assigns the same reference, so every clone shares it, which
        /// is why the setters write to it only outside simulation.
        /// </summary>
        public ShipConfiguration Configuration { get; private set; }

        public ShipGameData ShipType
        {
            get
            {
                return this.Configuration.ShipData;
            }
        }
        /// <summary>
        /// Returns the live list itself, or null before any event has been applied, so callers see
        /// later changes.
        /// </summary>
        public List<ShipDuelEventInstance> ShipEvents
        {
            get
            {
                return this.m_shipEvents;
            }
        }

        /// <summary>
        /// True while DoDamage has queued damage that FinalizeQueuedDamage or DoDamageFinal has not
        /// yet applied.
        /// </summary>
        public bool HasUnappliedDamage
        {
            get
            {
                return this.m_queuedDamageInfos != null && this.m_queuedDamageInfos.Count > 0;
            }
        }

        /// <summary>
        /// Compares every duel-relevant value, treating reload events, injuries and ship events as
        /// unordered sequences that may be null. Queued damage and the advantage roll do not take
        /// part in equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            ShipState other = obj as ShipState;
            return other != null && (other.CurrentHullHealth == this.CurrentHullHealth && other.CurrentSailHealth == this.CurrentSailHealth && other.DeathType == this.DeathType && other.TurnsTakenThisRound == this.TurnsTakenThisRound && other.Ammunition == this.Ammunition && other.LastMovementDistance == this.LastMovementDistance && other.CurrentActionRemainingDuration == this.CurrentActionRemainingDuration && other.ImmediatePreviousAction == this.ImmediatePreviousAction && other.BearingToOther == this.BearingToOther && other.Configuration == this.Configuration && other.m_cannonReloadEvents.NullSafeSequenceEqualIgnoreOrder(this.m_cannonReloadEvents) && other.m_injuredCrewmen.NullSafeSequenceEqualIgnoreOrder(this.m_injuredCrewmen) && other.m_shipEvents.NullSafeSequenceEqualIgnoreOrder(this.m_shipEvents) && this.CrewLayout.Equals(other.CrewLayout));
        }

        /// <summary>
        /// Uses only the scalar fields, the configuration and the crew layout, all of which Equals
        /// also compares, so equal states always hash alike. The lists are left out of the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.CurrentHullHealth.GetHashCode() + this.CurrentSailHealth.GetHashCode() * 13 + this.TurnsTakenThisRound * 17 + this.Ammunition * 23 + this.LastMovementDistance.GetHashCode() * 29 + this.CurrentActionRemainingDuration * 127 + (int)this.ImmediatePreviousAction * 31 + (int)this.BearingToOther * 37 + this.Configuration.GetHashCode() * 41 + this.CrewLayout.GetHashCode() * 111 + this.DeathType.GetHashCode() * 113;
        }

        /// <summary>
        /// The event object is created on the first subscription. Reset, StartMyTurn,
        /// CheckRemoveEvent and ApplyEvent trigger it when the ship's event list changes.
        /// </summary>
        public void SubscribeEventsChanged(Action<ShipState> callback)
        {
            if (this.m_onEventsChanged == null)
            {
                this.m_onEventsChanged = new OnyxEvent<ShipState>();
            }
            this.m_onEventsChanged.Subscribe(callback);
        }

        public void UnsubscribeEventsChanged(Action<ShipState> callback)
        {
            if (this.m_onEventsChanged != null)
            {
                this.m_onEventsChanged.Unsubscribe(callback);
            }
        }

        /// <summary>
        /// False while no configuration is attached, so a reset ship reads as the opponent through
        /// ParticipantType.
        /// </summary>
        public bool IsPlayer
        {
            get
            {
                return this.Configuration != null && this.Configuration.IsPlayerShip;
            }
        }
        public ShipDuelParticipant ParticipantType
        {
            get
            {
                return this.IsPlayer ? ShipDuelParticipant.Player : ShipDuelParticipant.Opponent;
            }
        }

        /// <summary>
        /// Turns left in the round; for example, 4 per round with 1 taken leaves 3.
        /// </summary>
        public int TurnsRemainingThisRound
        {
            get
            {
                return this.TurnsPerRound - this.TurnsTakenThisRound;
            }
        }

        /// <summary>
        /// Derived from the captain trait through the duel manager. It therefore needs a
        /// configuration and changes if the captain changes.
        /// </summary>
        public int TurnsPerRound
        {
            get
            {
                return ShipDuelManager.GetTurnsByRank(this.GetCaptainTrait());
            }
        }

        public ShipCrewTraitGameData GetCaptainTrait()
        {
            return this.Configuration.GetCaptainTrait();
        }

        /// <summary>
        /// Must run after construction and before the duel. It takes health from the configuration,
        /// sets ammunition by side, loads the captain, and clones the crew layout so crew moves
        /// during the duel start out separate from the configuration's layout.
        /// </summary>
        public void Initialize(global::Game.ShipConfiguration configuration)
        {
            this.Configuration = configuration;
            // These go through the property setters, which may write back to the configuration,
            // but the values are the configuration's own, so nothing changes there.
            this.CurrentHullHealth = Configuration.CurrentHullHealth;
            this.CurrentSailHealth = Configuration.CurrentSailHealth;
            if (configuration.IsPlayerShip)
            {
                this.Ammunition = SingletonBehavior<ShipManager>.Instance.GetCurrentSupplyCount(ShipSupplyType.Ammunition);
            }
            else
            {
                this.Ammunition = this.ShipType.GetMaxSupply(ShipSupplyType.Ammunition);
            }
            this.Configuration.LoadCaptain();
            // The clone is tied to this state, so its crew queries can see this ship's injuries
            // and events.
            this.CrewLayout = configuration.CrewLayout.Clone(this);
        }

        /// <summary>
        /// Returns the state to an empty shell for reuse. Lists are cleared rather than dropped, so
        /// their storage is kept.
        /// </summary>
        public void Reset()
        {
            
            // Only a live opponent unloads its captain; the player's captain, and any captain in a
            // simulated state, is left loaded.
            if (!this.ParentState.IsSimulating && !this.IsPlayer && this.Configuration != null)
            {
                this.Configuration.UnloadCaptain();
            }
            // The backing fields are zeroed directly so the setters do not write zero health into
            // the configuration, which is cleared just below.
            this.m_currentHullHealth = 0f;
            this.m_currentSailHealth = 0f;
            this.DeathType = ShipDeathType.Normal;
            // Stays at this value until StartRound sets it to zero.
            this.TurnsTakenThisRound = 99;
            this.LastMovementDistance = 0f;
            this.CurrentActionRemainingDuration = 0;
            this.ImmediatePreviousAction = ShipDuelActionType.None;
            this.m_bearingToOther = ShipCombatRelativeBearing.Fore;
            this.Configuration = null;
            if (this.m_cannonReloadEvents != null)
            {
                this.m_cannonReloadEvents.Clear();
            }
            if (this.m_injuredCrewmen != null)
            {
                this.m_injuredCrewmen.Clear();
            }
            if (this.m_shipEvents != null)
            {
                // Subscribers are notified only when an event list existed to be cleared.
                this.m_shipEvents.Clear();
                if (this.m_onEventsChanged != null)
                {
                    this.m_onEventsChanged.Trigger(this);
                }
            }
            if (this.m_queuedDamageInfos != null)
            {
                this.m_queuedDamageInfos.Clear();
            }
        }


        /// <summary>
        /// Builds a new state under the given parent and fills it with Copy. This is how cloned
        /// duel states get independent ships.
        /// </summary>
        public ShipState Clone(ShipDuelState parentState)
        {
            ShipState shipState = new ShipState(parentState);
            shipState.Copy(this);
            return shipState;
        }

        /// <summary>
        /// Copies every field from other and replaces list contents instead of sharing the lists.
        /// Each ship event is re-created for this ship through its Clone call, so later changes on
        /// either side do not appear on the other. Only Configuration is shared by reference.
        /// </summary>
        public void Copy(ShipState other)
        {
            // The setters are used here, so copying into a non-simulating parent also writes the
            // health values back to the configuration.
            this.CurrentHullHealth = other.CurrentHullHealth;
            this.CurrentSailHealth = other.CurrentSailHealth;
            this.DeathType = other.DeathType;
            this.TurnsTakenThisRound = other.TurnsTakenThisRound;
            this.Ammunition = other.Ammunition;
            this.LastMovementDistance = other.LastMovementDistance;
            this.CurrentActionRemainingDuration = other.CurrentActionRemainingDuration;
            this.ImmediatePreviousAction = other.ImmediatePreviousAction;
            // Assigning the backing field skips the audio update in the bearing setter.
            this.m_bearingToOther = other.BearingToOther;
            this.Configuration = other.Configuration;
            this.CrewLayout = other.CrewLayout.Clone(this);
            // Each list is emptied first so a reused target keeps nothing from before. A new list
            // is created only when other actually has entries.
            if (this.m_cannonReloadEvents != null)
            {
                this.m_cannonReloadEvents.Clear();
            }
            if (!other.m_cannonReloadEvents.IsNullOrEmpty<ShipState.CannonReloadEvent>())
            {
                if (this.m_cannonReloadEvents == null)
                {
                    this.m_cannonReloadEvents = new List<ShipState.CannonReloadEvent>(10);
                }
                this.m_cannonReloadEvents.AddRange(other.m_cannonReloadEvents);
            }
            if (this.m_injuredCrewmen != null)
            {
                this.m_injuredCrewmen.Clear();
            }
            if (!other.m_injuredCrewmen.IsNullOrEmpty<ShipState.InjuredCrewmanEvent>())
            {
                if (this.m_injuredCrewmen == null)
                {
                    this.m_injuredCrewmen = new List<ShipState.InjuredCrewmanEvent>();
                }
                this.m_injuredCrewmen.AddRange(other.m_injuredCrewmen);
            }
            if (this.m_shipEvents != null)
            {
                this.m_shipEvents.Clear();
            }
            if (!other.m_shipEvents.IsNullOrEmpty<ShipDuelEventInstance>())
            {
                
                if (this.m_shipEvents == null)
                {
                    // The capacity matches the event limit that CanApplyEvent enforces.
                    this.m_shipEvents = new List<ShipDuelEventInstance>(ShipDuelSettingsGameData.Instance.MaxEvents);
                }
                foreach (ShipDuelEventInstance otherEvent in other.m_shipEvents)
                {
                    ShipDuelEventInstance item = otherEvent.Clone(this);
                    this.m_shipEvents.Add(item); 
                }
            }
            // Other's queued damage is applied to this copy at once instead of being queued, so
            // the clone reflects damage that is still pending on other. Other's queue is left as
            // it is, because the removals inside DoDamageFinal target this ship's own queue.
            this.DoDamageFinal(other.m_queuedDamageInfos);
        }
        /// <summary>
        /// Lazily yields, in this order: reloads landing on turnKey; ship events that tick on it,
        /// plus a ResolutionEvent for any expected to resolve on it; and injured crewmen whose
        /// predicted healing ends on it. Because it is an iterator, the lists are read as
        /// enumeration proceeds and must not change meanwhile.
        /// </summary>
        public IEnumerable<ShipState.IEvent> GetEventsOnTurn(ShipDuelTurnKey turnKey)
        {
            if (this.m_cannonReloadEvents != null)
            {
                foreach (ShipState.CannonReloadEvent reloadEvent in this.m_cannonReloadEvents)
                {
                    if (reloadEvent.TicksOnTurn(turnKey))
                    {
                        yield return reloadEvent;
                    }
                }
            }
            if (this.m_shipEvents != null)
            {
                foreach (ShipDuelEventInstance shipDuelEventInst in this.m_shipEvents)
                {
                    if (shipDuelEventInst.TicksOnTurn(turnKey))
                    {
                        yield return shipDuelEventInst;
                    }
                    // A single ship event can be yielded twice for the same turn: once for its
                    // tick and once wrapped as a resolution.
                    if (shipDuelEventInst.ExpectedResolutionTurn == turnKey)
                    {
                        yield return new ShipDuelEventInstance.ResolutionEvent(shipDuelEventInst);
                    }
                }
            }
            if (this.m_injuredCrewmen != null)
            {
                foreach (ShipState.InjuredCrewmanEvent crewEvent in this.m_injuredCrewmen)
                {
                    // The prediction is recomputed on every read, so it moves whenever healing
                    // rates or other injuries change.
                    if (crewEvent.ExpectedResolutionTurn == turnKey)
                    {
                        yield return crewEvent;
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Runs this ship's start-of-turn steps in order. A damaged player ship may first gain
        /// repair events, then each ship event is updated and removed if it is now dead.
        /// Subscribers are notified, and finally injured crew are healed.
        /// </summary>
        public void StartMyTurn()
        {
            this.CheckApplyRepairEvents();
            if (this.m_shipEvents != null)
            {
                // Walks backwards because CheckRemoveEvent may remove the current element, and a
                // forward walk would then skip the next one.
                for (int iIndex = this.m_shipEvents.Count - 1; iIndex >= 0; iIndex--)
                {
                    ShipDuelEventInstance shipDuelEventInstance = this.m_shipEvents[iIndex];
                    shipDuelEventInstance.Update();
                    this.CheckRemoveEvent(shipDuelEventInstance);
                }

                if (this.m_onEventsChanged != null)
                {
                    this.m_onEventsChanged.Trigger(this);
                }
            }
            if (this.m_injuredCrewmen != null)
            {
                this.ProcessHealing();
            }
        }

        /// <summary>
        /// Removes an event only if it reports IsDead. The event is resolved first; in live play
        /// its resolution audio then plays and its loop audio fades out. Subscribers are notified
        /// only when the event was actually in the list.
        /// </summary>
        public void CheckRemoveEvent(ShipDuelEventInstance eventInst)
        {
            if (eventInst.IsDead)
            {
                eventInst.Resolve();
                if (!this.ParentState.IsSimulating)
                {
                    this.ParentState.PlayAudioEvent(this.ParticipantType, eventInst.EventData.AudioEventResolved);
                    SingletonBehavior<ShipDuelManager>.Instance.StopAudioEvent(eventInst.EventData.AudioEventLoop, eventInst.EventData.AudioEventLoopFadeOut);
                }
                if (this.m_shipEvents.Remove(eventInst) && this.m_onEventsChanged != null)
                {
                    this.m_onEventsChanged.Trigger(this);
                }
            }
        }

        /// <summary>
        /// Player ships only: at or below half hull or sail health, the matching repair event is
        /// requested. CanApplyEvent stops a second copy from being added while one exists. For
        /// example, hull 40 of 100 gives a ratio of 0.4 and requests RepairHullEvent.
        /// </summary>
        private void CheckApplyRepairEvents()
        {
            if (this.IsPlayer)
            {
                if (this.CurrentHullHealthRatio <= 0.5f)
                {
                    this.ApplyEvent(ShipDuelSettingsGameData.Instance.RepairHullEvent);
                }
                if (this.CurrentSailHealthRatio <= 0.5f)
                {
                    this.ApplyEvent(ShipDuelSettingsGameData.Instance.RepairSailsEvent);
                }
            }
        }

        /// <summary>
        /// Clears the movement and last-action values that the hit chance and injury prevention
        /// read.
        /// </summary>
        public void ResetPreviousAction()
        {
            this.LastMovementDistance = 0f;
            this.ImmediatePreviousAction = ShipDuelActionType.None;
        }

        /// <summary>
        /// Drops reload entries due on or before the current turn, so IsCannonLoaded and the
        /// remaining-turn counts no longer see them. Walks backwards because of RemoveAt.
        /// </summary>
        public void StartAnyTurn()
        {
            if (this.m_cannonReloadEvents != null)
            {
                for (int i = this.m_cannonReloadEvents.Count - 1; i >= 0; i--)
                {
                    if (this.m_cannonReloadEvents[i].ReloadedOnTurn <= this.ParentState.CurrentTurn)
                    {
                        this.m_cannonReloadEvents.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a round with no turns taken, which makes TurnsRemainingThisRound equal
        /// TurnsPerRound.
        /// </summary>
        public void StartRound()
        {

            this.TurnsTakenThisRound = 0;
        }

        /// <summary>
        /// Spreads the ship's total surgeon healing over its turns per round and gives it to
        /// injured crew in Reserve slots, in slot order. A crewman who finishes passes the overflow
        /// on; one left partly healed uses up the rest, and injured crew in other slots get
        /// nothing. For example, total 2 over 4 turns gives 0.5: a reserve at 0.8 reaches 1.3 and
        /// is removed, 0.3 moves on, and the next at 0.2 rises to 0.5.
        /// </summary>
        private void ProcessHealing()
        {
            if (this.m_injuredCrewmen == null)
            {
                return;
            }

            
            float healPerTurn = this.Configuration.GetTotalSurgeonHealAmount(this) / this.TurnsPerRound;


            // The loop also stops as soon as no healing is left to hand out.
            for (int i = 0; i < this.ShipType.GetSlotCount(ShipCrewJobType.Reserve) && healPerTurn > 0f; i++)
            {
                ShipCrewMember crewInSlot = this.CrewLayout.GetCrewInSlot(new ShipCrewSlotKey(ShipCrewJobType.Reserve, i));
                if (crewInSlot != null)
                {
                    for (int j = this.m_injuredCrewmen.Count - 1; j >= 0; j--)
                    {
                        ShipState.InjuredCrewmanEvent injuredCrewmanEvent = this.m_injuredCrewmen[j];
                        if (injuredCrewmanEvent.Crewman == crewInSlot)
                        {
                            injuredCrewmanEvent.Progress += healPerTurn;
                            if (injuredCrewmanEvent.Progress >= 1.0)
                            {
                                // Only the overflow above 1 carries on to the next injured reserve
                                // crewman.
                                healPerTurn = injuredCrewmanEvent.Progress - 1f;
                                this.m_injuredCrewmen.RemoveAt(j);
                            }
                            else
                            {
                                healPerTurn = 0f;
                                // Written back because the list holds struct copies, and the
                                // change would otherwise be lost.
                                this.m_injuredCrewmen[j] = injuredCrewmanEvent;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Predicts how much of this turn's healing ProcessHealing would give member. It walks
        /// Reserve slots in the same order and subtracts what earlier crewmen need to finish. At
        /// 0.5 per turn, if an earlier reserve needs 0.2, a member needing 0.8 gets min(0.8, 0.3) =
        /// 0.3. Crew who are uninjured, or not in a Reserve slot, get 0.
        /// </summary>
        public float GetSurgeonHealAmount(ShipCrewMember member)
        {
            float healPerTurn = this.Configuration.GetTotalSurgeonHealAmount(this) / TurnsPerRound;
            if (this.m_injuredCrewmen == null)
            {
                return 0f;
            }

            for (int i = 0; i < this.ShipType.GetSlotCount(ShipCrewJobType.Reserve) && healPerTurn > 0f; i++)
            {
                ShipCrewMember crewInSlot = this.CrewLayout.GetCrewInSlot(new ShipCrewSlotKey(ShipCrewJobType.Reserve, i));
                if (crewInSlot != null)
                {
                    for (int j = this.m_injuredCrewmen.Count - 1; j >= 0; j--)
                    {
                        ShipState.InjuredCrewmanEvent injuredCrewmanEvent = this.m_injuredCrewmen[j];
                        if (injuredCrewmanEvent.Crewman == crewInSlot)
                        {
                            if (crewInSlot == member)
                            {
                                return Mathf.Min(1f - injuredCrewmanEvent.Progress, healPerTurn);
                            }
                            // Deducts an earlier crewman's full remaining need even when it
                            // exceeds what is left, so healPerTurn can fall to zero or below and
                            // end the loop.
                            healPerTurn -= (1f - injuredCrewmanEvent.Progress);
                        }
                    }
                }
            }
            return 0f;
        }

        /// <summary>
        /// Estimates turns until member is healed, assuming healing fills Reserve crew in slot
        /// order. It adds every earlier crewman's remaining need to member's own, divides by the
        /// per-turn amount and rounds up. At 0.5 per turn, 0.2 earlier plus 0.8 own gives ceil(1.0
        /// / 0.5) = 2. Returns 0 when nobody is injured and 9999 when member is not an injured
        /// reserve crewman.
        /// </summary>
        public int GetTurnsToHeal(ShipCrewMember member)
        {

            float healNeeded = 0f;
            float healPerTurn = this.Configuration.GetTotalSurgeonHealAmount(this) / TurnsPerRound;
            if (this.m_injuredCrewmen == null)
            {
                return 0;
            }
            for (int i = 0; i < this.ShipType.GetSlotCount(ShipCrewJobType.Reserve); i++)
            {
                ShipCrewMember crewInSlot = this.CrewLayout.GetCrewInSlot(new ShipCrewSlotKey(ShipCrewJobType.Reserve, i));
                if (crewInSlot != null)
                {
                    for (int j = this.m_injuredCrewmen.Count - 1; j >= 0; j--)
                    {
                        ShipState.InjuredCrewmanEvent injuredCrewmanEvent = this.m_injuredCrewmen[j];
                        if (injuredCrewmanEvent.Crewman == crewInSlot)
                        {
                            healNeeded += (1f - injuredCrewmanEvent.Progress);
                            if (crewInSlot == member)
                            {
                                return Mathf.CeilToInt(healNeeded / healPerTurn);
                            }
                        }
                    }
                }
            }
            return 9999;
        }

        /// <summary>
        /// A ship counts as dead at zero hull or below, which Sink forces.
        /// </summary>
        public bool IsDead
        {
            get
            {
                return this.CurrentHullHealth <= 0f;
            }
        }

        /// <summary>
        /// Clamped to the range 0 to 1. A ship with no maximum, such as one with no configuration,
        /// reads as full health.
        /// </summary>
        public float GetHullHealthRatio()
        {
            float maxHullHealth = this.GetMaxHullHealth();
            return (maxHullHealth <= 0f) ? 1f : Mathf.Clamp01(this.CurrentHullHealth / maxHullHealth);
        }

        public float GetSailHealthRatio()
        {
            float maxSailHealth = this.GetMaxSailHealth();
            return (maxSailHealth <= 0f) ? 1f : Mathf.Clamp01(this.CurrentSailHealth / maxSailHealth);
        }

        /// <summary>
        /// Tells whether damage of this type can still land: health must remain for hull and sail,
        /// and at least one active crewman must be in the matching location for crew types. Any
        /// other type throws NotImplementedException.
        /// </summary>
        public bool IsDamageTypeValid(ShipDuelDamageType damageType)
        {
            switch (damageType)
            {
                case ShipDuelDamageType.Hull:
                    return this.CurrentHullHealth > 0f;
                case ShipDuelDamageType.Sail:
                    return this.CurrentSailHealth > 0f;
                case ShipDuelDamageType.AboveDeckCrew:
                    return this.GetActiveCrewMemberCount(ShipLocation.AboveDeck) > 0;
                case ShipDuelDamageType.BelowDeckCrew:
                    return this.GetActiveCrewMemberCount(ShipLocation.BelowDeck) > 0;
                case ShipDuelDamageType.AnyCrew:
                    return this.GetActiveCrewMemberCount() > 0;
            }
            throw new NotImplementedException();
        }

        public int GetActiveCrewMemberCount()
        {
            return this.Configuration.GetActiveCrewCount(this);
        }

        public int GetActiveCrewMemberCount(ShipLocation location)
        {
            return this.Configuration.GetActiveCrewCount(location, this);
        }
        public IEnumerable<ShipCrewMember> GetActiveCrewMembers()
        {
            return this.Configuration.GetCrewMembers(this);
        }

        public IEnumerable<ShipCrewMember> GetActiveCrewMembers(ShipCrewJobType jobType)
        {
            return this.Configuration.GetCrewMembers(jobType, this);
        }

        /// <summary>
        /// Yields crew in the given location, whether through the event they are assigned to or
        /// through their slot's job, skipping the injured. Since &amp;&amp; binds tighter than ||,
        /// a crewman assigned to an event elsewhere still qualifies through the slot's job
        /// location.
        /// </summary>
        public IEnumerable<ShipCrewMember> GetUninjuredCrewMembersInLocation(ShipLocation location)
        {
            foreach (ShipCrewMember mem in this.CrewLayout.GetAllCrewMembers())
            {
                ShipDuelEventInstance crewMemberEvent = this.GetCrewMemberEvent(mem);
                if (crewMemberEvent != null && crewMemberEvent.EventData.Location == location || CustomGameDataLookup.GetShipCrewJobDataObject(this.CrewLayout.GetSlotForCrew(mem).Type).Location == location)
                {
                    if (!this.IsCrewMemberInjured(mem))
                    {
                        yield return mem;
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Returns the slot's crewman only when they are neither injured nor overboard, and null
        /// otherwise. Being assigned to an event does not count against them here.
        /// </summary>
        public ShipCrewMember GetActiveCrewInSlot(ShipCrewSlotKey slot)
        {
            ShipCrewMember crewInSlot = this.CrewLayout.GetCrewInSlot(slot);
            if (this.IsCrewMemberActive(crewInSlot))
            {
                return crewInSlot;
            }
            return null;
        }

        public bool HasJobCountAtLeast(ShipCrewJobType jobType, int count)
        {
            return this.Configuration.GetActiveCrewCount(jobType, this) >= count;
        }
        /// <summary>
        /// True when at least one cannon slot on the side facing the other ship is ready on the
        /// current turn.
        /// </summary>
        public bool HasCannonsToFire()
        {
            ShipUpgradeSlotType cannonSlotForBearing = ShipDuelManager.GetCannonSlotForBearing(this.BearingToOther);
            for (int i = 0; i < this.Configuration.GetSlotCount(cannonSlotForBearing); i++)
            {
                if (this.IsCannonReady(new ShipUpgradeSlotKey(cannonSlotForBearing, i), this.ParentState.CurrentTurn))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsCannonReady(ShipUpgradeSlotKey slot, ShipDuelTurnKey currentTurn)
        {
            return this.GetWhyCannonNotReady(slot, currentTurn) == CannonNotReadyReason.None;
        }

        /// <summary>
        /// Runs its checks in a fixed order and reports the first failure: no cannon, not enough
        /// ammunition, wrong bearing, no active cannoneer at the same slot index, still reloading.
        /// An empty, out-of-arc cannon therefore reports InsufficientAmmo.
        /// </summary>
        public CannonNotReadyReason GetWhyCannonNotReady(ShipUpgradeSlotKey slot, ShipDuelTurnKey currentTurn)
        {
            ShipUpgradeItem upgradeInSlot = this.Configuration.GetUpgradeInSlot(slot);
            if (upgradeInSlot == null)
            {
                return CannonNotReadyReason.NoCannon;
            }
            // Read without a null check, so any upgrade placed in a cannon slot must carry a
            // ShipUpgradeCannonComponent.
            ShipUpgradeCannonComponent component = upgradeInSlot.ItemData.GetComponent<ShipUpgradeCannonComponent>();
            if (this.Ammunition < component.AmmoConsumption)
            {
                return CannonNotReadyReason.InsufficientAmmo;
            }
            if (this.BearingToOther != ShipDuelManager.GetBearingForSlot(slot.Type))
            {
                return CannonNotReadyReason.OutOfArc;
            }
            ShipCrewMember activeCrewInSlot = this.GetActiveCrewInSlot(new ShipCrewSlotKey(ShipCrewJobType.Cannoneer, slot.Index));
            if (activeCrewInSlot == null)
            {
                return CannonNotReadyReason.NoCannoneer;
            }
            if (!this.IsCannonLoaded(slot, currentTurn))
            {
                return CannonNotReadyReason.Reloading;
            }
            return CannonNotReadyReason.None;
        }

        /// <summary>
        /// The first reload entry for the slot decides the answer, and a slot with no entry counts
        /// as loaded. The cannon is loaded once its reload turn is at or before currentTurn.
        /// </summary>
        public bool IsCannonLoaded(ShipUpgradeSlotKey slot, ShipDuelTurnKey currentTurn)
        {
            if (this.m_cannonReloadEvents == null)
            {
                return true;
            }
            int i = 0;
            int count = this.m_cannonReloadEvents.Count;
            while (i < count)
            {
                ShipState.CannonReloadEvent cannonReloadEvent = this.m_cannonReloadEvents[i];
                if (cannonReloadEvent.Cannon.Equals(slot))
                {
                    return cannonReloadEvent.ReloadedOnTurn <= currentTurn;
                }
                i++;
            }
            return true;
        }

        /// <summary>
        /// Sums the remaining turns over every reload entry, converting round differences with
        /// TurnsPerRound. Entries already due but not yet removed by StartAnyTurn add zero or a
        /// negative amount. With 4 per round, a reload at round 3 turn 1 seen from round 2 turn 3
        /// gives (1 - 3) + 1 * 4 = 2.
        /// </summary>
        public int GetTotalCannonRemainingReloadTurns(ShipDuelTurnKey currentTurn)
        {
            if (this.m_cannonReloadEvents == null)
            {
                return 0;
            }
            int totalReloadTurns = 0;
            int i = 0;
            int count = this.m_cannonReloadEvents.Count;
            while (i < count)
            {
                ShipState.CannonReloadEvent cannonReloadEvent = this.m_cannonReloadEvents[i];
                int amount;
                ShipDuelTurnKey reloadedOnTurn = cannonReloadEvent.ReloadedOnTurn;
                amount = reloadedOnTurn.Turn - currentTurn.Turn;
                int roundDelta = cannonReloadEvent.ReloadedOnTurn.Round - currentTurn.Round;
                totalReloadTurns += amount + roundDelta * this.TurnsPerRound;

                i++;
            }
            return totalReloadTurns;
        }
        /// <summary>
        /// Same calculation for the first entry matching slot, or 0 when that slot has no reload
        /// entry.
        /// </summary>
        public int GetCannonRemainingReloadTurns(ShipUpgradeSlotKey slot, ShipDuelTurnKey currentTurn)
        {
            if (this.m_cannonReloadEvents == null)
            {
                return 0;
            }
            int i = 0;
            int count = this.m_cannonReloadEvents.Count;
            while (i < count)
            {
                ShipState.CannonReloadEvent cannonReloadEvent = this.m_cannonReloadEvents[i];
                if (cannonReloadEvent.Cannon.Equals(slot))
                {
                    int amount;
                    ShipDuelTurnKey reloadedOnTurn = cannonReloadEvent.ReloadedOnTurn;
                    amount = reloadedOnTurn.Turn - currentTurn.Turn;
                    int roundDelta = cannonReloadEvent.ReloadedOnTurn.Round - currentTurn.Round;
                    return amount + roundDelta * this.TurnsPerRound;
                }
                i++;
            }
            return 0;
        }

        /// <summary>
        /// Applies each configured close-to-board damage entry to this ship, credited to the other
        /// participant and scaled by the close-to-board multiplier. Each entry is logged and passed
        /// to DoDamage, then the distance is set to zero.
        /// </summary>
        public void CloseToBoard()
        {
            AdjustedValue damageMultiplier = ShipDuelManager.GetCloseToBoardDamageMult(this, this.ParentState.GetOtherShip(this.ParticipantType), null);
            foreach (ShipDamageData damageData in ShipDuelSettingsGameData.Instance.CloseToBoardDamage)
            {
                ShipDamageInfo shipDamageInfo = new ShipDamageInfo(this.ParentState.GetOtherParticipant(this.ParticipantType), this.ParticipantType, ShipAttackType.Other, damageData);
                shipDamageInfo.IsHit = true;
                shipDamageInfo.BaseDamageMultiplier = damageMultiplier;
                shipDamageInfo.RollDamage(this);
                
                ShipDuelLogMessage message = new ShipDuelLogMessage(GuiStringTable.Format(3819, new object[]
                {
                    IDisplayNameUtilities.GetName(this.Configuration),
                    IntUtils.ToStringObfuscate(shipDamageInfo.DamageAmount),
                    GuiStringTable.GetShipDamageTypeString(shipDamageInfo.DamageType)
                }), 0)
                {
                    DamageInfo = shipDamageInfo,
                    Type = ShipDuelLogMessage.MessageType.Damage
                };
                this.ParentState.AddConsoleMessage(message);
                this.DoDamage(shipDamageInfo);
            }
            this.ParentState.Distance = 0;
        }



        /// <summary>
        /// Runs one turn of an action. While a previous action still owes turns, the call only
        /// counts one down and returns a bare result, logging an error if a different action was
        /// requested. Otherwise live play plays the action's audio and dispatches it; every handler
        /// reached here ends in PostExecutedAction.
        /// </summary>
        public ShipDuelActionResult DoAction(ShipDuelActionKey action)
        {
            if (this.CurrentActionRemainingDuration > 0)
            {
                if (action.ActionType != this.ImmediatePreviousAction)
                {
                    Debug.LogError("Attempted to start a new ship action '" + action.ActionType.ToString() + "' while still working on the previous one ('" + this.ImmediatePreviousAction.ToString() + "'.");
                }
                this.CurrentActionRemainingDuration--;
                return new ShipDuelActionResult(action.ActionType);
            }
            if (!this.ParentState.IsSimulating)
            {
                SingletonBehavior<ShipDuelManager>.Instance.PlayActionAudioEvent(this.ParticipantType, action);
            }
            switch (action.ActionType)
            {
                case ShipDuelActionType.FireCannons:
                    return this.FireCannons(action);
                case ShipDuelActionType.Hold:
                    return this.Hold();
                case ShipDuelActionType.None:
                    throw new ArgumentException("'action' cannot be 'None'", "action");
                case ShipDuelActionType.Report:
                    return this.ReportCrew(action);
                case ShipDuelActionType.SailFull:
                    return this.Sail(action);
                case ShipDuelActionType.SailHalf:
                    return this.Sail(action);
                case ShipDuelActionType.Board:
                    return this.Board();
                case ShipDuelActionType.TurnPort:
                    return this.TurnPort();
                case ShipDuelActionType.TurnStarboard:
                    return this.TurnStarboard();
                case ShipDuelActionType.TurnReverse:
                    return this.TurnReverse();
                case ShipDuelActionType.BraceForImpact:
                    return this.BraceForImpact();
                case ShipDuelActionType.Flee:
                    return this.Flee();
            }
            // Reached by any enum value without a case in the switch.
            throw new NotImplementedException("ShipDuelActionType '" + action + "' is not implemented.");
        }

        /// <summary>
        /// Search counterpart of DoAction. It never changes this state and returns cloned parent
        /// states with the action applied. Only sailing and firing are modelled; other new actions
        /// throw NotImplementedException, while an ongoing action is continued whatever its type.
        /// </summary>
        public IEnumerable<ShipDuelState> MinimaxDoAction(ShipDuelActionKey action)
        {
            if (this.CurrentActionRemainingDuration > 0)
            {
                if (action.ActionType != this.ImmediatePreviousAction)
                {
                    Debug.LogError("(Minimax) Attempted to start a new ship action '" + action.ActionType.ToString() + "' while still working on the previous one ('" + this.ImmediatePreviousAction.ToString() + "'.");
                }
                return this.MinimaxContinueOngoing();
            }
            switch (action.ActionType)
            {
                case ShipDuelActionType.None:
                    throw new ArgumentException("'action' cannot be 'None'", "action");
                case ShipDuelActionType.SailFull:
                    return this.MinimaxSail(action);
                case ShipDuelActionType.SailHalf:
                    return this.MinimaxSail(action);
                case ShipDuelActionType.FireCannons:
                    return this.MinimaxFireCannons(action);
            }
            throw new NotImplementedException("Evaluation mode for ShipDuelActionType '" + action + "' is not implemented.");
        }

        /// <summary>
        /// The hull's action data must first mark the action available; the per-action rules then
        /// apply, and actions with no rule of their own are valid.
        /// </summary>
        public bool IsActionValid(ShipDuelActionType action)
        {
            if (!this.ShipType.GetActionData(action).IsAvailable)
            {
                return false;
            }
            switch (action)
            {
                case ShipDuelActionType.FireCannons:
                    return this.HasCannonsToFire();
                case ShipDuelActionType.SailFull:
                case ShipDuelActionType.SailHalf:
                case ShipDuelActionType.TurnStarboard:
                case ShipDuelActionType.TurnPort:
                case ShipDuelActionType.TurnReverse:
                    return this.GetWhyCannotMoveReason(action) == ShipCannotMoveReason.None;
                case ShipDuelActionType.Board:
                    // Boarding needs the other ship within one full or one half sail move, each
                    // counted only if that move is itself valid, and this ship must face the other
                    // bow first. With distance 12 and a valid full move of 20, boarding is valid
                    // when the bearing is Fore.
                    return (this.IsActionValid(ShipDuelActionType.SailFull) && this.ParentState.Distance <= this.GetMovementDistance(1f, null) || this.IsActionValid(ShipDuelActionType.SailHalf) && this.ParentState.Distance <= this.GetMovementDistance(0.5f, null)) && this.BearingToOther == ShipCombatRelativeBearing.Fore;
                case ShipDuelActionType.BraceForImpact:
                    return !this.CrewLayout.IsEmpty;
            }
            return true;
        }

        /// <summary>
        /// Records the action and how many further turns it occupies, then tells each ship event it
        /// was taken, newest first. Duration 3 leaves 2, so the next two DoAction calls only count
        /// down.
        /// </summary>
        private ShipDuelActionResult PostExecutedAction(ShipDuelActionResult result)
        {
            this.ImmediatePreviousAction = result.ActionType;
            int remainingDuration = this.ShipType.GetActionData(result.ActionType).Duration - 1;
            this.CurrentActionRemainingDuration = remainingDuration;
            result.RemainingTurns = remainingDuration;
            if (this.m_shipEvents != null)
            {
                for (int i = this.m_shipEvents.Count - 1; i >= 0; i--)
                {
                    ShipDuelEventInstance shipDuelEventInstance = this.m_shipEvents[i];
                    shipDuelEventInstance.NotifyActionTaken(result.ActionType);
                }
            }
            return result;
        }

        /// <summary>
        /// Clones the parent and counts down the ongoing action on the clone's copy of this ship,
        /// leaving this state untouched.
        /// </summary>
        private IEnumerable<ShipDuelState> MinimaxContinueOngoing()
        {
            ShipDuelState newState = this.ParentState.Clone();
            newState.GetShip(this.ParticipantType).CurrentActionRemainingDuration--;
            yield return newState;
            yield break;
        }

        /// <summary>
        /// Live-only sailing: moves by the full or half ratio with a breakdown of the distance,
        /// rams when the move brings the distance to zero or below, then records the action.
        /// </summary>
        private ShipDuelActionResult Sail(ShipDuelActionKey actionKey)
        {

            if (this.ParentState.IsSimulating)
            {
                throw new InvalidOperationException("Use MinimaxSail instead of Sail during minimax evaluation.");
            }

            StatBreakdown breakdown = new StatBreakdown(StringTableType.Gui, 3586);
            breakdown.SetFormatMeters();
            // Any action other than SailFull moves at half ratio.
            ShipDuelActionResult actionResult = this.Move(new ShipDuelActionResult(actionKey.ActionType, breakdown), (actionKey.ActionType != ShipDuelActionType.SailFull) ? 0.5f : 1f, breakdown);
            
            if (this.ParentState.Distance <= 0f)
            {
                // The ram fires only when this move closed the gap to zero or below, and it deals
                // damage to both ships.
                this.ApplyRam();
            }
            actionResult = this.PostExecutedAction(actionResult);
            return actionResult;
        }

        /// <summary>
        /// Closes the gap to zero without ramming. The distance covered is recorded as the last
        /// movement, so the dodge bonus still applies.
        /// </summary>
        private ShipDuelActionResult Board()
        {
            ShipDuelActionResult result = new ShipDuelActionResult(ShipDuelActionType.Board);
            
            this.LastMovementDistance = ParentState.Distance;
            this.ParentState.Distance = 0;
            
            result = this.PostExecutedAction(result);
            return result;
        }

        /// <summary>
        /// Sailing on a cloned parent, with ramming replaced by average damage. The original state
        /// is left unchanged.
        /// </summary>
        private IEnumerable<ShipDuelState> MinimaxSail(ShipDuelActionKey actionKey)
        {
            ShipDuelState newState = this.ParentState.Clone();
            ShipState newSelf = newState.GetShip(this.ParticipantType);
            ShipDuelActionResult actionResult = newSelf.Move(new ShipDuelActionResult(actionKey.ActionType), (actionKey.ActionType != ShipDuelActionType.SailFull) ? 0.5f : 1f, null);
            if (newState.Distance <= 0f)
            {
                newSelf.MinimaxApplyRam();
            }
            actionResult = newSelf.PostExecutedAction(actionResult);
            yield return newState;
            yield break;
        }

        /// <summary>
        /// Stays in place. Holding matters afterwards because CalculateOffensiveHitChanceBonus
        /// grants an accuracy bonus after it.
        /// </summary>
        private ShipDuelActionResult Hold()
        {
            ShipDuelActionResult result = new ShipDuelActionResult(ShipDuelActionType.Hold);
            this.LastMovementDistance = 0f;
            result = this.PostExecutedAction(result);
            return result;
        }

        /// <summary>
        /// The bearing setter runs here, so live play also updates the orientation audio parameter.
        /// </summary>
        private ShipDuelActionResult TurnStarboard()
        {
            ShipDuelActionResult result = new ShipDuelActionResult(ShipDuelActionType.TurnStarboard);
            this.BearingToOther = ShipDuelManager.TurnToStarboard(this.BearingToOther);
            this.LastMovementDistance = 0f;
            result = this.PostExecutedAction(result);
            return result;
        }

        private ShipDuelActionResult TurnPort()
        {
            ShipDuelActionResult result = new ShipDuelActionResult(ShipDuelActionType.TurnPort);
            this.BearingToOther = ShipDuelManager.TurnToPort(this.BearingToOther);
            this.LastMovementDistance = 0f;
            result = this.PostExecutedAction(result);
            return result;
        }

        private ShipDuelActionResult TurnReverse()
        {
            ShipDuelActionResult result = new ShipDuelActionResult(ShipDuelActionType.TurnReverse);
            this.BearingToOther = ShipDuelManager.TurnReverse(this.BearingToOther);
            this.LastMovementDistance = 0f;
            result = this.PostExecutedAction(result);
            return result;
        }

        /// <summary>
        /// Only records the action, which RollInjuryPrevention then checks on every crew injury.
        /// </summary>
        private ShipDuelActionResult BraceForImpact()
        {
            ShipDuelActionResult result = new ShipDuelActionResult(ShipDuelActionType.BraceForImpact);
            this.LastMovementDistance = 0f;
            result = this.PostExecutedAction(result);
            return result;
        }

        /// <summary>
        /// Rolls the flee chance and, on success, marks the parent state as able to flee. A failed
        /// roll still uses up the action.
        /// </summary>
        private ShipDuelActionResult Flee()
        {
            ShipDuelActionResult result = new ShipDuelActionResult(ShipDuelActionType.Flee);
            if (OEIRandom.Chance(ShipDuelManager.GetFleeChance()))
            {
                this.ParentState.CanFlee = true;
            }
            
            this.LastMovementDistance = 0f;
            result = this.PostExecutedAction(result);
            return result;
        }

        /// <summary>
        /// Fires each cannon in the slot group facing the other ship whose index is selected in the
        /// action key. FireCannon skips cannons that are not ready, and only shots actually fired
        /// add damage to the result.
        /// </summary>
        private ShipDuelActionResult FireCannons(ShipDuelActionKey actionKey)
        {
            ShipDuelActionResult shipDuelActionResult = new ShipDuelActionResult(ShipDuelActionType.FireCannons);

            ShipUpgradeSlotType cannonSlotForBearing = ShipDuelManager.GetCannonSlotForBearing(this.BearingToOther);
            
            foreach (ShipUpgradeItem shipUpgradeItem in this.Configuration.GetUpgradesInSlot(cannonSlotForBearing))
            {
                ShipUpgradeSlotKey slotForUpgrade = this.Configuration.GetSlotForUpgrade(shipUpgradeItem);
                ShipDamageInfo damageInfo;
                if (actionKey.GetFireCannon(slotForUpgrade.Index) && this.FireCannon(slotForUpgrade, actionKey.AmmoType, out damageInfo))
                {
                    shipDuelActionResult.AddDamageInfo(damageInfo);
                }
            }
            this.LastMovementDistance = 0f;
            shipDuelActionResult = this.PostExecutedAction(shipDuelActionResult);


            return shipDuelActionResult;
        }
        
        /// <summary>
        /// Expected-value firing on a cloned parent: each selected, ready cannon takes average
        /// damage times hit chance off the other ship in the clone. The slot count comes from this
        /// ship's configuration, which the clone shares by reference.
        /// </summary>
        private IEnumerable<ShipDuelState> MinimaxFireCannons(ShipDuelActionKey actionKey)
        {
            ShipDuelActionResult shipDuelActionResult = new ShipDuelActionResult(ShipDuelActionType.FireCannons);
            ShipDuelState newState = this.ParentState.Clone();
            ShipState ownShip = newState.GetShip(this.ParticipantType);
            ShipUpgradeSlotType slotForBearing = ShipDuelManager.GetCannonSlotForBearing(ownShip.BearingToOther);
            int j = 0;
            int count = this.Configuration.GetSlotCount(slotForBearing);
            while (j < count)
            {
                ShipUpgradeSlotKey shipUpgradeSlotKey = new ShipUpgradeSlotKey(slotForBearing, j);
                if (actionKey.GetFireCannon(shipUpgradeSlotKey.Index) && ownShip.IsCannonReady(shipUpgradeSlotKey, newState.CurrentTurn))
                {
                    ownShip.MinimaxFireCannon(shipUpgradeSlotKey);
                }
                j++;
            }
            ownShip.LastMovementDistance = 0f;
            shipDuelActionResult = ownShip.PostExecutedAction(shipDuelActionResult);
            yield return newState;
            yield break;
        }

        /// <summary>
        /// Applies each crew reassignment: the crewman swaps into the new slot when it is valid,
        /// and is then assigned to the named event or cleared from every event, with live moves
        /// logged. In live play the crew layouts of the state and the configuration are then
        /// synced, in a direction that differs for player and opponent.
        /// </summary>
        private ShipDuelActionResult ReportCrew(ShipDuelActionKey actionKey)
        {
            ShipDuelActionResult shipDuelActionResult = new ShipDuelActionResult(ShipDuelActionType.Report);

            if (actionKey.ReportAssignments != null)
            {
                foreach (ShipCrewReassignment item in actionKey.ReportAssignments)
                {
                    ShipCrewReassignment shipCrewReassignment = item;
                    // The crewman's old slot is read before any swap, so the log messages can say
                    // where they came from.
                    ShipCrewSlotKey slotForCrew = this.CrewLayout.GetSlotForCrew(shipCrewReassignment.CrewMember);
                    if (shipCrewReassignment.NewSlot.IsValid)
                    {
                        this.CrewLayout.SwapCrewInSlots(slotForCrew, shipCrewReassignment.NewSlot);
                    }
                    ShipDuelEventInstance eventByID = this.GetEventByID(shipCrewReassignment.Event);
                    if (eventByID != null)
                    {
                        eventByID.AssignCrewMember(shipCrewReassignment.CrewMember);
                        if (!this.ParentState.IsSimulating)
                        {
                            this.ParentState.AddConsoleMessage(GuiStringTable.Format(3875, new object[]
                            {
                                IDisplayNameUtilities.GetName(shipCrewReassignment.CrewMember),
                                slotForCrew.GetString(),
                                IDisplayNameUtilities.GetName(eventByID)
                            }));
                        }
                    }
                    else
                    {
                        this.RemoveCrewMemberFromEvents(shipCrewReassignment.CrewMember);
                        if (shipCrewReassignment.NewSlot.IsValid && !this.ParentState.IsSimulating)
                        {
                            this.ParentState.AddConsoleMessage(GuiStringTable.Format(3875, new object[]
                            {
                                IDisplayNameUtilities.GetName(shipCrewReassignment.CrewMember),
                                slotForCrew.GetString(),
                                shipCrewReassignment.NewSlot.GetString()
                            }));
                        }
                    }
                }
            }

            if (!this.ParentState.IsSimulating)
            {
                if (this.IsPlayer)
                {
                    this.CrewLayout.Copy(this.Configuration.CrewLayout);
                }
                else
                {
                    this.Configuration.CrewLayout.Copy(this.CrewLayout);
                }
            }
            this.LastMovementDistance = 0f;
            shipDuelActionResult = this.PostExecutedAction(shipDuelActionResult);

           return shipDuelActionResult;
        }

        /// <summary>
        /// Live-only single shot. The out parameter is filled before the readiness check, so
        /// callers receive a damage info even when false comes back for a cannon that is not ready.
        /// A fired shot spends ammunition and starts reloading whether it hits or misses.
        /// </summary>
        private bool FireCannon(ShipUpgradeSlotKey slot, ShipDuelAmmoTypeGameData ammoType, out ShipDamageInfo damageInfo)
        {
            if (this.ParentState.IsSimulating)
            {
                throw new InvalidOperationException("Tried to call FireCannon during minimax evaluation.");
            }

            ShipUpgradeItem upgradeInSlot = this.Configuration.GetUpgradeInSlot(slot);
            // The requested ammunition is passed through the upgrade's ValidateAmmoType, and its
            // result is what this shot uses.
            ammoType = upgradeInSlot.ValidateAmmoType(ammoType);
            damageInfo = new ShipDamageInfo(this.ParticipantType, this.ParentState.GetOtherParticipant(this.ParticipantType), upgradeInSlot, ammoType);
            if (!this.IsCannonReady(slot, this.ParentState.CurrentTurn))
            {
                return false;
            }
            ShipUpgradeCannonComponent component = upgradeInSlot.ShipUpgradeData.GetComponent<ShipUpgradeCannonComponent>();
            ShipCrewMember activeCrewInSlot = this.GetActiveCrewInSlot(new ShipCrewSlotKey(ShipCrewJobType.Cannoneer, slot.Index));
            StatBreakdown statBreakdown = null;
            if (!this.ParentState.IsSimulating)
            {
                statBreakdown = new StatBreakdown(StringTableType.Gui, 3772);
                damageInfo.DamageBreakdown = new StatBreakdown(StringTableType.Gui, 428);
            }
            float hitModifier = this.CalculateCannonHitModifier(slot, statBreakdown);
            if (statBreakdown != null)
            {
                statBreakdown.Total = hitModifier;
                damageInfo.ToHitBreakdown = statBreakdown;
            }
            
            if (!this.ParentState.IsSimulating)
            {
                ShipDuelLogMessage message = new ShipDuelLogMessage(GuiStringTable.Format(3924, new object[]
                {
                    IDisplayNameUtilities.GetName(activeCrewInSlot),
                    IDisplayNameUtilities.GetName(upgradeInSlot)
                }), 0)
                {
                    Type = ShipDuelLogMessage.MessageType.CannonFire,
                    DamageInfo = damageInfo
                };
                this.ParentState.AddConsoleMessage(message);
            }


            // Chance that the shot triggers an event, taken from the cannoneer's job level and
            // scaled by this side's difficulty multiplier. The crewman is non-null here, because
            // readiness required an active cannoneer.
            float eventChance = activeCrewInSlot.GetJobLevel(ShipCrewJobType.Cannoneer).CannoneerEventChance;
            if (this.IsPlayer)
            {
                eventChance *= ShipDuelSettingsGameData.Instance.GetDifficultySettings(GameState.Option.Difficulty).PlayerEventChanceMultiplier;
            }
            else
            {
                eventChance *= ShipDuelSettingsGameData.Instance.GetDifficultySettings(GameState.Option.Difficulty).EnemyEventChanceMultiplier;
            }
            ShipState otherShip = this.ParentState.GetOtherShip(this.ParticipantType);
            // The shot hits when d100 plus the rounded-up modifier exceeds the threshold. A roll
            // of 40 with modifier 12.3 gives 53, a hit against a threshold of 50.
            int rand = OEIRandom.DieRoll(100) + Mathf.CeilToInt(hitModifier);
            damageInfo.SetToHitRoll(rand > ShipDuelSettingsGameData.Instance.CannonHitThreshold, OEIRandom.Chance(eventChance));
            damageInfo.RollDamage(otherShip);
            // On difficulties with PlayerCannotSink, an enemy hull hit that would take the
            // player's hull to zero or below is turned into a miss.
            if (!this.IsPlayer && ShipDuelSettingsGameData.Instance.GetDifficultySettings(GameState.Option.Difficulty).PlayerCannotSink && damageInfo.DamageType == ShipDuelDamageType.Hull && this.ParentState.GetOtherShip(this.ParticipantType).CurrentHullHealth <= damageInfo.DamageAmount)
            {
                damageInfo.IsHit = false;
            }
            if (damageInfo.IsHit)
            {
                if (!this.ParentState.IsSimulating)
                {
                    // Only shots at an opponent ship can set off its powder store, and only on
                    // hull damage. Sink zeroes the hull immediately, while the shot's own damage
                    // is still queued below.
                    if (otherShip.ParticipantType == ShipDuelParticipant.Opponent && OEIRandom.Chance(ShipDuelSettingsGameData.Instance.HitPowderStoreChance) && damageInfo.DamageType == ShipDuelDamageType.Hull)
                    {
                        otherShip.Sink(ShipDeathType.Exploded);
                    }
                    ShipDuelLogMessage hitMessage = new ShipDuelLogMessage(GuiStringTable.Format(damageInfo.IsRakingFire ? 4081 : 3775, new object[]
                    {
                        IntUtils.ToStringObfuscate(damageInfo.DamageAmount),
                        GuiStringTable.GetShipDamageTypeString(damageInfo.DamageType)
                    }), 1);
                    hitMessage.Type = ShipDuelLogMessage.MessageType.Damage;
                    hitMessage.DamageInfo = damageInfo;
                    this.ParentState.AddConsoleMessage(hitMessage);
                    // A second log line announces the event the hit applied, when it has a
                    // notification.
                    if (!DataObject.IsNullOrEmpty(damageInfo.AppliedEvent) && damageInfo.AppliedEvent.ApplicationNotification >= 0)
                    {
                        hitMessage = new ShipDuelLogMessage(damageInfo.AppliedEvent.GetApplicationNotification(), 1);
                        this.ParentState.AddConsoleMessage(hitMessage);
                    }
                }
            }
            else if (!this.ParentState.IsSimulating)
            {
                ShipDuelLogMessage missMessage = new ShipDuelLogMessage(GuiStringTable.GetText(3776), 1);
                missMessage.Type = ShipDuelLogMessage.MessageType.CannonMiss;
                missMessage.DamageInfo = damageInfo;
                this.ParentState.AddConsoleMessage(missMessage);
            }
           
            // Damage goes through DoDamage even on a miss, and in live play it is queued until
            // finalization.
            otherShip.DoDamage(damageInfo);

            this.Ammunition -= component.AmmoConsumption;
            this.StartReloading(slot);
            return true;
        }

        /// <summary>
        /// Expected-value shot for minimax: average damage scaled by hit chance clamped to 0 to 100
        /// percent comes off both hull and sail of the other ship, with no roll, events or logging.
        /// A modifier of 56.2 rounds up to 57, so an average of 20 removes 11.4 from each. Callers
        /// check readiness before calling this.
        /// </summary>
        private void MinimaxFireCannon(ShipUpgradeSlotKey slot)
        {


            ShipUpgradeItem upgradeInSlot = this.Configuration.GetUpgradeInSlot(slot);
            ShipUpgradeCannonComponent component = upgradeInSlot.ShipUpgradeData.GetComponent<ShipUpgradeCannonComponent>();
            ShipState otherShip = this.ParentState.GetOtherShip(this.ParticipantType);
            float hitChance = Mathf.CeilToInt(this.CalculateCannonHitModifier(slot, null));
            float expectedDamage = component.Damage.GetAverageDamage();
            expectedDamage *= Mathf.Clamp01(hitChance / 100f);
            otherShip.CurrentHullHealth -= expectedDamage;
            otherShip.CurrentSailHealth -= expectedDamage;
            this.Ammunition -= component.AmmoConsumption;
            this.StartReloading(slot);
        }

        /// <summary>
        /// Live-only ram: the other ship takes RammeeDamage and this ship takes RammerDamage, both
        /// as sure hits. Each is logged and passed to DoDamage, and the damage dealt to the other
        /// ship is returned.
        /// </summary>
        private ShipDamageInfo ApplyRam()
        {
            if (this.ParentState.IsSimulating)
            {
                throw new InvalidOperationException("Tried to call ApplyRam during minimax evaluation.");
            }
            ShipState otherShip = this.ParentState.GetOtherShip(this.ParticipantType);
            ShipDamageInfo shipDamageInfo = new ShipDamageInfo(this.ParticipantType, otherShip.ParticipantType, ShipAttackType.Ram, ShipDuelSettingsGameData.Instance.RammeeDamage);
            shipDamageInfo.IsHit = true;
            shipDamageInfo.RollDamage(otherShip);

            if (!this.ParentState.IsSimulating)
            {
                ShipDuelLogMessage message = new ShipDuelLogMessage(GuiStringTable.Format(3818, new object[]
                {
                    IDisplayNameUtilities.GetName(this.Configuration),
                    IDisplayNameUtilities.GetName(otherShip.Configuration),
                    IntUtils.ToStringObfuscate(shipDamageInfo.DamageAmount),
                    GuiStringTable.GetShipDamageTypeString(shipDamageInfo.DamageType)
                }), 0);
                message.DamageInfo = shipDamageInfo;
                message.Type = ShipDuelLogMessage.MessageType.Damage;
                this.ParentState.AddConsoleMessage(message);
            }
            // The target is looked up by participant from the damage info, which here is the other
            // ship.
            this.ParentState.GetShip(shipDamageInfo.Target).DoDamage(shipDamageInfo);
            
            ShipDamageInfo selfDamageInfo = new ShipDamageInfo(this.ParticipantType, this.ParticipantType, ShipAttackType.Ram, ShipDuelSettingsGameData.Instance.RammerDamage);
            selfDamageInfo.IsHit = true;
            selfDamageInfo.RollDamage(this);
            if (!this.ParentState.IsSimulating)
            {
                ShipDuelLogMessage selfDamageMessage = new ShipDuelLogMessage(GuiStringTable.Format(3819, new object[]
                {
                    IDisplayNameUtilities.GetName(this.Configuration),
                    IntUtils.ToStringObfuscate(selfDamageInfo.DamageAmount),
                    GuiStringTable.GetShipDamageTypeString(selfDamageInfo.DamageType)
                }), 0);
                selfDamageMessage.DamageInfo = selfDamageInfo;
                selfDamageMessage.Type = ShipDuelLogMessage.MessageType.Damage;
                this.ParentState.AddConsoleMessage(selfDamageMessage);
            }
            this.DoDamage(selfDamageInfo);
            
            this.ParentState.PlayAudioEvent(this.ParticipantType, ShipDuelSettingsGameData.Instance.RamEvent);
            return shipDamageInfo;
        }

        /// <summary>
        /// Minimax ram: average rammee and rammer damage come off hull health only.
        /// </summary>
        private void MinimaxApplyRam()
        {
            ShipState otherShip = this.ParentState.GetOtherShip(this.ParticipantType);
            float averageDamage = ShipDuelSettingsGameData.Instance.RammeeDamage.GetAverageDamage();
            float averageSelfDamage = ShipDuelSettingsGameData.Instance.RammerDamage.GetAverageDamage();
            otherShip.CurrentHullHealth -= averageDamage;
            this.CurrentHullHealth -= averageSelfDamage;
        }

        /// <summary>
        /// Schedules when the cannon becomes usable again. The current turn index plus ReloadTime
        /// is split into extra rounds and a turn index using TurnsPerRound. With 4 per round,
        /// firing on turn 2 with reload 3 gives 5, which is the next round, turn 1.
        /// </summary>
        private void StartReloading(ShipUpgradeSlotKey slot)
        {
            ShipUpgradeItem upgradeInSlot = this.Configuration.GetUpgradeInSlot(slot);
            ShipUpgradeCannonComponent component = upgradeInSlot.ShipUpgradeData.GetComponent<ShipUpgradeCannonComponent>();
            int reloadTurn;
            ShipDuelTurnKey currentTurn = this.ParentState.CurrentTurn;
            reloadTurn = currentTurn.Turn + component.ReloadTime;
            ShipDuelTurnKey reloadedOnTurn = new ShipDuelTurnKey(this.ParticipantType, this.ParentState.CurrentTurn.Round + reloadTurn / this.TurnsPerRound, reloadTurn % this.TurnsPerRound);
            if (this.m_cannonReloadEvents == null)
            {
                this.m_cannonReloadEvents = new List<ShipState.CannonReloadEvent>(10);
            }
            this.m_cannonReloadEvents.Add(new ShipState.CannonReloadEvent(slot, reloadedOnTurn));
        }

        /// <summary>
        /// Zeroes the hull through its setter, so IsDead becomes true and live play records zero
        /// hull in the configuration.
        /// </summary>
        public void Sink(ShipDeathType deathType)
        {
            this.DeathType = deathType;
            this.CurrentHullHealth = 0f;
        }

 

        /// <summary>
        /// In live play damage is only queued, and FinalizeQueuedDamage or DoDamageFinal applies it
        /// later. During simulation it applies at once.
        /// </summary>
        public void DoDamage(ShipDamageInfo damageInfo)
        {
            if (!this.ParentState.IsSimulating)
            {
                if (this.m_queuedDamageInfos == null)
                {
                    this.m_queuedDamageInfos = new List<ShipDamageInfo>();
                }
                this.m_queuedDamageInfos.Add(damageInfo);
                return;
            }
            this.DoDamageFinal(damageInfo, false);
        }

        public void FinalizeQueuedDamage()
        {
            this.DoDamageFinal(this.m_queuedDamageInfos);
        }

        /// <summary>
        /// Only live play removes the crewman from the configuration's layout. If the unequip
        /// returns a crewman with a set object guid, that object is killed through Scripts.
        /// </summary>
        public void KillCrewMember(ShipCrewMember crewMember)
        {
            if (!this.ParentState.IsSimulating)
            {
                crewMember = this.Configuration.CrewLayout.UnequipCrew(crewMember);
                if (crewMember != null && crewMember.CrewObjectGuid != Guid.Empty)
                {
                    Scripts.Kill(crewMember.CrewObjectGuid);
                }
            }
        }

        /// <summary>
        /// Applies entries from last to first. When damageInfos is the queue itself, removing each
        /// entry as it is applied does not disturb the indices still to be visited.
        /// </summary>
        public void DoDamageFinal(List<ShipDamageInfo> damageInfos)
        {
            if (damageInfos != null)
            {
                for (int i = damageInfos.Count - 1; i >= 0; i--)
                {
                    this.DoDamageFinal(damageInfos[i], false);
                }
            }
        }

        /// <summary>
        /// Removes damageInfo from the queue if present, logging an error only when expectQueued is
        /// set and the entry was missing. The damage then applies under the damage info's own
        /// random seed, and the finally block pops that seed even if applying throws.
        /// </summary>
        public void DoDamageFinal(ShipDamageInfo damageInfo, bool expectQueued)
        {
            if (this.m_queuedDamageInfos != null && !this.m_queuedDamageInfos.Remove(damageInfo) && expectQueued)
            {
                Debug.LogError("Attempted to finalize ShipDamageInfo but the object concerned was not queued.");
            }

            OEIRandom.Seed(damageInfo.RandomSeed);
            try
            {
                this.DoDamage(damageInfo.DamageType, damageInfo.DamageAmount);
                
                
                if (!DataObject.IsNullOrEmpty(damageInfo.AppliedEvent))
                {
                    this.ApplyEvent(damageInfo.AppliedEvent);
                }
            }
            finally
            {
                OEIRandom.PopSeed();
            }
        }

        /// <summary>
        /// Applies raw damage. Crew types pick random crew and injure each one unless bracing
        /// prevents it. Hull and sail drop, clamped between 0 and their maximum, so a negative
        /// amount heals only up to the maximum. Afterwards a player ship may gain repair events.
        /// </summary>
        public void DoDamage(ShipDuelDamageType damageType, int damageAmount)
        {
            // The debug switch blocks only positive damage in live play; healing and simulated
            // damage still apply.
            if (!this.ParentState.IsSimulating && ShipDuelManager.NoShipDamage && damageAmount > 0)
            {
                return;
            }
            switch (damageType)
            {
                case ShipDuelDamageType.AnyCrew:
                case ShipDuelDamageType.AboveDeckCrew:
                case ShipDuelDamageType.BelowDeckCrew:
                    {
                        List<ShipCrewMember> randomCrewMembersToInjure = this.GetRandomCrewMembersToInjure(damageType, damageAmount);
                        for (int i = 0; i < randomCrewMembersToInjure.Count; i++)
                        {
                            ShipCrewMember shipCrewMember = randomCrewMembersToInjure[i];
                            // Null entries in the chosen list are skipped.
                            if (shipCrewMember != null)
                            {
                                if (this.RollInjuryPrevention())
                                {
                                    this.ParentState.AddConsoleMessage(new ShipDuelLogMessage(GuiStringTable.Format(shipCrewMember.GetGender(), 4628, new object[]
                                    {
                                        IDisplayNameUtilities.GetName(shipCrewMember)
                                    }), 1));
                                }
                                else
                                {
                                    this.MarkCrewmanInjured(shipCrewMember);

                                    // Only the live player's crewman receives a lasting injury
                                    // through the crew manager; the duel itself tracks the injury
                                    // through MarkCrewmanInjured.
                                    if (this.IsPlayer && !this.ParentState.IsSimulating)
                                    {
                                        SingletonBehavior<ShipCrewManager>.Instance.ApplyRandomInjuryToCrewman(shipCrewMember, this.ParentState);
                                    }
                                }
                            }
                        }
                        break;
                    }
                case ShipDuelDamageType.Hull:
                    this.CurrentHullHealth = Mathf.Clamp(this.CurrentHullHealth - damageAmount, 0f, this.GetMaxHullHealth());
                    break;
                case ShipDuelDamageType.Sail:
                    this.CurrentSailHealth = Mathf.Clamp(this.CurrentSailHealth - damageAmount, 0f, this.GetMaxSailHealth());
                    break;
                default:
                    throw new NotImplementedException();
            }
            this.CheckApplyRepairEvents();
        }

        /// <summary>
        /// Only a ship whose last action was BraceForImpact gets the chance to prevent an injury,
        /// rolled separately for each crewman.
        /// </summary>
        private bool RollInjuryPrevention()
        {
            return this.ImmediatePreviousAction == ShipDuelActionType.BraceForImpact && OEIRandom.Chance(ShipDuelSettingsGameData.Instance.BraceForImpactInjuryPreventionChance);
        }

        /// <summary>
        /// Total remaining man-turns across ship events, converted to rounds as a float; 6 turns at
        /// 4 per round is 1.5.
        /// </summary>
        public float GetTotalEventRoundsRemaining()
        {
            return this.GetTotalEventTurnsRemaining() / this.TurnsPerRound;
        }

        public float GetTotalEventTurnsRemaining()
        {
            float totalTurns = 0f;
            if (this.ShipEvents != null)
            {
                for (int i = 0; i < this.ShipEvents.Count; i++)
                {
                    totalTurns += this.ShipEvents[i].GetRemainingManTurns();
                }
            }
            return totalTurns;
        }
        /// <summary>
        /// Looks for eventType among active events by instance type. With includePending it also
        /// checks queued damage whose applied event is exactly eventType.
        /// </summary>
        public bool HasEvent(ShipDuelEventGameData eventType, bool includePending)
        {
            if (this.ShipEvents != null)
            {
                foreach (ShipDuelEventInstance current in this.ShipEvents)
                {
                    if (GameDataUtility.IsInstanceOf(current, eventType))
                    {
                        return true;
                    }
                }
            }
            if (includePending)
            {
                if (this.m_queuedDamageInfos != null)
                {
                    foreach (ShipDamageInfo queuedDamageInfo in this.m_queuedDamageInfos)
                    {
                        if (queuedDamageInfo.AppliedEvent != null && queuedDamageInfo.AppliedEvent == eventType)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Guid.Empty never matches, so an unset event id returns null.
        /// </summary>
        public ShipDuelEventInstance GetEventByID(Guid id)
        {
            if (this.ShipEvents != null && !(id == Guid.Empty))
            {
                foreach (ShipDuelEventInstance current in this.ShipEvents)
                {
                    if (current.ID == id)
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds an event if CanApplyEvent allows it. Every existing event that the new type
        /// supersedes is replaced in place by a fresh instance that keeps its assigned crew and is
        /// not started. Only when nothing was superseded is a new instance started and appended.
        /// Audio and subscriber notification follow in both cases.
        /// </summary>
        public void ApplyEvent(ShipDuelEventGameData eventType)
        {
            if (this.m_shipEvents == null)
            {
                this.m_shipEvents = new List<ShipDuelEventInstance>(ShipDuelSettingsGameData.Instance.MaxEvents);
            }
            if (this.CanApplyEvent(eventType))
            {
                ShipDuelEventInstance shipDuelEventInstance = null;
                for (int iIndex = 0; iIndex < this.m_shipEvents.Count; iIndex++)
                {
                    ShipDuelEventInstance existingEvent = this.m_shipEvents[iIndex];
                    if (eventType.Supersedes.Contains(existingEvent.EventData))
                    {
                        shipDuelEventInstance = new ShipDuelEventInstance(this, eventType, this.ParentState.CurrentTurn);
                        shipDuelEventInstance.CrewAssigned = existingEvent.CrewAssigned;
                        this.m_shipEvents[iIndex] = shipDuelEventInstance;
                    }
                }
                if (shipDuelEventInstance == null)
                {
                    shipDuelEventInstance = new ShipDuelEventInstance(this, eventType, this.ParentState.CurrentTurn);
                    shipDuelEventInstance.Start();
                    this.m_shipEvents.Add(shipDuelEventInstance);
                }
                this.ParentState.PlayAudioEvent(this.ParticipantType, shipDuelEventInstance.EventData.AudioEventStart);
                this.ParentState.PlayAudioEvent(this.ParticipantType, shipDuelEventInstance.EventData.AudioEventLoop);
                if (this.m_onEventsChanged != null)
                {
                    this.m_onEventsChanged.Trigger(this);
                }
            }
        }

        /// <summary>
        /// Refuses an event that is already present, or that an existing event supersedes. At
        /// MaxEvents, it accepts only an event that supersedes an existing one, since that one will
        /// be replaced. Expects m_shipEvents to exist, which ApplyEvent ensures.
        /// </summary>
        public bool CanApplyEvent(ShipDuelEventGameData eventType)
        {
            foreach (ShipDuelEventInstance current in this.m_shipEvents)
            {
                if (current.EventData == eventType || current.EventData.Supersedes.Contains(eventType))
                {
                    return false;
                }
            }
            if (this.m_shipEvents.Count >= ShipDuelSettingsGameData.Instance.MaxEvents)
            {
                bool canSupersede = false;
                foreach (ShipDuelEventInstance current in this.m_shipEvents)
                {
                    if (eventType.Supersedes.Contains(current.EventData))
                    {
                        canSupersede = true;
                        break;
                    }
                }
                if (!canSupersede)
                {
                    return false;
                }
            }
            return true;
        }
        public void RemoveCrewMemberFromEvents(ShipCrewMember crewMember)
        {
            if (this.ShipEvents != null)
            {
                foreach (ShipDuelEventInstance current in this.ShipEvents)
                {
                    current.UnassignCrewMember(crewMember);
                }
            }
        }

        /// <summary>
        /// Adds an injury entry at zero progress, or resets an existing entry to zero, so repeated
        /// injuries restart healing without creating duplicates. Only a new injury is logged.
        /// </summary>
        public void MarkCrewmanInjured(ShipCrewMember crewMember)
        {
            if (this.m_injuredCrewmen == null)
            {
                this.m_injuredCrewmen = new List<ShipState.InjuredCrewmanEvent>();
            }
            for (int i = 0; i < this.m_injuredCrewmen.Count; i++)
            {
                if (this.m_injuredCrewmen[i].Crewman == crewMember)
                {
                    ShipState.InjuredCrewmanEvent injuredCrewmanEvent = this.m_injuredCrewmen[i];
                    injuredCrewmanEvent.Progress = 0f;
                    this.m_injuredCrewmen[i] = injuredCrewmanEvent;
                    return;
                }
            }
            this.m_injuredCrewmen.Add(new ShipState.InjuredCrewmanEvent(this, crewMember));
            if (!this.ParentState.IsSimulating)
            {
                this.ParentState.AddConsoleMessage(GuiStringTable.Format(3802, new object[]
                {
                    IDisplayNameUtilities.GetName(crewMember) 
                }));
            }
        }

        public ShipCrewMember GetRandomCrewMemberToOverboard()
        {
            return this.Configuration.CrewLayout.GetRandomCrewMember();
        }

        /// <summary>
        /// Builds the candidate list for the damage type, then removes random entries until at most
        /// count remain, so a count of zero or less gives an empty list. Any damage type other than
        /// the three crew types throws ArgumentException.
        /// </summary>
        public List<ShipCrewMember> GetRandomCrewMembersToInjure(ShipDuelDamageType damageType, int count)
        {
            count = Mathf.Max(count, 0);
            List<ShipCrewMember> list = new List<ShipCrewMember>();
            if (damageType == ShipDuelDamageType.AboveDeckCrew)
            {
                list.AddRange(this.GetUninjuredCrewMembersInLocation(ShipLocation.AboveDeck));
            }
            else
            {
                if (damageType == ShipDuelDamageType.BelowDeckCrew)
                {
                    list.AddRange(this.GetUninjuredCrewMembersInLocation(ShipLocation.BelowDeck));
                }
                else
                {
                    if (damageType != ShipDuelDamageType.AnyCrew)
                    {
                        throw new ArgumentException("damageType must be a crew damage type", "damageType");
                    }
                    list.AddRange(this.GetActiveCrewMembers());
                }
            }
            while (list.Count > count)
            {
                list.RemoveAt(OEIRandom.Index<ShipCrewMember>(list));
            }
            return list;
        }

        /// <summary>
        /// Stricter than IsCrewMemberActive: the crewman must also not be assigned to an event.
        /// </summary>
        public bool IsCrewMemberActiveInRole(ShipCrewMember member)
        {
            return !this.IsCrewMemberInjured(member) && !this.IsCrewMemberAssignedToEvent(member) && !this.IsCrewMemberOverboard(member);
        }

        public bool IsCrewMemberActive(ShipCrewMember member)
        {
            return !this.IsCrewMemberInjured(member) && !this.IsCrewMemberOverboard(member);
        }

        /// <summary>
        /// A crewman without an injury entry reads progress 1 and so is not injured.
        /// </summary>
        public bool IsCrewMemberInjured(ShipCrewMember member)
        {
            return this.GetCrewMemberInjuryProgress(member) < 1f;
        }

        public bool IsCrewMemberAssignedToEvent(ShipCrewMember member)
        {
            return this.GetCrewMemberEvent(member) != null;
        }

        /// <summary>
        /// A crewman counts as overboard when any ship event names them as its OverboardCrewMember;
        /// null is never overboard.
        /// </summary>
        public bool IsCrewMemberOverboard(ShipCrewMember member)
        {
            if (member == null)
            {
                return false;
            }
            if (this.m_shipEvents != null)
            {
                foreach (ShipDuelEventInstance current in this.m_shipEvents)
                {
                    if (current.OverboardCrewMember == member)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public ShipDuelEventInstance GetCrewMemberEvent(ShipCrewMember member)
        {
            if (this.m_shipEvents != null)
            {
                foreach (ShipDuelEventInstance current in this.m_shipEvents)
                {
                    if (current.IsCrewMemberAssigned(member))
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// false sorts before true, so an ascending sort puts uninjured crew first.
        /// </summary>
        public int CompareByInjured(ShipCrewMember a, ShipCrewMember b)
        {
            return this.IsCrewMemberInjured(a).CompareTo(this.IsCrewMemberInjured(b));
        }

        public float GetCrewMemberInjuryProgress(ShipCrewMember member)
        {
            if (this.m_injuredCrewmen == null)
            {
                return 1f;
            }
            for (int i = 0; i < this.m_injuredCrewmen.Count; i++)
            {
                ShipState.InjuredCrewmanEvent injuredCrewmanEvent = this.m_injuredCrewmen[i];
                if (injuredCrewmanEvent.Crewman == member)
                {
                    return this.m_injuredCrewmen[i].Progress;
                }
            }
            return 1f;
        }

        /// <summary>
        /// Hit modifier for one cannon: the target's defensive value plus this ship's offensive
        /// bonus for that slot, both itemised into the breakdown when one is given.
        /// </summary>
        public float CalculateCannonHitModifier(ShipUpgradeSlotKey slot, StatBreakdown breakdown = null)
        {
            float hitChance = this.ParentState.GetOtherShip(this.ParticipantType).CalculateDefensiveHitChance(breakdown);
            hitChance += this.CalculateOffensiveHitChanceBonus(slot, breakdown);
            return hitChance;
        }

        /// <summary>
        /// Starts from the hull's Hittability, then subtracts the raking defense bonus when bow or
        /// stern faces the other ship, a bonus based on the last movement distance, and the turn
        /// defense bonus after a turn action.
        /// </summary>
        public float CalculateDefensiveHitChance(StatBreakdown breakdown = null)
        {
            float hitChance = StatBreakdown.SetBaseValue(breakdown, (float)this.GetAttribute(ShipAttributeType.Hittability, null));
            if (this.BearingToOther == ShipCombatRelativeBearing.Fore || this.BearingToOther == ShipCombatRelativeBearing.Aft)
            {
                hitChance += StatBreakdown.AddAdditiveBonus(breakdown, -ShipDuelSettingsGameData.Instance.RakingFireDefenseBonus, StringTableType.Gui, 3618);
            }
            if (this.LastMovementDistance > 0f)
            {
                float movementDefenseBonus = ShipDuelSettingsGameData.Instance.GetMovementDefenseBonus(this.LastMovementDistance);
                hitChance -= movementDefenseBonus;
                if (breakdown != null)
                {
                    breakdown.AddAdditiveBonus(GuiStringTable.Format(3770, new object[]
                    {
                        TextUtils.FormatDistance(Mathf.Abs(this.LastMovementDistance))
                    }), -movementDefenseBonus, false, StatBreakdown.AdditiveStage.Add, StatBreakdown.BonusState.Active);
                }
            }
            if (this.ImmediatePreviousAction.IsTurnAction())
            {
                hitChance += StatBreakdown.AddAdditiveBonus(breakdown, -ShipDuelSettingsGameData.Instance.TurnDefenseBonus, StringTableType.Gui, 3769);
            }
            return hitChance;
        }

        /// <summary>
        /// Adds the range bonus; an accuracy bonus after Hold or TurnReverse; the cannoneer's rank
        /// times the per-level bonus; the helmsman bonus after any turn when helmsman ranks fall
        /// below the hull minimum; and, for non-player ships, the difficulty accuracy bonus.
        /// </summary>
        public float CalculateOffensiveHitChanceBonus(ShipUpgradeSlotKey cannonSlot, StatBreakdown breakdown = null)
        {
            float hitChanceBonus = 0f;
            hitChanceBonus += this.GetRangeBonus(cannonSlot, ParentState.Distance, breakdown);
            if (this.ImmediatePreviousAction == ShipDuelActionType.Hold)
            {
                hitChanceBonus += StatBreakdown.AddAdditiveBonus(breakdown, ShipDuelSettingsGameData.Instance.HoldAccuracyBonus, StringTableType.Gui, 3751);
            }
            else
            {
                if (this.ImmediatePreviousAction == ShipDuelActionType.TurnReverse)
                {
                    hitChanceBonus += StatBreakdown.AddAdditiveBonus(breakdown, ShipDuelSettingsGameData.Instance.JibAccuracyBonus, StringTableType.Gui, 3757);
                }
            }
            ShipCrewMember activeCrewInSlot = this.GetActiveCrewInSlot(new ShipCrewSlotKey(ShipCrewJobType.Cannoneer, cannonSlot.Index));
            if (activeCrewInSlot != null)
            {
                ShipCrewTraitGameData jobLevel = activeCrewInSlot.GetJobLevel(ShipCrewJobType.Cannoneer);
                float cannoneerBonus = jobLevel.Rank * ShipDuelSettingsGameData.Instance.CannoneerHitChancePerLevel;
                hitChanceBonus += cannoneerBonus;
                if (breakdown != null)
                {
                    breakdown.AddAdditiveBonus(IDisplayNameUtilities.GetName(activeCrewInSlot) + GuiStringTable.Format(1731, new object[]
                    {
                        IDisplayNameUtilities.GetName(jobLevel)
                    }), cannoneerBonus, false, StatBreakdown.AdditiveStage.Add, StatBreakdown.BonusState.Active);
                }
            }
            if (this.ImmediatePreviousAction == ShipDuelActionType.TurnPort || this.ImmediatePreviousAction == ShipDuelActionType.TurnStarboard || this.ImmediatePreviousAction == ShipDuelActionType.TurnReverse)
            {
                if (this.GetTotalJobRanks(ShipCrewJobType.Helmsman) < this.ShipType.MinimumHelmsmanRanks)
                {
                    hitChanceBonus += StatBreakdown.AddAdditiveBonus(breakdown, ShipDuelSettingsGameData.Instance.IncompententHelmsmanAccuracyBonus, StringTableType.Gui, 4062);
                }
            }
            if (!this.IsPlayer)
            {
                hitChanceBonus += StatBreakdown.AddAdditiveBonus(breakdown, ShipDuelSettingsGameData.Instance.GetDifficultySettings(GameState.Option.Difficulty).EnemyShipAccuracyBonus, GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty));
            }
            return hitChanceBonus;
        }

        /// <summary>
        /// Outside the ideal band, the result is the distance beyond the band times the close or
        /// far penalty, rounded by Onyx.Math.RoundOutToInt. Inside it, the bonus falls linearly
        /// from full at the minimum to zero at the maximum: band 10 to 30 at range 15 gives (1 -
        /// 0.25) times CannonMaxRangeBonus. Advantage stretches the maximum first, and a missing
        /// cannon or component gives 0.
        /// </summary>
        private float GetRangeBonus(ShipUpgradeSlotKey cannonSlot, float range, StatBreakdown breakdown = null)
        {
            ShipUpgradeItem upgradeInSlot = this.Configuration.GetUpgradeInSlot(cannonSlot);
            if (upgradeInSlot == null)
            {
                return 0f;
            }
            ShipUpgradeCannonComponent component = upgradeInSlot.ShipUpgradeData.GetComponent<ShipUpgradeCannonComponent>();
            if (component == null)
            {
                return 0f;
            }
            float idealRangeMax = component.IdealRangeMax;
            float idealRangeMin = component.IdealRangeMin;
            if (this.ParentState.Advantage == this.ParticipantType)
            {
                idealRangeMax *= ShipDuelSettingsGameData.Instance.AdvantageCannonMaxRangeMultiplier;
            }
            if (range < idealRangeMin)
            {
                int amount = Onyx.Math.RoundOutToInt((idealRangeMin - range) * ShipDuelSettingsGameData.Instance.CannonTooClosePenalty);
                return StatBreakdown.AddAdditiveBonus(breakdown, (float)amount, StringTableType.Gui, 3771);
            }
            if (range > idealRangeMax)
            {
                int tooFarPenalty = Onyx.Math.RoundOutToInt((range - idealRangeMax) * ShipDuelSettingsGameData.Instance.CannonTooFarPenalty);
                return StatBreakdown.AddAdditiveBonus(breakdown, (float)tooFarPenalty, StringTableType.Gui, 3801);
            }
            float rangeBonus = (1f - Mathf.Clamp01((range - idealRangeMin) / (idealRangeMax - idealRangeMin))) * ShipDuelSettingsGameData.Instance.CannonMaxRangeBonus;
            return StatBreakdown.AddAdditiveBonus(breakdown, rangeBonus, StringTableType.Gui, 444);
        }

        /// <summary>
        /// Moves along the line between the ships: Fore closes the gap and Aft opens it. Port and
        /// Starboard leave the distance unchanged but still record the movement for the dodge
        /// bonus. A ratio of 0 returns without moving.
        /// </summary>
        private ShipDuelActionResult Move(ShipDuelActionResult result, float ratio, StatBreakdown breakdown = null)
        {
            if (ratio == 0f)
            {
                return result;
            }
            float direction = 0f;
            if (this.BearingToOther == ShipCombatRelativeBearing.Fore)
            {
                direction = -1f;
            }
            else
            {
                if (this.BearingToOther == ShipCombatRelativeBearing.Aft)
                {
                    direction = 1f;
                }
            }
            int movementDistance = this.GetMovementDistance(ratio, breakdown);
            this.LastMovementDistance = movementDistance;
            if (this.BearingToOther != ShipCombatRelativeBearing.Port && this.BearingToOther != ShipCombatRelativeBearing.Starboard)
            {
                // Direction times distance, rounded; at Fore a move of 12 reduces the distance by
                // 12.
                this.ParentState.Distance += Mathf.RoundToInt(direction * movementDistance);
                if (!this.ParentState.IsSimulating)
                {
                    this.ParentState.AddConsoleMessage(GuiStringTable.Format((direction < 0f) ? 3773 : 3774, new object[]
                    {
                        TextUtils.FormatDistance(movementDistance)
                    }));
                }
            }
            result.MovementDistance = movementDistance;
            if (breakdown != null)
            {
                breakdown.Total = movementDistance;
            }
            return result;
        }

        /// <summary>
        /// Combat speed plus the advantage bonus, times the ratio, times the deckhand penalty when
        /// deckhand ranks fall short, times each MultiplyCombatSpeed effect of active events,
        /// rounded to int. Speed 20 plus a bonus of 4 at half ratio gives 12.
        /// </summary>
        public int GetMovementDistance(float ratio, StatBreakdown breakdown = null)
        {
            AdjustedValue adjustedValue = GetAttribute(ShipAttributeType.CombatSpeed, breakdown);
            if (this.ParentState.Advantage == this.ParticipantType)
            {
                adjustedValue += StatBreakdown.AddAdditiveBonus(breakdown, ShipDuelSettingsGameData.Instance.AdvantageMovementBonus, StringTableType.Gui, 3229);
            }
            adjustedValue *= StatBreakdown.AddMultiplicativeBonus(breakdown, ratio, string.Empty);
            if (this.GetTotalJobRanks(ShipCrewJobType.Deckhand) < this.ShipType.MinimumDeckhandRanks)
            {
                adjustedValue *= StatBreakdown.AddMultiplicativeBonus(breakdown, ShipDuelSettingsGameData.Instance.IncompententDeckhandsMovementMultiplier, StringTableType.Gui, 4061);
            }
            if (this.m_shipEvents != null)
            {
                foreach (ShipDuelEventInstance current in this.m_shipEvents)
                {
                    foreach (ShipDuelEventEffect effect in current.EventData.Effects)
                    {
                        if (effect.EventType == ShipDuelEventType.MultiplyCombatSpeed)
                        {
                            adjustedValue *= StatBreakdown.AddMultiplicativeBonus(breakdown, effect.Value, current);
                        }
                    }
                }
            }
            if (breakdown != null)
            {
                breakdown.Total = adjustedValue;
            }
            return Mathf.RoundToInt(adjustedValue.Value);
        }


        /// <summary>
        /// The numerically lowest reason across all cannon slots facing the other ship, starting
        /// from NoCannon, so a side without slots reports NoCannon.
        /// </summary>
        public CannonNotReadyReason GetMinimumCannonNotReadyReason()
        {
            CannonNotReadyReason cannonNotReadyReason = CannonNotReadyReason.NoCannon;
            ShipUpgradeSlotType cannonSlotForBearing = ShipDuelManager.GetCannonSlotForBearing(this.BearingToOther);
            for (int i = 0; i < this.Configuration.GetSlotCount(cannonSlotForBearing); i++)
            {
                cannonNotReadyReason = (CannonNotReadyReason)Mathf.Min((int)cannonNotReadyReason, (int)this.GetWhyCannonNotReady(new ShipUpgradeSlotKey(cannonSlotForBearing, i), this.ParentState.CurrentTurn));
            }
            return cannonNotReadyReason;
        }

        /// <summary>
        /// SailFull needs intact sails when the hull has any, plus a deckhand. SailHalf needs only
        /// a deckhand. Turning needs intact sails and a helmsman. Every other action has no
        /// movement restriction.
        /// </summary>
        public ShipCannotMoveReason GetWhyCannotMoveReason(ShipDuelActionType actionType)
        {
            switch (actionType)
            {
                case ShipDuelActionType.SailFull:
                    if (this.CurrentSailHealth <= 0f && this.GetMaxSailHealth() > 0f)
                    {
                        return ShipCannotMoveReason.SailsDestroyed;
                    }
                    if (!this.HasJobCountAtLeast(ShipCrewJobType.Deckhand, 1))
                    {
                        return ShipCannotMoveReason.NoDeckhand;
                    }
                    // Both sail cases leave the switch to reach the deckhand check after it, which
                    // SailFull repeats and SailHalf relies on.
                    break;
                case ShipDuelActionType.SailHalf:
                    break;
                default:
                    switch (actionType)
                    {
                        case ShipDuelActionType.TurnStarboard:
                        case ShipDuelActionType.TurnPort:
                        case ShipDuelActionType.TurnReverse:
                            if (this.CurrentSailHealth <= 0f && this.GetMaxSailHealth() > 0f)
                            {
                                return ShipCannotMoveReason.SailsDestroyed;
                            }
                            if (!this.HasJobCountAtLeast(ShipCrewJobType.Helmsman, 1))
                            {
                                return ShipCannotMoveReason.NoHelmsman;
                            }
                            break;
                    }
                    return ShipCannotMoveReason.None;
            }
            if (!this.HasJobCountAtLeast(ShipCrewJobType.Deckhand, 1))
            {
                return ShipCannotMoveReason.NoDeckhand;
            }
            return ShipCannotMoveReason.None;
        }

        public int GetAttribute(ShipAttributeType type, StatBreakdown breakdown = null)
        {
            return this.Configuration.GetAttribute(type, breakdown);
        }

        public int GetTotalJobRanks(ShipCrewJobType jobType)
        {
            return this.Configuration.GetTotalJobRanks(jobType, this);
        }

        /// <summary>
        /// The player rolls d100 for advantage, while opponents get the fixed
        /// OpponentAdvantageValue.
        /// </summary>
        public void RollAdvantage()
        {
            if (this.IsPlayer)
            {
                this.m_advantageRoll = OEIRandom.DieRoll(100);
                return;
            }
            this.m_advantageRoll = OpponentAdvantageValue;
        }

        /// <summary>
        /// The natural roll plus bonuses, each itemised into the breakdown when one is given.
        /// </summary>
        public int GetAdvantageValue(StatBreakdown breakdown = null)
        {
            return this.GetNaturalAdvantageRoll(breakdown) + this.GetAdvantageBonus(breakdown);
        }

        public int GetNaturalAdvantageRoll(StatBreakdown breakdown = null)
        {
            return StatBreakdown.SetBaseValue(breakdown, this.m_advantageRoll);
        }

        /// <summary>
        /// Sum of the captain trait's advantage bonus, the combat speed attribute and the captain's
        /// rank.
        /// </summary>
        public int GetAdvantageBonus(StatBreakdown breakdown = null)
        {
            int advantageBonus = (int)StatBreakdown.AddAdditiveBonus(breakdown, (float)this.GetCaptainTrait().CaptainAdvantageBonus, this.GetCaptainTrait()) + (int)StatBreakdown.AddAdditiveBonus(breakdown, (float)this.GetAttribute(ShipAttributeType.CombatSpeed, null), CustomGameDataLookup.GetShipAttributeGameDataObject(ShipAttributeType.CombatSpeed));
            return advantageBonus + (int)StatBreakdown.AddAdditiveBonus(breakdown, (float)this.Configuration.GetCaptainTrait().Rank, StringTableType.Gui, 373);
        }

        public ShipType GetShipType()
        {
            return this.ShipType.ShipType;
        }

        public int GetMaxActiveCrewCount()
        {
            return this.ShipType.GetMaxActiveCrewCount();
        }

        /// <summary>
        /// Active crew as a fraction of the hull's maximum active crew, clamped to 0 to 1, sent to
        /// the audio parameter for this side.
        /// </summary>
        private void UpdateCrewCount()
        {
            float value = Mathf.Clamp01(this.GetActiveCrewMembers().Count<ShipCrewMember>() / (float)this.GetMaxActiveCrewCount());
            if (this.IsPlayer)
            {
                SingletonBehavior<GlobalAudioManager>.Instance.SetParameter("ship_duel_crew_health_player", value);
            }
            else
            {
                SingletonBehavior<GlobalAudioManager>.Instance.SetParameter("ship_duel_crew_health_opponent", value);
            }
        }

        /// <summary>
        /// Zero without a configuration, which the ratio methods treat as full health.
        /// </summary>
        public int GetMaxHullHealth()
        {
            return (this.Configuration == null) ? 0 : this.Configuration.GetMaxHullHealth();
        }

        public int GetMaxSailHealth()
        {
            return (this.Configuration == null) ? 0 : this.Configuration.GetMaxSailHealth();
        }
        

        /// <summary>
        /// Duel state this ship belongs to, read for simulation mode, the current turn, the
        /// distance and the other ship.
        /// </summary>
        public readonly ShipDuelState ParentState;

        private float m_currentHullHealth;

        private float m_currentSailHealth;

        /// <summary>
        /// Turns used in the current round. StartRound zeroes it, and TurnsRemainingThisRound
        /// subtracts it from TurnsPerRound.
        /// </summary>
        public int TurnsTakenThisRound;

        private ShipCombatRelativeBearing m_bearingToOther;

        /// <summary>
        /// The duel's own layout, cloned from the configuration at Initialize and from the source
        /// state in Copy.
        /// </summary>
        public ShipCrewLayout CrewLayout;

        /// <summary>
        /// Null until the first shot. IsCannonLoaded reads only the first entry for each slot.
        /// </summary>
        private List<ShipState.CannonReloadEvent> m_cannonReloadEvents;

        /// <summary>
        /// Null until the first injury, and entries leave once healed.
        /// </summary>
        private List<ShipState.InjuredCrewmanEvent> m_injuredCrewmen;

        /// <summary>
        /// Null until the first event is applied.
        /// </summary>
        private List<ShipDuelEventInstance> m_shipEvents;

        /// <summary>
        /// Damage waiting to be applied in live play, null until something is first queued.
        /// </summary>
        private List<ShipDamageInfo> m_queuedDamageInfos;

        /// <summary>
        /// Set by RollAdvantage and read by GetNaturalAdvantageRoll.
        /// </summary>
        private int m_advantageRoll;

        private OnyxEvent<ShipState> m_onEventsChanged;
    }
}
