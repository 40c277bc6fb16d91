namespace Game.AI
{
    /// <summary>
    /// An AIState that plays the potion consumption animation.
    /// </summary>
    public class ConsumePotionState : PlayAnimationHideState
    {
        private ActionParams m_actionParams;
        private ConsumeItemAction m_consumeItemAction;

        public ConsumePotionState()
        {
        }

        public override void Reset()
        {
            base.Reset();
            m_actionParams = null;
            m_consumeItemAction = null;
        }

        /// <summary>
        /// Get the animation type for the potion consumption animation.
        /// </summary>
        /// <returns>The animation type.</returns>
        protected override Game.GameData.AnimationType GetAnimationType()
        {
            return Game.GameData.AnimationType.Attack;
        }

        /// <summary>
        /// Gets the variation for the animation.
        /// </summary>
        /// <returns>The variation.</returns>
        protected override int GetVariation()
        {
            return m_consumeItemAction.AnimationVariation;
        }

        /// <summary>
        /// Gathers the necessary state components.
        /// </summary>
        public override void OnFirstUpdate()
        {
            m_actionParams = m_params as ActionParams;
            if(m_actionParams == null)
            {
                m_isStateFinished = true;
                return;
            }

            m_consumeItemAction = m_actionParams.CurrentAction as ConsumeItemAction;

            base.OnFirstUpdate();
        }

        /// <summary>
        /// Callback when the animation's hit frame is reached. Performs starting the
        /// cooldown on the AI controller and casts the ability that corresponds to the
        /// action's consumption (if one exists).
        /// </summary>
        protected override void OnHit()
        {
            if(m_consumeItemAction.IsAbilityTriggered)
            {
                return;
            }

            m_consumeItemAction.IsAbilityTriggered = true;

            AIController aiController = Owner.GetComponent<AIController>();
            if (aiController != null)
            {
                aiController.BeginCooldown(m_actionParams.CurrentAction.DecisionTreeID,
                    m_actionParams.CurrentAction.NodeID);
            }

            if (m_consumeItemAction.Ability != null)
            {
                m_consumeItemAction.Ability.CastImmediately (Owner);

                //the ability's attack is not a free action
                if (aiController != null &&
                    m_consumeItemAction.Ability.Attack != null &&
                    !m_consumeItemAction.Ability.Attack.IsFreeAction)
                    aiController.AvailableAction = false;
            }

            m_actionParams.CurrentAction.IsActionFinished = true;
            m_isStateFinished = true;

        }
    }
}
