using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Onyx;
using Game.GameData;
using Game.UI;
using System;
using UnityEngine.UI;

namespace Game {

    /// <summary>
    /// Represents a specific action one may take at a given moment during a ship duel.
    /// A whole bunch of stuff goes into every possible way to do things in the game, so
    /// this struct is a distinguishable 'key' we can use to evaluate the different ways 
    /// one can act during their turn.
    /// 
    /// This struct also encapsulates the parameters one would use to perform a ship duel
    /// action, so that it is possible to call ShipDuelState.IsActionValid(ShipDuelActionKey)
    /// and ShipDuelState.DoAction(ShipDuelActionKey) to determine whether a given action
    /// is legal or not, or simply do it.
    /// </summary>
    public struct ShipDuelActionKey : IEquatable<ShipDuelActionKey> {

        public ShipDuelActionType ActionType;
        
        public const int MaxCannonsPerSide = 5;

        public bool FireCannon0;
        public bool FireCannon1;
        public bool FireCannon2;
        public bool FireCannon3;
        public bool FireCannon4;

        public ShipDuelAmmoTypeGameData AmmoType;
        
        public List<ShipCrewReassignment> ReportAssignments;

        public string DebugTag;

        public ShipDuelActionKey(ShipDuelActionType actionType) {
            ActionType = actionType;

            FireCannon0 = false;
            FireCannon1 = false;
            FireCannon2 = false;
            FireCannon3 = false;
            FireCannon4 = false;

            AmmoType = null;

            ReportAssignments = null;

            DebugTag = string.Empty;
        }

        public ShipDuelActionKey(ShipDuelActionKey actionKey) {
            ActionType = actionKey.ActionType;

            FireCannon0 = actionKey.FireCannon0;
            FireCannon1 = actionKey.FireCannon1;
            FireCannon2 = actionKey.FireCannon2;
            FireCannon3 = actionKey.FireCannon3;
            FireCannon4 = actionKey.FireCannon4;

            AmmoType = actionKey.AmmoType;

            if (actionKey.ReportAssignments != null) {
                ReportAssignments = new List<ShipCrewReassignment>(actionKey.ReportAssignments);
            } else {
                ReportAssignments = null;
            }

            DebugTag = string.Empty;
        }

