/*
 * Draws one turn slot in a ship duel action history row, showing either the events scheduled for
 * that turn or the action taken on it. The parent populator assigns the slot's turn key through
 * Set or SetBoth. The slot then redraws itself from duel manager events (action taken, turn start,
 * round start) and from hovering over conversation responses. Hide rebuilds the frame, icon and
 * tooltip from the ship's events on the turn, and Show draws an action result, either committed or
 * as a translucent preview. m_isFilled is the shared state: it stops previews from overwriting a
 * committed result and stops HidePreview from clearing one.
 */
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.UI
{
    /// <summary>
    /// Manages a widget that fills in based on any result of a ship duel action taken, for use by a
    /// <see cref="UIShipDuelActionHistoryPopulator"/>.
    /// </summary>
    public class UIShipDuelActionHistoryItem : OnyxBehavior
    {
        #region Properties

        [UnityEngine.SerializeField]
        private UISprite m_icon = null;

        [UnityEngine.SerializeField]
        private UISprite m_background = null;

        [UnityEngine.SerializeField]
        private UISprite m_ongoingArrow = null;

        [UnityEngine.SerializeField]
        private TMPro.TMP_Text m_ongoingTurnsLabel = null;

        #endregion // Properties

        #region Fields

        /// <summary>
        /// Frame sprites copied onto m_background. PastFrameSprite is used after a committed Show,
        /// ActiveFrameSprite when this slot is the current turn, FutureFrameManySprite when AnyX(2)
        /// holds for the turn's events, and FutureFrameSprite otherwise.
        /// </summary>
        public SpriteKey PastFrameSprite = new SpriteKey(AtlasType.Ship, string.Empty);
        public SpriteKey ActiveFrameSprite = new SpriteKey(AtlasType.Ship, string.Empty);
        public SpriteKey FutureFrameSprite = new SpriteKey(AtlasType.Ship, string.Empty);
        public SpriteKey FutureFrameManySprite = new SpriteKey(AtlasType.Ship, string.Empty);

        /// <summary>
        /// Set by SetBoth. It makes the slot accept actions from either participant, treat either
        /// side's current turn as active, and mirror its background by advantage instead of by its
        /// own participant.
        /// </summary>
        private bool m_useBoth = false;
        private ShipDuelTurnKey m_turn;
        /// <summary>
        /// Last result passed to Show; it is only handed to the tooltip trigger.
        /// </summary>
        private ShipDuelActionResult m_result;
        /// <summary>
        /// True only after a non-preview Show; Hide resets it to false.
        /// </summary>
        private bool m_isFilled = false;
        private UIShipDuelActionHistoryPopulator m_parent = null;
        private UITooltipContentTrigger m_iconTooltipTrigger = null;

        /// <summary>
        /// Signatures are built once by reflection over three Scripts methods, then matched against
        /// the scripts on hovered flow chart nodes in OnResponseHovered.
        /// </summary>
        private static readonly string s_shipActionSignature = ScriptManager.ConvertMethodInfoToString(typeof(Scripts).GetMethod("PlayerShipAction"));
        private static readonly string s_shipActionFireCannonsSignature = ScriptManager.ConvertMethodInfoToString(typeof(Scripts).GetMethod("PlayerShipActionFireCannons"));
        private static readonly string s_shipActionReportSignature = ScriptManager.ConvertMethodInfoToString(typeof(Scripts).GetMethod("PlayerShipActionReport"));

        #endregion

        #region Unity / Init

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // The parent must be found before Hide runs below, because Hide reads
            // m_parent.Participant.
            m_parent = GetComponentInParent<UIShipDuelActionHistoryPopulator>();

            SingletonBehavior<ShipDuelManager>.Instance.OnActionTaken.Subscribe(OnActionTaken);
            SingletonBehavior<ShipDuelManager>.Instance.OnTurnStart.Subscribe(OnTurnStart);
            SingletonBehavior<ShipDuelManager>.Instance.OnRoundStart.Subscribe(OnRoundStart);
            UIConversationResponses.OnAnyResponseHovered.Subscribe(OnResponseHovered);

            // The tooltip trigger is added if the object has none, so Hide and Show can set its
            // content.
            m_iconTooltipTrigger = gameObject.GetOrAddComponent<UITooltipContentTrigger>();

            Hide();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            // Unsubscribing is skipped when the manager instance is missing or already destroyed
            // at teardown.
            if (SingletonBehavior<ShipDuelManager>.Instance)
            {
                SingletonBehavior<ShipDuelManager>.Instance.OnActionTaken.UnsubscribeSafe(OnActionTaken);
                SingletonBehavior<ShipDuelManager>.Instance.OnTurnStart.UnsubscribeSafe(OnTurnStart);
                SingletonBehavior<ShipDuelManager>.Instance.OnRoundStart.UnsubscribeSafe(OnRoundStart);
            }

            UIConversationResponses.OnAnyResponseHovered.UnsubscribeSafe(OnResponseHovered);
        }

        /// <summary>
        /// Set only stores the key and draws nothing; the slot redraws on its next event. The slot
        /// follows only m_turn.Participant.
        /// </summary>
        public void Set(ShipDuelTurnKey turn)
        {
            m_useBoth = false;
            m_turn = turn;
        }

        public void SetBoth(ShipDuelTurnKey turn)
        {
            m_useBoth = true;
            m_turn = turn;
        }

        #endregion // Unity / Init

        #region Events

        /// <summary>
        /// A slot later than the turn that is starting is fully reset from events. Otherwise only
        /// an unfilled slot is reset. Example: when turn 2 starts, slot 3 runs Hide and slot 1
        /// keeps its committed action through HidePreview.
        /// </summary>
        private void OnTurnStart(ShipDuelParticipant participant, ShipDuelTurnKey turn)
        {
            if (m_turn.Turn > turn.Turn)
            {
                Hide();
            }
            else
            {
                HidePreview();
            }
        }

        private void OnRoundStart(int roundNumber)
        {
            // Keeps the participant and turn index but moves the key to the new round, so the same
            // slots are reused each round.
            m_turn = new ShipDuelTurnKey(m_turn.Participant, roundNumber, m_turn.Turn);
            Hide();

            if (m_useBoth)
            {
                // The sign of the x scale mirrors the background. Abs(x) times 1 faces the player
                // side and times -1 faces the opponent. Example: x of -1.2 becomes 1.2 when the
                // advantage is not the opponent's.
                m_background.transform.localScale = new UnityEngine.Vector3(UnityEngine.Mathf.Abs(m_background.transform.localScale.x) * (SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Advantage != ShipDuelParticipant.Opponent ? 1 : -1), m_background.transform.localScale.y, m_background.transform.localScale.z);
            }
            else
            {
                m_background.transform.localScale = new UnityEngine.Vector3(UnityEngine.Mathf.Abs(m_background.transform.localScale.x) * (m_turn.Participant != ShipDuelParticipant.Opponent ? 1 : -1), m_background.transform.localScale.y, m_background.transform.localScale.z);
            }
        }

        private void OnActionTaken(ShipDuelParticipant participant, int turn, ShipDuelActionResult action)
        {
            // Only the turn index is compared, not the round. A match commits the action to this
            // slot.
            if ((participant == m_turn.Participant || m_useBoth) && (turn == m_turn.Turn))
            {
                Show(action, false);
            }
            else if (m_turn.Turn > turn)
            {
                Hide();
            }
            else
            {
                HidePreview();
            }
        }

        private void OnResponseHovered (FlowChartNode node, bool over)
        {
            // Leaving a response removes any preview; committed slots are unaffected.
            if (!over)
            {
                HidePreview();
                return;
            }

            if (node == null) {
                return;
            }

            // The participant is fixed to Player, so only a populator for Player passes the check
            // below and shows previews.
            ShipDuelParticipant participant = ShipDuelParticipant.Player;
            GameData.ShipDuelActionType action = GameData.ShipDuelActionType.None;
            if (node.HasScript(s_shipActionSignature)) {
                ScriptCall call = Onyx.FlowChartNodeExtender.GetFirstOnEnterScriptOfType(node, s_shipActionSignature);
                // The first parameter of the node's first on-enter PlayerShipAction script is
                // parsed as an enum member name; Enum.Parse throws on an unknown name.
                action = (GameData.ShipDuelActionType)Enum.Parse(typeof(GameData.ShipDuelActionType), call.Data.Parameters[0]);
            } else if (node.HasScript(s_shipActionFireCannonsSignature)) {
                action = GameData.ShipDuelActionType.FireCannons;
            } else if (node.HasScript(s_shipActionReportSignature)) {
                action = GameData.ShipDuelActionType.Report;
            }

            if (participant == m_parent.Participant && action != GameData.ShipDuelActionType.None) {
                ShipDuelActionResult result = new ShipDuelActionResult(action);

                // Turn offset of this slot from the current turn, as defined by the key type's
                // subtraction.
                int relativeTurn = m_turn - SingletonBehavior<ShipDuelManager>.Instance.CurrentState.CurrentTurn;
                ShipState state = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(m_parent.Participant);
                int duration = state.ShipType.GetActionData(result.ActionType).Duration;
                // A preview covers only slots the action's duration reaches. Example: with
                // duration 3, offsets 0, 1 and 2 show RemainingTurns of 2, 1 and 0, and offset 3
                // shows nothing.
                if (relativeTurn >= 0 && relativeTurn < duration) {
                    result.RemainingTurns = duration - relativeTurn - 1;

                    Show(result, true);
                }
            }
        }

        #endregion // Events

        /// <summary>
        /// Only unfilled slots are reset, so committed actions survive hover-out and turn changes.
        /// </summary>
        private void HidePreview()
        {
            if (!m_isFilled)
            {
                Hide();
            }
        }
        
        /// <summary>
        /// Rebuilds the slot from the events scheduled on the ship for m_turn, and clears the
        /// committed state, the arrow and the turns label.
        /// </summary>
        private void Hide()
        {
            m_isFilled = false;

            ShipState ship = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(m_turn.Participant);
            IEnumerable<ShipState.IEvent> events = ship.GetEventsOnTurn(m_turn);

            m_ongoingArrow.enabled = false;
            m_ongoingTurnsLabel.text = string.Empty;

            if (m_iconTooltipTrigger != null)
            {
                if (events.Any())
                {
                    // The tooltip shows the turn's events when there are any, and is cleared
                    // otherwise.
                    m_iconTooltipTrigger.SetTooltipContent(m_turn);
                }
                else
                {
                    m_iconTooltipTrigger.SetTooltipContent(null);
                }
            }

            ShipDuelTurnKey currentTurn = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.CurrentTurn;
            // The slot is active when the current turn's index matches and its participant is the
            // populator's (or either side with m_useBoth).
            if ((m_parent.Participant == currentTurn.Participant || m_useBoth) && (currentTurn.Turn == m_turn.Turn))
            {
                ActiveFrameSprite.CopyDataToSprite(m_background);
                m_background.MakePixelPerfect();
            }
            else
            {
                if (events.AnyX(2))
                {
                    FutureFrameManySprite.CopyDataToSprite(m_background);
                    m_background.MakePixelPerfect();
                }
                else
                {
                    FutureFrameSprite.CopyDataToSprite(m_background);
                    m_background.MakePixelPerfect();
                }
            }

            if (m_icon != null)
            {
                // If the events share at most one distinct icon, the first event's icon is shown,
                // or the icon is made invisible when there are no events. Mixed icons show the
                // generic "more" sprite from the ship atlas.
                if (events.Select(IIconUtility.GetSpriteIconLambda).Distinct().CountNoMoreThan(1))
                {
                    var first = events.FirstOrDefault();
                    if (first != null)
                    {
                        first.GetSpriteIcon().CopyDataToSprite(m_icon);
                        m_icon.MakePixelPerfect();
                        m_icon.alpha = 1;
                    }
                    else
                    {
                        m_icon.alpha = 0;
                    }
                }
                else
                {
                    m_icon.atlas = SingletonBehavior<UIAtlasManager>.Instance.Ship;
                    m_icon.spriteName = "ship_events_more";
                    m_icon.MakePixelPerfect();
                    m_icon.alpha = 1;
                }
            }
        }

        private void Show(ShipDuelActionResult action, bool isPreview)
        {
            // A preview never replaces a committed result.
            if (isPreview && m_isFilled)
            {
                return;
            }

            m_isFilled = !isPreview;
            m_result = action;

            if (m_iconTooltipTrigger != null)
            {
                m_iconTooltipTrigger.SetTooltipContent(m_result);
            }

            if (m_icon != null)
            {
                var iconSprite = m_result.GetSpriteIcon();
                iconSprite.CopyDataToSprite(m_icon);
                m_icon.MakePixelPerfect();
                m_icon.alpha = 1;
            }

            // Previews are drawn at 0.55 alpha and committed results at full alpha.
            float alpha = isPreview ? 0.55f: 1.0f;
            bool isCloned = m_parent.IsCloneLast(gameObject);

            m_icon.alpha = alpha;

            // The parent's last clone uses the continued arrow and shows the remaining turn count.
            // Other clones use the connector arrow with an empty label. The arrow appears only
            // while RemainingTurns is above zero.
            m_ongoingArrow.spriteName = !isCloned ? "action_turnConnector" : "action_turnContinued";
            m_ongoingArrow.enabled = action.RemainingTurns > 0;
            m_ongoingArrow.alpha = alpha;

            m_ongoingTurnsLabel.text = !isCloned || action.RemainingTurns <= 0 ? string.Empty : TextUtils.NumberBonus(action.RemainingTurns);
            m_ongoingTurnsLabel.alpha = alpha;

            // Only a committed action changes the frame; a preview keeps the frame Hide chose.
            if(!isPreview)
            {
                PastFrameSprite.CopyDataToSprite(m_background);
                m_background.MakePixelPerfect();
            }
        }

        /// <summary>
        /// Maps each action type to its sprite in the game system icons atlas. Any type not listed,
        /// such as None, gets SpriteKey.Empty.
        /// </summary>
        public static SpriteKey GetSprite(GameData.ShipDuelActionType action)
        {
            switch (action)
            {
                case (GameData.ShipDuelActionType.FireCannons):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_fire");
                    }
                case (GameData.ShipDuelActionType.Hold):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_hold");
                    }
                case (GameData.ShipDuelActionType.Report):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_report");
                    }
                case (GameData.ShipDuelActionType.SailFull):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_full_sail");
                    }
                case (GameData.ShipDuelActionType.SailHalf):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_half_sail");
                    }
                case (GameData.ShipDuelActionType.Board):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_board");
                    }
                case (GameData.ShipDuelActionType.TurnPort):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_left");
                    }
                case (GameData.ShipDuelActionType.TurnStarboard):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_right");
                    }
                case (GameData.ShipDuelActionType.TurnReverse):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_reverse");
                    }
                case (GameData.ShipDuelActionType.BraceForImpact):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_brace");
                    }
                case (GameData.ShipDuelActionType.Flee):
                    {
                        return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "action_flee");
                    }
            }

            return SpriteKey.Empty;
        }

        /// <summary>
        /// Looks up each action type's localized name in the GUI string table. Types not listed
        /// return a fixed placeholder text.
        /// </summary>
        public static string GetDisplayName(GameData.ShipDuelActionType action)
        {
            switch (action)
            {
                case (GameData.ShipDuelActionType.FireCannons):
                    {
                        return GuiStringTable.GetText(3597);
                    }
                case (GameData.ShipDuelActionType.Hold):
                    {
                        return GuiStringTable.GetText(3751);
                    }
                case (GameData.ShipDuelActionType.Report):
                    {
                        return GuiStringTable.GetText(3752);
                    }
                case (GameData.ShipDuelActionType.SailFull):
                    {
                        return GuiStringTable.GetText(3753);
                    }
                case (GameData.ShipDuelActionType.SailHalf):
                    {
                        return GuiStringTable.GetText(3754);
                    }
                case (GameData.ShipDuelActionType.Board):
                    {
                        return GuiStringTable.GetText(3838);
                    }
                case (GameData.ShipDuelActionType.TurnPort):
                    {
                        return GuiStringTable.GetText(3755);
                    }
                case (GameData.ShipDuelActionType.TurnStarboard):
                    {
                        return GuiStringTable.GetText(3756);
                    }
                case (GameData.ShipDuelActionType.TurnReverse):
                    {
                        return GuiStringTable.GetText(3757);
                    }
                case (GameData.ShipDuelActionType.BraceForImpact):
                    {
                        return GuiStringTable.GetText(4624);
                    }
                case (GameData.ShipDuelActionType.Flee):
                    {
                        return GuiStringTable.GetText(5296);
                    }
            }

            return "*Unsupported Action*";
        }
    } // UIShipDuelActionHistoryItem
}
