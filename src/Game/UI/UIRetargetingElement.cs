/*
 * Drives one on-screen marker that follows the target of a character's queued attack and lets the
 * player drag it to change that target. Each frame, the update reads the current action from the
 * character's AI behavior, chooses the object or position visuals, and draws the casting preview.
 * It then moves the marker along a short eased tween that is anchored to world space. NGUI press
 * and drag callbacks write the new target into the action, and a release restarts the tween toward
 * the action's actual target. The marker is dimmed unless its character is the only selected party
 * member.
 */
using System.Linq;
using Game.AI;

namespace Game.UI
{
    /// <summary>
    /// UI element that shows the current target of a character with a targeting component.
    /// </summary>
    public class UIRetargetingElement : Onyx.OnyxBehavior, ISelectAnObject<CharacterStats>
    {
        #region Serialized Fields
        [UnityEngine.SerializeField]
        private UISprite[] m_iconSprites;
        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("Parent object of visuals for world-position target. Disabled to hide the element.")]
        private UnityEngine.GameObject m_positionContentParent;
        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("Parent object of visuals for GameObject target. Disabled to hide the element.")]
        private UnityEngine.GameObject m_objectContentParent;
        #endregion

        #region Private Fields
        private UIAnchorToWorld m_anchor;
        private UIWidget[] m_widgets;
        /// <summary>
        /// Holds each widget's alpha as authored, captured once so that SetAlpha scales from these
        /// values instead of compounding. A widget authored at 0.8 shows at 0.4 when the alpha is
        /// 0.5.
        /// </summary>
        private float[] m_widgetBaseAlpha;

        private CharacterStats m_selectedObject;
        private AIController m_selectedAiController;

        /// <summary>
        /// Holds the mouse world point and the target position captured at press. A position drag
        /// moves the target by the mouse's offset from this point.
        /// </summary>
        private UnityEngine.Vector3 m_originalMouseWorld;
        private UnityEngine.Vector3 m_originalTargetPosition;
        private bool m_dragging;
        /// <summary>
        /// Set while a position drag is clamped or cannot be committed; it makes the update draw
        /// the attack range.
        /// </summary>
        private bool m_draggingOutOfRange;
        /// <summary>
        /// Holds the object the marker last tweened onto during an object drag, so the tween
        /// restarts only when the hovered object changes.
        /// </summary>
        private UnityEngine.GameObject m_lastHoveredGameObject;
        private bool m_hovered;

        private UnityEngine.Vector3 m_tweenFrom;
        private UnityEngine.Vector3 m_tweenTo;
        /// <summary>
        /// Counts seconds since the tween last restarted. It advances with unscaled time, so the
        /// marker still moves while game time is slowed or paused.
        /// </summary>
        private float m_tweenTimer;
        private const float TweenDuration = 0.15f;
        #endregion

        #region Properties
        public CharacterStats SelectedObject
        {
            get { return m_selectedObject; }
            set
            {
                // The controller lookup and the change event run only when a different character
                // is assigned.
                if (m_selectedObject != value)
                {
                    m_selectedObject = value;
                    m_selectedAiController = ComponentUtils.GetComponent<AIController>(m_selectedObject);
                    OnSelectedObjectChanged.Trigger();
                }
            }
        }

        public Onyx.OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }

        private Onyx.OnyxEvent m_onSelectedObjectChanged = new Onyx.OnyxEvent();
        #endregion

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_widgets = GetComponentsInChildren<UIWidget>(true);
            m_widgetBaseAlpha = m_widgets.Select(widget => widget.alpha).ToArray();

            m_anchor = ResourceManager.GetOrAddComponent<UIAnchorToWorld>(gameObject);

            // Both content parents get the same drag and hover handlers. Only the press handler
            // differs, because only a position press needs the drag origin recorded.
            var eventListenerPosition = ResourceManager.GetOrAddComponent<UIEventListener>(m_positionContentParent);
            eventListenerPosition.onPress += OnPressPosition;
            eventListenerPosition.onDrag += OnDrag;
            eventListenerPosition.onHover += OnHover;

            var eventListenerObject = ResourceManager.GetOrAddComponent<UIEventListener>(m_objectContentParent);
            eventListenerObject.onPress += OnPressObject;
            eventListenerObject.onDrag += OnDrag;
            eventListenerObject.onHover += OnHover;
        }

        protected override void OnyxDestroy()
        {
            // Handlers are removed only from listeners that still exist, so destruction after the
            // content objects are gone does not fail.
            var eventListenerPosition = ComponentUtils.GetComponent<UIEventListener>(m_positionContentParent);
            if (eventListenerPosition)
            {
                eventListenerPosition.onPress -= OnPressPosition;
                eventListenerPosition.onDrag -= OnDrag;
                eventListenerPosition.onHover -= OnHover;
            }

            var eventListenerObject = ComponentUtils.GetComponent<UIEventListener>(m_objectContentParent);
            if (eventListenerObject)
            {
                eventListenerObject.onPress -= OnPressObject;
                eventListenerObject.onDrag -= OnDrag;
                eventListenerObject.onHover -= OnHover;
            }

            base.OnyxDestroy();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // The element counts as selected only when its character is the one and only selected
            // party member. With two members selected, both markers use the unselected alpha.
            bool isSelected = PartyManager.Instance.IsSelectedPartyMember(ComponentUtils.GetGameObject(m_selectedObject)) && PartyManager.Instance.GetSelectedPartyMembers().Count == 1;

            m_tweenTimer += UnityEngine.Time.unscaledDeltaTime;

            if (m_selectedAiController)
            {
                Action currentAction = GetAction();
                if (currentAction != null)
                {
                    if (m_draggingOutOfRange)
                    {
                        GUICastingManager.Instance.DrawAttackRange(currentAction.Attack, m_selectedAiController.gameObject);
                    }

                    // The second argument decides only whether the casting preview is drawn. A
                    // false result, for attacks with no ability origin or with a forced target,
                    // hides both visuals.
                    if (UpdateAttack(currentAction, isSelected || m_hovered))
                    {
                        if (currentAction.Attack.AttackData.RequiresHitObject)
                        {
                            m_positionContentParent.SetActive(false);
                            m_objectContentParent.SetActive(true);
                        }
                        else
                        {
                            m_positionContentParent.SetActive(true);
                            m_objectContentParent.SetActive(false);
                        }

                        // Outside a drag, the tween endpoint tracks the live target without
                        // restarting, so a moving target is followed smoothly.
                        if (!m_dragging)
                        {
                            RetargetTween(ActualWorldPosition);
                        }
                    }
                    else
                    {
                        m_positionContentParent.SetActive(false);
                        m_objectContentParent.SetActive(false);
                    }
                }
                else
                {
                    m_positionContentParent.SetActive(false);
                    m_objectContentParent.SetActive(false);
                }
            }

            // The anchor is updated even when no AI controller is set, which leaves the marker at
            // its last tween position.
            m_anchor.AnchorPosition = TweenWorldPosition;
            SetAlpha(isSelected ? 1.0f : Onyx.SingletonBehavior<UIRetargetingManager>.Instance.UnselectedAlpha);
        }

        private void OnPressPosition(UnityEngine.GameObject sender, bool state)
        {
            m_originalMouseWorld = GameInput.WorldMousePosition;
            // The drag origin is recorded at press so that OnDrag can move the target by the
            // mouse's travel instead of snapping it to the cursor.
            Action currentAction = GetAction();
            if (currentAction != null)
            {
                m_originalTargetPosition = currentAction.GetTargetPosition();
            }

            if (!state)
            {
                Drop();
            }
        }

        private void OnPressObject(UnityEngine.GameObject sender, bool state)
        {
            if (!state)
            {
                Drop();
            }
        }

        private void Drop()
        {
            m_dragging = false;
            m_draggingOutOfRange = false;
            // Tweens from where the marker is drawn now to the action's real target, so a rejected
            // or clamped drag visibly returns to the committed target.
            StartTween(TweenWorldPosition, ActualWorldPosition);
        }

        private void OnDrag(UnityEngine.GameObject sender, UnityEngine.Vector2 delta)
        {
            // True on the first drag event after a press, which forces a fresh tween even if the
            // hovered object has not changed.
            bool refreshLeftOver = !m_dragging;
            m_dragging = true;

            Action currentAction = GetAction();
            if (currentAction != null)
            {
                var attack = currentAction.Attack;
                if (attack.AttackData.RequiresHitObject)
                {
                    // An object becomes the new target only if the attack accepts it and it is in
                    // range. The marker tweens onto it once for each newly hovered object.
                    if (GameCursor.ObjectUnderCursor && attack.IsValidTarget(GameCursor.ObjectUnderCursor) && attack.IsInRange(GameCursor.CharacterUnderCursor))
                    {
                        currentAction.SetTarget(GameCursor.ObjectUnderCursor, true);
                        if (GameCursor.ObjectUnderCursor != m_lastHoveredGameObject || refreshLeftOver)
                        {
                            StartTween(TweenWorldPosition, GameCursor.ObjectUnderCursor.transform.position);
                            m_lastHoveredGameObject = GameCursor.ObjectUnderCursor;
                        }
                    }
                    else if (m_lastHoveredGameObject != null || refreshLeftOver)
                    {
                        StartTween(TweenWorldPosition, GameCursor.WorldPickPosition);
                        m_lastHoveredGameObject = null;
                    }
                    else
                    {
                        RetargetTween(GameCursor.WorldPickPosition);
                    }
                }
                else
                {
                    // Applies the mouse's travel since the press to the original target. For
                    // example, a target at (10,0,0), a press at (12,0,0) and the mouse now at
                    // (15,0,2) give (13,0,2).
                    var newTargetPosition = m_originalTargetPosition + GameInput.WorldMousePosition - m_originalMouseWorld;
                    var toNew = newTargetPosition - m_selectedAiController.transform.position;
                    float attackRange = attack.TotalAttackDistance;
                    // Squared lengths avoid a square root. With the character at the origin, a
                    // range of 5 and a new point at (6,0,8), the distance of 10 is out of range,
                    // so the point is clamped to (3,0,4).
                    m_draggingOutOfRange = toNew.sqrMagnitude >= attackRange * attackRange;
                    if (m_draggingOutOfRange)
                    {
                        newTargetPosition = m_selectedAiController.transform.position + toNew.normalized * attackRange;
                    }

                    RetargetTween(newTargetPosition);

                    // The marker always moves, but the action's target changes only when range,
                    // line of sight and cast position all pass. Failing range or sight also shows
                    // the attack range.
                    if (attack.IsInRange(newTargetPosition) && GameUtilities.LineofSight(attack.Owner.transform.position, newTargetPosition))
                    {
                        if (Player.IsValidCastPosition(attack, m_selectedAiController.gameObject, newTargetPosition))
                        {
                            currentAction.SetTargetPosition(newTargetPosition, true);
                        }
                    }
                    else
                    {
                        m_draggingOutOfRange = true;
                    }
                }
            }
        }

        private void OnHover(UnityEngine.GameObject sender, bool over)
        {
            m_hovered = over;
        }

        #region Actions

        private Action GetAction()
        {
            // Only the attack intro and combat wait states carry a retargetable action. Any other
            // state, no behavior or no controller gives null, which hides the marker.
            if (m_selectedAiController)
            {
                var behavior = m_selectedAiController.BehaviorStack.CurrentBehavior;
                if (behavior != null)
                {
                    if (behavior.CurrentState is AttackIntroState)
                    {
                        return ((AttackIntroState)behavior.CurrentState).Params.CurrentAction;
                    }
                    if (behavior.CurrentState is CombatWaitState)
                    {
                        return ((CombatWaitState)behavior.CurrentState).Params.CurrentAction;
                    }
                }
            }
            return null;
        }
        #endregion

        private void StartTween(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
        {
            m_tweenFrom = from;
            m_tweenTo = to;
            // Resetting the timer restarts the ease from the new start point.
            m_tweenTimer = 0;
        }

        private void RetargetTween(UnityEngine.Vector3 to)
        {
            // Only the endpoint changes and the elapsed time is kept, so the motion continues at
            // its current progress instead of restarting the ease.
            m_tweenTo = to;
        }

        /// <summary>
        /// Eases from m_tweenFrom to m_tweenTo over TweenDuration. At 0.075 seconds the ratio
        /// passed to the ease is 0.5.
        /// </summary>
        private UnityEngine.Vector3 TweenWorldPosition => m_tweenFrom + (m_tweenTo - m_tweenFrom) * Onyx.Math.EaseInOutQuad(m_tweenTimer / TweenDuration);

        private UnityEngine.Vector3 ActualWorldPosition
        {
            get
            {
                var currentAction = GetAction();
                if (currentAction != null)
                {
                    // An object target takes priority over a stored position. With no action, the
                    // result is the world origin.
                    if (currentAction.GetTarget())
                    {
                        return currentAction.GetTarget().transform.position;
                    }
                    else
                    {
                        return currentAction.GetTargetPosition();
                    }
                }
                return UnityEngine.Vector3.zero;
            }
        }

        private bool UpdateAttack(Action currentAction, bool isActive)
        {
            var attack = currentAction.Attack;
            // The casting preview is drawn only when the element is active and the in-game HUD
            // flag is visible. The icon is refreshed on every call from the circle-clipped version
            // of the attack's atlas.
            if (attack != null && attack.AbilityOrigin != null && !attack.HasForcedTarget)
            {
                if (isActive && InGameHUD.Instance.GetHudFlagVisible(HUDVisibleFlags.InGameUI))
                {
                    GUICastingManager.Instance.DrawCastingForAbility(attack.AbilityOrigin, currentAction.GetTargetPosition(), GUICastingManager.AlphaScheme.Retargeting);
                }

                var spriteIcon = attack.GetSpriteIcon();
                var spriteKey = new SpriteKey(UIAtlasManager.Instance.GetCircleClippedAtlas(spriteIcon.Atlas), spriteIcon.SpriteName);
                for (int i = 0; i < m_iconSprites.Length; ++i)
                {
                    InGameHUD.SetWidgetIcon(null, m_iconSprites[i], spriteKey);
                }
                return true;
            }
            return false;
        }

        private void SetAlpha(float alpha)
        {
            for (int i = 0; i < m_widgets.Length; ++i)
            {
                m_widgets[i].alpha = alpha * m_widgetBaseAlpha[i];
            }
        }
    }
}