        public bool GetFireCannon(int index) {
            switch (index) {
                case 0:
                    return FireCannon0;
                case 1:
                    return FireCannon1;
                case 2:
                    return FireCannon2;
                case 3:
                    return FireCannon3;
                case 4:
                    return FireCannon4;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public void SetFireCannon(int index, bool state) {
            switch (index) {
                case 0:
                    FireCannon0 = state;
                    break;
                case 1:
                    FireCannon1 = state;
                    break;
                case 2:
                    FireCannon2 = state;
                    break;
                case 3:
                    FireCannon3 = state;
                    break;
                case 4:
                    FireCannon4 = state;
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Syncs the parameters in this action key to match the user-defined values
        /// in the ship status interface.
        /// </summary>
        public void SetFireCannonsFromUI(ShipUpgradeSlotType cannonSlot) {
            FireCannon0 = UIShipStatusManager.Instance.GetCannonEnabled(new ShipUpgradeSlotKey(cannonSlot, 0));
            FireCannon1 = UIShipStatusManager.Instance.GetCannonEnabled(new ShipUpgradeSlotKey(cannonSlot, 1));
            FireCannon2 = UIShipStatusManager.Instance.GetCannonEnabled(new ShipUpgradeSlotKey(cannonSlot, 2));
            FireCannon3 = UIShipStatusManager.Instance.GetCannonEnabled(new ShipUpgradeSlotKey(cannonSlot, 3));
            FireCannon4 = UIShipStatusManager.Instance.GetCannonEnabled(new ShipUpgradeSlotKey(cannonSlot, 4));
            AmmoType = UIShipStatusManager.Instance.GetAmmoType();
        }

        /// <summary>
        /// Gets the assignment for this crewmember, if one exists.
        /// </summary>
        public ShipCrewReassignment GetAssignment(ShipCrewMember crewMember) {
            if (ReportAssignments == null) {
                return ShipCrewReassignment.Invalid;
            }

            for (int assignmentIndex = 0, assignmentCount = ReportAssignments.Count; assignmentIndex < assignmentCount; assignmentIndex++) {
                if (ReportAssignments[assignmentIndex].CrewMember == crewMember) {
                    return ReportAssignments[assignmentIndex];
                }
            }

            return ShipCrewReassignment.Invalid;
        }

        /// <summary>
        /// Sets the assignment for this crewmember.
        /// </summary>
        public void SetAssignment(ShipCrewMember crewMember, ShipCrewReassignment assignment) {
            if (ReportAssignments == null) {
                ReportAssignments = new List<ShipCrewReassignment>();
            }

            for (int assignmentIndex = 0, assignmentCount = ReportAssignments.Count; assignmentIndex < assignmentCount; assignmentIndex++) {
                if (ReportAssignments[assignmentIndex].CrewMember == crewMember) {
                    ReportAssignments[assignmentIndex] = assignment;
                    return;
                }
            }

            ReportAssignments.Add(assignment);
        }

        /// <summary>
        /// Allows us to easily get a ShipDuelActionKey out of a ShipDuelActionType.
        /// </summary>
        public static implicit operator ShipDuelActionKey(ShipDuelActionType actionType) {
            return new ShipDuelActionKey(actionType);
        }

        public override string ToString() {
            return ActionType.ToString();
        }

        public bool Equals(ShipDuelActionKey other) {
            return
                ActionType == other.ActionType &&

                FireCannon0 == other.FireCannon0 &&
                FireCannon1 == other.FireCannon1 &&
                FireCannon2 == other.FireCannon2 &&
                FireCannon3 == other.FireCannon3 &&
                FireCannon4 == other.FireCannon4 &&

                AmmoType == other.AmmoType &&

                IListExtender.NullSafeSequenceEqualIgnoreOrder(ReportAssignments, other.ReportAssignments);
        }

        public override bool Equals(object obj) {
            return obj is ShipDuelActionKey && Equals((ShipDuelActionKey)obj);
        }

        public override int GetHashCode() {
            return
                ActionType.GetHashCode() +

                FireCannon0.GetHashCode() * 13 + 
                FireCannon1.GetHashCode() * 17 +
                FireCannon2.GetHashCode() * 19 +
                FireCannon3.GetHashCode() * 23 +
                FireCannon4.GetHashCode() * 29 +

                (AmmoType != null ? AmmoType.GetHashCode() : 0) * 31;
        }
        
        public static bool operator==(ShipDuelActionKey a, ShipDuelActionKey b) {
            return a.Equals(b);
        }

        public static bool operator!=(ShipDuelActionKey a, ShipDuelActionKey b) {
            return !a.Equals(b);
        }
    }

    public struct StateResultInfo {

        public ShipDuelActionKey ActionKey;
        public readonly float ExpectedValue;
        public readonly int TransposedStateIndex;

        public StateResultInfo(ShipDuelActionType actionType) : this(new ShipDuelActionKey(actionType), 0f) { }

        public StateResultInfo(ShipDuelActionKey action, float expectedValue) {
            ActionKey = action;
            ExpectedValue = expectedValue;
            TransposedStateIndex = -1;
        }

        public StateResultInfo(ShipDuelActionKey action, float expectedValue, int debugIndex) {
            ActionKey = action;
            ExpectedValue = expectedValue;
            TransposedStateIndex = debugIndex;
        }

        public bool IsDupe {
            get {
                return TransposedStateIndex > 0;
            }
        }
    }

    /// <summary>
    /// Represents a complete snapshot of the current shipduel state that is independent 
    /// from the display.
    /// </summary>
    public class ShipDuelState {

        public int RoundNumber { get; private set; }

        //!!! IMPORTANT: If you add anything to this class (or its internal state machines),
        //!!! make sure to copy that data in the Clone method below so it gets transferred
        //!!! to simulations properly.

        public ShipState Player { get; private set; }
        public ShipState Opponent { get; private set; }
        public ShipDuelParticipant WhoseTurn { get; private set; }
        public ShipDuelParticipant Advantage;
        private int m_distance;
        public bool CanFlee {
            get;
            set;
        }

        /// <summary>
        /// True if this instance of 'ship duel state' is for simulation and not the actual duel/graphical
        /// state.
        /// </summary>
        public bool IsSimulating;

        public ShipDuelState() {
            Player = new ShipState(this);
            Opponent = new ShipState(this);
        }

        public override bool Equals(object obj) {
            ShipDuelState compareState = obj as ShipDuelState;
            if (compareState != null) {
                return
                    compareState.RoundNumber == RoundNumber &&
                    compareState.Player.Equals(Player) &&
                    compareState.Opponent.Equals(Opponent) &&
                    compareState.WhoseTurn == WhoseTurn &&
                    compareState.m_distance == m_distance &&
                    compareState.Advantage == Advantage;
            }

            return false;
        }

        public override int GetHashCode() {
            return RoundNumber + Player.GetHashCode() * 13 + Opponent.GetHashCode() * 17 + ((int)WhoseTurn) * 19 + m_distance * 23 + ((int)Advantage) * 29;
        }

        public int Distance {
            get {
                return m_distance;
            }
            set {
                m_distance = Mathf.Max(0, value);

                if (!IsSimulating) {
                    GlobalAudioManager.Instance.SetParameter("ship_duel_distance", Mathf.Clamp01((float)m_distance / ShipDuelSettingsGameData.Instance.RetreatDistance));
                }
            }
        }

        /// <summary>
        /// True if this is the first turn of the round.
        /// </summary>
        public bool IsFirstTurnOfRound {
            get {
                return Player.TurnsTakenThisRound == 0 && Opponent.TurnsTakenThisRound == 0;
            }
        }

        /// <summary>
        /// True if this is the last turn of the round.
        /// </summary>
        public bool IsLastTurnOfRound {
            get {
                // This is the situation where the current participant has one turn remaining this round and the
                // OTHER participant has no turns remaining this round, which would mean this is the very last turn when
                // the round ends.
                return GetShip(WhoseTurn).TurnsRemainingThisRound == 1 && !(GetShip(NextTurnRaw).TurnsRemainingThisRound > 0);
            }
        }

        /// <summary>
        /// True if everyone's out of turns this round.
        /// </summary>
        public bool IsRoundOver {
            get {
                return GetShip(WhoseTurn).TurnsRemainingThisRound <= 0;
            }
        }

        public ShipDuelTurnKey CurrentTurn {
            get {
                return new ShipDuelTurnKey(WhoseTurn, RoundNumber, GetShip(WhoseTurn).TurnsTakenThisRound);
            }
        }

        public ShipDuelParticipant NextTurn {
            get {
                ShipDuelParticipant nextTurn = NextTurnRaw;

                if (GetShip(nextTurn).TurnsRemainingThisRound <= 0) {
                    return WhoseTurn;
                } else {
                    return nextTurn;
                }
            }
        }

        private ShipDuelParticipant NextTurnRaw {
            get {
                return (ShipDuelParticipant)(1 - (int)WhoseTurn);
            }
        }

        /// <summary>
        /// Restores the state to initial.
        /// </summary>
        public void Reset() {
            Player.Reset();
            Opponent.Reset();
            Distance = ShipDuelSettingsGameData.Instance.RetreatDistance;
            RoundNumber = 0;
            CanFlee = false;
        }

        public ShipDuelState Clone() {
            return Clone(false);
        }

        public ShipDuelState Clone(bool turnOnSimulate) {
            ShipDuelState stateCopy = ShipDuelManager.AllocateShipDuelState();
            stateCopy.IsSimulating = IsSimulating || turnOnSimulate;

            stateCopy.RoundNumber = RoundNumber;

            stateCopy.Player.Copy(Player);
            stateCopy.Opponent.Copy(Opponent);

            stateCopy.WhoseTurn = WhoseTurn;
            stateCopy.Distance = Distance;
            stateCopy.Advantage = Advantage;
            stateCopy.CanFlee = CanFlee;

            return stateCopy;
        }

        /// <summary>
        /// Generates an evaluation of the current game state so we can programmatically infer
        /// the utility of certain actions during the state being simulated.
        /// </summary>
        public float Evaluate() {
            float evaluation = 0;

            if (Player.HasUnappliedDamage || Opponent.HasUnappliedDamage) {
                Debug.LogError("Unapplied ShipDamageInfo in Evaluate! The AI may have incorrect information.");
            }

            ShipDuelAIWeights globalWeights = ShipDuelSettingsGameData.Instance.GlobalAIWeights;
            ShipDuelAIWeights opponentWeights = Opponent.Configuration.CaptainData.AIWeights;

            if (Player.IsDead) {
                // Evaluation is bad for the player if they die.
                evaluation += globalWeights.OpponentDeathWeight * opponentWeights.OpponentDeathWeight;
            } else {
                // Evaluation is good for the player if they deplete opponent's hull.
                evaluation -= Player.GetHullHealthRatio() * globalWeights.OpponentHullDamageWeight * opponentWeights.OpponentHullDamageWeight;

                // Evaluation is good for the player if they deplete opponent's sails.
                evaluation -= Player.GetSailHealthRatio() * globalWeights.OpponentSailDamageWeight * opponentWeights.OpponentSailDamageWeight;
            }

            if (Opponent.IsDead) {
                // Evaluation is bad for the player if the opponent dies.
                evaluation -= globalWeights.SelfDeathWeight * opponentWeights.SelfDeathWeight;
            } else {
                // Evaluation is bad for the player if opponent's hull is full.
                evaluation += Opponent.GetHullHealthRatio() * globalWeights.SelfHullDamageWeight * opponentWeights.SelfHullDamageWeight;

                // Evaluation is bad for the player if the opponent's sails are full.
                evaluation += Opponent.GetSailHealthRatio() * globalWeights.SelfSailDamageWeight * opponentWeights.SelfSailDamageWeight;
            }

            // Evaluation is bad for the player if opponent has healthy crew.
            evaluation -= Opponent.CurrentInjuredCrewRatio * globalWeights.SelfCrewDamageWeight * opponentWeights.SelfCrewDamageWeight;

            // Evaluation is good for the player if they injure crew.
            evaluation += Player.CurrentInjuredCrewRatio * globalWeights.OpponentCrewDamageWeight * opponentWeights.OpponentCrewDamageWeight;
            
            // Evaluation is bad for the player if they have a ton of bad effects running.
            evaluation -= Opponent.GetTotalEventRoundsRemaining() * globalWeights.SelfEventWeight * opponentWeights.SelfEventWeight;

            // Slight bias towards cannons that reload faster.
            evaluation -= 0.001f * Opponent.GetTotalCannonRemainingReloadTurns(CurrentTurn);

            if (!Player.IsDead && !Opponent.IsDead) {
                if (Distance > ShipDuelSettingsGameData.Instance.RetreatDistance) {
                    // Evaluation is good/bad based on hull health above the opponents.
                    float playerHull = Player.GetHullHealthRatio();
                    float opponentHull = Opponent.GetHullHealthRatio();

                    // Slight bias towards being able to get away on the same turn.
                    evaluation += (playerHull - opponentHull + globalWeights.RetreatSkew + opponentWeights.RetreatSkew) * globalWeights.RetreatWeight * opponentWeights.RetreatWeight;
                } else if (Distance <= 0) {
                    // Lots of bias towards boarding.
                    evaluation += globalWeights.BoardingWeight * opponentWeights.BoardingWeight;
                }
            }

            return evaluation;
        }

        /// <summary>
        /// Tests whether or not the current state is terminal - i.e. following this branch any further
        /// is stupid because the game has already had some big thing happen like a boarding or one of
        /// the ships being dead.
        /// </summary>
        /// <returns>True if the state is terminal, false otherwise.</returns>
        public bool IsTerminalState() {
            return Player.IsDead
                || Opponent.IsDead
                || Distance > ShipDuelSettingsGameData.Instance.RetreatDistance
                || Distance <= 0;
        }

        public ShipState GetShipToAct(ShipDuelParticipant participant) {
            if (participant != WhoseTurn) {
                throw new System.InvalidOperationException("It isn't '" + participant + "'s turn, but that ship attempted to take an action.");
            }

            return GetShip(participant);
        }

        /// <summary>
        /// Gets the ShipState corresponding to the game-provided ShipConfiguration from
        /// a destroyed ship.
        /// </summary>
        public ShipState GetShip(ShipConfiguration configuration) {
            if (Opponent.Configuration == configuration) {
                return Opponent;
            } else if (Player.Configuration == configuration) {
                return Player;
            }

            return null;
        }

        public ShipDuelParticipant FlattenParticipant(ShipDuelParticipant participant) {
            switch (participant) {
                case ShipDuelParticipant.Actor:
                    return WhoseTurn;
                case ShipDuelParticipant.NonActor:
                    return (ShipDuelParticipant)(1 - (int)WhoseTurn);
                default:
                    return participant;
            }
        }

        public ShipState GetShip(ShipDuelParticipant participant) {
            switch (FlattenParticipant(participant)) {
                case ShipDuelParticipant.Player:
                    return Player;
                case ShipDuelParticipant.Opponent:
                    return Opponent;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public ShipState GetOtherShip(ShipDuelParticipant participant) {
            switch (FlattenParticipant(participant)) {
                case ShipDuelParticipant.Player:
                    return Opponent;
                case ShipDuelParticipant.Opponent:
                    return Player;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public ShipDuelParticipant GetOtherParticipant(ShipDuelParticipant participant) {
            return (ShipDuelParticipant)(1 - (int)FlattenParticipant(participant));
        }

        public void AdvanceTurn() {
            AdvanceTurn(null);
        }

        /// <summary>
        /// Proceeds to the next turn in the ship duel.
        /// </summary>
        public void AdvanceTurn(ShipDuelParticipant? forcedAdvantage) {
            // Now that both ships have probably acted in response, finalize their queued actions
            // so that (for example) any bonus incoming or outgoing firepower is resolved.
            Player.FinalizeQueuedDamage();
            Opponent.FinalizeQueuedDamage();

            // End your turn.
            GetShip(WhoseTurn).TurnsTakenThisRound++;
            WhoseTurn = NextTurn;

            if (IsRoundOver) {
                // Next turn starts a round.
                NewRound(forcedAdvantage);
            } else {
                PlayAudioEvent(WhoseTurn, "ship_start_turn");
            }

            // Tell the new current ship to run any effects it might have pending
            // before the player can take any actions.
            GetShip(WhoseTurn).StartMyTurn();

            // Run any effects that should occur on a particular ship's turn,
            // regardless of whether or not the ship is the one who is 
            // taking an action this turn.
            Player.StartAnyTurn();
            Opponent.StartAnyTurn();
        }

        /// <summary>
        /// Starts the next round.
        /// </summary>
        public void NewRound(ShipDuelParticipant? forcedAdvantage) {
            // Let each ship do their "start new round" rolling and effects.
            Player.StartRound();
            Opponent.StartRound();

            // Increment the round number.
            RoundNumber++;

            // Roll advantage and assign it.
            if (forcedAdvantage.HasValue) {
                Advantage = forcedAdvantage.Value;
            } else {
                CalculateAdvantage();
            }

            WhoseTurn = Advantage;

            PlayAudioEvent(WhoseTurn, "ship_start_round");
        }

        /// <summary>
        /// Rolls advantage for each ship and assigns it to it's obvious owner.
        /// </summary>
        public void CalculateAdvantage() {
            Player.RollAdvantage();
            Opponent.RollAdvantage();

            StatBreakdown playerBreakdown = null;
            StatBreakdown opponentBreakdown = null;
            if (!IsSimulating) {
                playerBreakdown = new StatBreakdown(StringTableType.Gui, 3229);
                opponentBreakdown = new StatBreakdown(StringTableType.Gui, 3229);
            }

            int playerAdvantage = Player.GetAdvantageValue(playerBreakdown);
            int opponentAdvantage = Opponent.GetAdvantageValue(opponentBreakdown);

            if (playerAdvantage >= opponentAdvantage) {
                Advantage = ShipDuelParticipant.Player;
            } else {
                Advantage = ShipDuelParticipant.Opponent;
            }

            if (!IsSimulating && ShipDuelManager.LogRolls) {
                playerBreakdown.Total = playerAdvantage;
                opponentBreakdown.Total = opponentAdvantage;

                string playerStringReadout = IntUtils.ToStringObfuscate(playerAdvantage) + GuiStringTable.Format(1731, playerBreakdown.GetString(", ", true));
                string opponentStringReadout = IntUtils.ToStringObfuscate(opponentAdvantage) + GuiStringTable.Format(1731, opponentBreakdown.GetString(", ", true));
                string advantageString = Advantage + " Advantage";

                AddConsoleMessage(string.Format("{0}:\n {1} vs\n {2}", advantageString, playerStringReadout, opponentStringReadout));
            }
        }

        /// <summary>
        /// Gets the chance that the player wins advantage.
        /// </summary>
        public float GetPlayerWinsAdvantageChance() {
            int playerAdvantageBonus = Player.GetAdvantageBonus(null);
            int opponentAdvantageBonus = 50 + Opponent.GetAdvantageBonus(null);

            return Mathf.Clamp01(1 - ((opponentAdvantageBonus - playerAdvantageBonus) / 101.0f));
        }

        public bool IsCannonReady(ShipDuelParticipant participant, ShipUpgradeSlotKey slot) {
            return GetShip(participant).IsCannonReady(slot, CurrentTurn);
        }

        public void AddConsoleMessage(string message) {
            AddConsoleMessage(new ShipDuelLogMessage(message));
        }

        public void AddConsoleMessage(ShipDuelLogMessage message) {
            if (!IsSimulating) {
                ConsoleMessage newMessage = new ConsoleMessage(message.Text, null, ConsoleState.Both, Scripts.ConsoleNotifyColor);
                newMessage.UserData = message;

                Console.Instance.AddMessage(newMessage);
            }
        }

        public void PlayAudioEvent(ShipDuelParticipant participant, string eventName) {
            if (!IsSimulating) {
                ShipDuelManager.Instance.PlayAudioEvent(participant, eventName);
            }
        }

        public bool HasOngoingAction(ShipDuelParticipant participant) {
            ShipState actingShip = GetShip(participant);
            return actingShip.HasOngoingAction;
        }

        public bool HasOngoingAction(ShipDuelParticipant participant, ShipDuelActionType actionType) {
            ShipState actingShip = GetShip(participant);
            return actingShip.HasOngoingAction && actingShip.ImmediatePreviousAction == actionType;
        }

        public bool IsActionValid(ShipDuelParticipant participant, ShipDuelActionType action) {
            return WhoseTurn == participant && GetShip(participant).IsActionValid(action);
        }

        public ShipDuelActionResult DoAction(ShipDuelParticipant participant, ShipDuelActionKey action) {
            return GetShipToAct(participant).DoAction(action);
        }

        /// <summary>
        /// Generates the possible next game states returned from the specified action and participant.
        /// </summary>
        public IEnumerable<ShipDuelState> MinimaxDoAction(ShipDuelParticipant participant, ShipDuelActionKey action) {
            return GetShipToAct(participant).MinimaxDoAction(action);
        }
    }

    /// <summary>
    /// The combination of round and turn in a ship duel game...
    /// </summary>
    public struct ShipDuelTurnKey : IEquatable<ShipDuelTurnKey> {

        public ShipDuelParticipant Participant;
        public int Round;
        public int Turn;
        
        public ShipDuelTurnKey(ShipDuelParticipant participant, int round, int turn) {
            Participant = participant;
            Round = round;
            Turn = turn;
        }

        /// <summary>
        /// Adds on n turns to this key, keeping usage of rounds in mind.
        /// </summary>
        public ShipDuelTurnKey Advance(ShipState ownerState, int turn) {
            turn += Turn;
            return new ShipDuelTurnKey(Participant, Round + turn / ownerState.TurnsPerRound, turn % ownerState.TurnsPerRound);
        }

        public override bool Equals(object obj) {
            return obj is ShipDuelTurnKey && Equals((ShipDuelTurnKey)obj);
        }

        public override int GetHashCode() {
            return Round + (Turn * 123) + (Participant.GetHashCode() * 13);
        }

        public static bool operator <(ShipDuelTurnKey a, ShipDuelTurnKey b) {
            if (a.Round != b.Round) {
                return a.Round < b.Round;
            }

            return a.Turn < b.Turn;
        }

        public static bool operator >(ShipDuelTurnKey a, ShipDuelTurnKey b) {
            if (a.Round != b.Round) {
                return a.Round > b.Round;
            }

            return a.Turn > b.Turn;
        }

        public static bool operator <=(ShipDuelTurnKey a, ShipDuelTurnKey b) {
            if (a.Round != b.Round) {
                return a.Round <= b.Round;
            }

            return a.Turn <= b.Turn;
        }

        public static bool operator >=(ShipDuelTurnKey a, ShipDuelTurnKey b) {
            if (a.Round != b.Round) {
                return a.Round >= b.Round;
            }

            return a.Turn >= b.Turn;
        }

        public static bool operator ==(ShipDuelTurnKey a, ShipDuelTurnKey b) {
            return a.Equals(b);
        }

        public static bool operator !=(ShipDuelTurnKey a, ShipDuelTurnKey b) {
            return !(a.Equals(b));
        }

        public static int operator -(ShipDuelTurnKey a, ShipDuelTurnKey b) {
            // Timeline SHOULD be the same no matter the participant, so just use the singleton.
            return (a.Turn - b.Turn) + (a.Round - b.Round) * ShipDuelManager.Instance.CurrentState.GetShip(a.Participant).TurnsPerRound;
        }

        public override string ToString() {
            return "Participant " + Participant.ToString() + ", Round " + Round.ToString() + ", Turn " + Turn.ToString();
        }

        public bool Equals(ShipDuelTurnKey other) {
            return other.Participant == Participant && other.Round == Round && other.Turn == Turn;
        }
    }
}
