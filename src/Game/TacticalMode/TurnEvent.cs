/*
 * Defines a tactical-mode turn for one actor, an event that never shows, and the ordering used to
 * sort events. A turn's initiative delay follows the actor's stats until the turn starts or an
 * override is set, after which it is frozen, and preview events add a modifier on top. OnPreStart
 * focuses the camera and selects the actor. OnStart captures initiative and sends BeginTurn, and
 * OnEnd waits for expired effects, passes the turn and sends EndTurn before the base class
 * finishes. The comparer orders by initiative delay, then events without stats, then higher
 * Dexterity, instance ID and InitiativeBias.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.TacticalMode
{
    public class TacticalTurnEvent : TacticalEvent
    {
        public PassTurnStyle PassStyle;
        public bool SkipTurnStart;
        public bool SkipTurnEnd;

        private float m_turnStartedDelay = float.NaN;
        private float m_previewInitativeMod;
        private bool m_isPreview;
        private bool m_clearedEffect;

        /// <summary>
        /// Each turn event adds one to the actor's counter, and OnDestroy removes one.
        /// </summary>
        public TacticalTurnEvent(GameObject actor) : base(actor)
        {
            Actor.TacticalTurnEventCount += 1;
        }
        
        public override float SpinUpDuration
        {
            get
            {
                if (this.IsActorDeadOrUnconscious || (this.IsVisible == false)) return 0.0f;
                // Party members the player controls spin up faster (0.2 s) than others (0.75 s);
                // dead, unconscious or hidden actors take no time.
                return PartyManager.IsControllablePartyMember(Actor.PartyMember) ? 0.2f : 0.75f; // from others
            }
        }
        public override float SpinDownDuration
        {
            get
            { 
                if (this.IsActorDeadOrUnconscious || (this.IsVisible == false)) return 0.0f;
                // For a controllable actor not passing with MoveOnly, spin-down is 0.5 s only when
                // OnEnd found an expired status effect and 0 otherwise; all other cases take 1.25
                // s.
                return (PartyManager.IsControllablePartyMember(Actor.PartyMember) && PassStyle != PassTurnStyle.MoveOnly) ? (m_clearedEffect ? 0.5f : 0f) : 1.25f; // from others or when full turn over
            }
        }


        public override float TimeOutDuration
        {
            get
            {
                // Actors the player does not control get a fixed 10 second time-out.
                return PartyManager.IsControllablePartyMember(Actor) ? base.TimeOutDuration : 10f;
            }
        }
        public override float TimeOutDurationRealTime
        {
            get
            {
                if (this.IsPreview) return 0.01f;
                // Preview turns expire almost at once; controllable actors under a challenge
                // matching CannotPausePredicate use the timed-turn duration.
                return PartyManager.IsControllablePartyMember(Actor) && GameData.GodChallengeGameData.AnyEnabledChallenge(GameData.GodChallengeGameData.CannotPausePredicate) ? TacticalModeManager.TimedTurnsDuration : base.TimeOutDurationRealTime;
            }
        }

        public override float InitiativeDelay
        {
            get
            {
                // During a cast intro, a positive preview modifier replaces the whole delay.
                if (Actor.InCastIntro && PreviewInitiativeModifier > 0)
                    return PreviewInitiativeModifier;

                // Before the turn starts this follows the live stat, or float.MaxValue without
                // stats so such events sort last; afterwards the captured value is used. E.g. a
                // preview with stat delay 3 and modifier 1.5 gives 4.5, while a non-preview gives
                // 3 because the modifier reads as 0.
                return float.IsNaN(m_turnStartedDelay) ? (ActorStats != null ? ActorStats.InitiativeDelay + PreviewInitiativeModifier : float.MaxValue) : m_turnStartedDelay + PreviewInitiativeModifier;
            }
        }

        public float PreviewInitiativeModifier
        {
            get
            {
                // The stored modifier is kept when the event is not a preview, but it only counts
                // while IsPreview is true.
                return IsPreview ? m_previewInitativeMod : 0;
            }
            set
            {
                m_previewInitativeMod = value;
            }
        }

        public override bool IsPreview
        {
            get
            {
                return m_isPreview;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (Actor != null)
            {
                Actor.TacticalTurnEventCount -= 1;
            }
        }
        public override void OnPreStart()
        {   
            base.OnPreStart();

            if (!this.IsActorDeadOrUnconscious && this.IsVisible)
            {
                CameraControl.Instance.FocusOnObject(this.Actor.gameObject);

                if (PartyManager.IsControllablePartyMember(Actor.PartyMember))
                {
                    PartyManager.Instance.ExclusiveSelectPartyMember(Actor.PartyMember);
                }
            }
        }
        public void SetOverrideInitiative(float value)
        {
            m_turnStartedDelay = value;
        }
        public void SetPreview(bool preview)
        {
            m_isPreview = preview;
            // Resets the modifier, so a preview modifier must be set after calling this.
            m_previewInitativeMod = 0;
        }
        public override void OnStart()
        {
            base.OnStart();
            
            if (PartyManager.IsControllablePartyMember(Actor.PartyMember))
            {
                GameState.PlayerCharacter.CancelAction(Actor.gameObject);
            }
            
            // Captures the delay at turn start unless SetOverrideInitiative already set one; for a
            // preview this includes its modifier.
            if (float.IsNaN(m_turnStartedDelay))
            {
                m_turnStartedDelay = this.InitiativeDelay;
            }
            if (!this.SkipTurnStart)
            {
                // BeginTurn is sent before the ability list's late begin-turn step, and
                // SkipTurnStart skips both.
                Actor.SendMessage("BeginTurn", SendMessageOptions.DontRequireReceiver);
                AbilityList abl = Actor.GetComponent<AbilityList>();
                if (abl != null)
                    abl.BeginTurnLate();
            }

            TacticalModeManager.OnTurnStart.Trigger(Actor);

            // Only active party members get a preview of their next turn.
            if (PartyManager.Instance.IsActivePartyMember(Actor))
            {
                TacticalModeManager.Instance.CreateNextTurnPreview(Actor);
            }

        }

        public override IEnumerator OnEnd()
        {
            if (Actor != null)
            {
                StatusEffectManager actorEffectMan = Actor.CharacterStats == null ? null : Actor.CharacterStats.StatusEffectManager;
                // Recorded for SpinDownDuration, which returns 0.5 s for a controllable actor when
                // this is set.
                m_clearedEffect = (actorEffectMan != null && actorEffectMan.HasExpiredEffect);
                if (m_clearedEffect)
                {
                    yield return new CustomWaitForSeconds(0.75f); //wait for potion popup and main effect to vanish
                }
                
                if (!this.SkipTurnEnd)
                {
                    // The turn is passed without callback before EndTurn is sent; SkipTurnEnd
                    // skips both, while OnTurnEnd still fires.
                    Actor.PassTurnNoCallback();
                    Actor.SendMessage("EndTurn", SendMessageOptions.DontRequireReceiver);
                }
                TacticalModeManager.OnTurnEnd.Trigger(Actor);

                // de-select the actor on their turn end...but don't deselect the actor if there is multiple party members selected. 
                var selectedPartyMembers = PartyManager.Instance.GetSelectedPartyMembers();
                if (selectedPartyMembers.Count == 1 && PartyManager.Instance.IsSelectedPartyMember(Actor.PartyMember))
                    PartyManager.Instance.DeselectPartyMember(Actor.PartyMember);
            }

            // baseclass gets destroyed.
            yield return base.OnEnd();
        }
    }

    public class TacticalTurnLockedEvent : TacticalEvent
    {
        public TacticalTurnLockedEvent() :base(null)
        {

        }

        // This event had no visual impact so it should never show. (Fixes traps seeing TIC.Checking behaviors that would never resolve)
        public override bool IsVisible
        {
            get
            {
                return false;
            }
        }
    }

    public class TacticalEventComparer : IComparer<TacticalEvent>
    {
        public static readonly TacticalEventComparer Instance = new TacticalEventComparer();

        // Negative values mean x comes first (aka is less than) if you are sorting by Fastest to Slowest intiative. A negative value will also bump the effect as slow as possible as it gets set to max.)
        public int Compare(TacticalEvent x, TacticalEvent y)
        {
            // Lower delay goes first, so events reporting float.MaxValue go last.
            float xInitiative = x.InitiativeDelay;
            float yInitiative = y.InitiativeDelay;
            if (xInitiative != yInitiative)
            {
                return xInitiative.CompareTo(yInitiative); // lower value go first
            }

            if (y.ActorStats == null && x.ActorStats == null) // reaction events etc, sort by cast time
            {
                return x.InitiativeBias.CompareTo(y.InitiativeBias);
            }
            // On equal delay, an event without stats comes before one with stats.
            if (y.ActorStats == null)
                return 1;
            if (x.ActorStats == null)
                return -1;

            // E.g. with both at delay 2.0 and Dexterity 14 and 12, the actor with 14 goes first.
            int xDexterity = x.ActorStats.Dexterity;
            int yDexterity = y.ActorStats.Dexterity;
            if (xDexterity != yDexterity)
            {
                return yDexterity.CompareTo(xDexterity); // higher value go first
            }
            
            if (x.ActorStats != y.ActorStats) // if all else fails compare instance ID
            {
                return x.ActorStats.GetInstanceID().CompareTo(y.ActorStats.GetInstanceID()); // hopefully never compare a unique actor to itself, and is stable
            }

            return x.InitiativeBias.CompareTo(y.InitiativeBias); // compare by cast time (for effects on the same actor)
        }
    }
}
