namespace Game.AI
{
    public class EmergeLurkState : Onyx.AIState
    {
        private int m_minimumStateFrames = 3;

        protected AnimationController m_animController = null;
        private float m_minimumStateDuration = 0;
        private bool m_hasAlphaHidden = false;
        private bool m_isReadyToEmerge = false;

        private EmergeController m_emergeController = null;
        private AIController m_aiController = null;

        public EmergeLurkState()
        {
        }

        public override bool BlockPathing
        {
            get
            {
                return false;
            }
        }

        public override void Reset()
        {
            base.Reset();
            m_animController = null;
            m_minimumStateDuration = 0f;
            m_minimumStateFrames = 3;
            m_hasAlphaHidden = false;

            m_isReadyToEmerge = false;

            m_emergeController = null;
        }

        public override void OnEnter()
        {
            ScriptEvent scriptEvent = Owner.GetComponent<ScriptEvent>();
            if (scriptEvent != null)
            {
                scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnEmergeLurk);
            }

            m_animController = Owner.GetComponent<AnimationController>();
            m_animController.EmergeIndex = ((EmergeParams)m_params).AnimVariation;

            m_emergeController = Owner.GetComponent<EmergeController>();

            m_aiController = Owner.GetComponent<AIController>();

            SetIsActive(Owner, false);

            AlphaControl alphaControl = Owner.GetComponent<AlphaControl>();
            if (alphaControl != null)
            {
                m_hasAlphaHidden = true;
                alphaControl.Hide();
            }
            base.OnEnter();
        }

        public override void OnTimeElapsed(float deltaTime)
        {
            base.OnTimeElapsed(deltaTime);

            if (!m_isReadyToEmerge)
            {
                m_minimumStateDuration -= deltaTime;
            }
        }

        public override void Update()
        {
            // we check for this every frame instead of OnEnter to allow
            // its use in the editor sim without exiting and re-entering
            // the state.
            m_animController.EmergeIndex = ((EmergeParams)m_params).AnimVariation;

            if (!m_isReadyToEmerge)
            {
                --m_minimumStateFrames;
                if (m_minimumStateDuration <= 0f)
                {
                    if (m_minimumStateFrames <= 0)
                    {
                        // NOTE: we add a frame min for this because of a rare
                        // hard-to-reproduce race condition when you're exploring.
                        m_isReadyToEmerge = true;

                        // NOTE: if the character was hidden for a left to right fade in, this is where it
                        // is turned back on.
                        AlphaControl alphaControl = Owner.GetComponent<AlphaControl>();
                        if ((alphaControl != null) && m_hasAlphaHidden)
                        {
                            m_hasAlphaHidden = false;
                            alphaControl.Show();
                        }
                    }
                }
                else
                {
                    m_aiController.PassTurnIfNPC();
                }
            }

            if (m_isReadyToEmerge)
            {
                if ((m_emergeController != null) && m_emergeController.LeaveLurkState)
                {
                    // In combat only leave on our own turn
                    if (!TacticalModeManager.IsInTacticalCombat(m_aiController) ||
                        (Onyx.SingletonBehavior<TacticalModeManager>.Instance.WhoseTurn == m_aiController))
                    {
                        m_isStateFinished = true;
                    }
                    else
                    {
                        m_aiController.PassTurnIfNPC();
                    }
                }
                else
                {
                    m_aiController.PassTurnIfNPC();
                }
            }

            base.Update();
        }

        public override void OnExit()
        {
            m_animController = Owner.GetComponent<AnimationController>();
            m_animController.EmergeIndex = -1;

            SetIsActive(Owner, true);

            AlphaControl alphaControl = Owner.GetComponent<AlphaControl>();
            if ((alphaControl != null) && m_hasAlphaHidden)
            {
                m_hasAlphaHidden = false;
                alphaControl.Show();
            }

            base.OnExit();
        }

        /** Put an object in or out of an active state: */
        public static void SetIsActive(UnityEngine.GameObject obj, bool state)
        {
            Health health = ComponentUtils.GetComponent<Health>(obj);
            if (health != null)
            {
                health.SetIsTargetable(state);
            }

            Faction faction = ComponentUtils.GetComponent<Faction>(obj);
            if (faction != null)
            {
                faction.enabled = state;
            }

            AIController aiController = ComponentUtils.GetComponent<AIController>(obj);
            if (aiController != null)
            {
                if (state)
                {
                    aiController.IsEmerging = false;
                }
                // When you're no longer an emerge-able you don't imminently threaten anyone.
                aiController.ThreatDisabled = !state;
                aiController.HideStealthViewElements = !state;
            }

            // This only matters on the emerger themselves:
            EmergeController emergeController = ComponentUtils.GetComponent<EmergeController>(obj);
            if (emergeController != null)
            {
                if (aiController != null)
                {
                    // only resume scanning if we are going to resume scanning in general, or if the emerger cannot scan while lurking.
                    bool scanDuringLurk = state || !emergeController.NoScanDuringLurk;
                    aiController.ScanForTargetsEnabled = scanDuringLurk;
                }

                if (emergeController.NoOcclusionEffect)
                {
                    AlphaControl alphaControl = ComponentUtils.GetComponent<AlphaControl>(obj);
                    if (alphaControl != null)
                    {
                        if (state)
                        {
                            // Restore the occlusion behavior (hacky)
                            alphaControl.EnableOcclusion(true);
                        }
                        else
                        {
                            // Keep the lurker visible even if it is occluded
                            alphaControl.EnableOcclusion(false);
                        }
                    }
                }
            }
        }

    }
}
