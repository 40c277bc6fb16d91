/*
 * Blends an animator between a default controller and one swapped-in controller through a
 * two-input playable mixer. Initialize builds the graph and wires the default controller to input
 * 0 at full weight. FadeToPlayable puts a new controller on input 1, copies the default's
 * parameter values into it and starts a blend toward it, while FadeToDefault blends back toward
 * input 0. Update must be called every frame to move weight from the starting input to the target
 * input over the set duration. Destroy tears down the playables and the graph.
 */
using System;
using UnityEngine;
using UnityEngine.Experimental.Director;

namespace Onyx
{
    public class AnimationMixer
    {
        public AnimatorControllerPlayable DefaultAnimatorControllerPlayable = null;
        public AnimatorControllerPlayable CurrentAnimatorControllerPlayable = null;

        public PlayableHandle DefaultPlayable = PlayableHandle.Null;
        public PlayableHandle CurrentPlayable = PlayableHandle.Null;

        public bool InTransition = false;

        private float m_TransitionDuration = 1.0f;
        private float m_TransitionTime = Mathf.Infinity;

        private bool m_initialized = false;
        public PlayableGraph m_blendGraph;
        private PlayableHandle m_mixer;
        /// <summary>
        /// Mixer input slots: 0 always holds the default controller and 1 holds the controller
        /// passed to FadeToPlayable; a blend moves weight from the starting slot to the target
        /// slot.
        /// </summary>
        private int m_startingPlayableBlendIndex = 0;
        private int m_targetPlayableBlendIndex = 0;

        private RuntimeAnimatorController m_cachedDefaultController = null;
        private RuntimeAnimatorController m_cachedCurrentController = null;

        public void Initialize(Animator animator, RuntimeAnimatorController defaultController)
        {
            // The mixer is created with two inputs, which is why only slots 0 and 1 are ever
            // connected or weighted.
            m_mixer = AnimationPlayableUtilities.PlayMixer(animator, 2, out m_blendGraph);
            DefaultPlayable = m_blendGraph.CreateAnimatorControllerPlayable(defaultController);
            DefaultAnimatorControllerPlayable = DefaultPlayable.GetObject<AnimatorControllerPlayable>();
            m_cachedDefaultController = defaultController;

            CurrentPlayable = DefaultPlayable;
            CurrentAnimatorControllerPlayable = DefaultAnimatorControllerPlayable;
            
            m_blendGraph.Connect(DefaultPlayable, 0, m_mixer, 0);
            m_mixer.SetInputWeight(0, 1.0f);
            m_initialized = true;

            m_startingPlayableBlendIndex = 0;
            m_targetPlayableBlendIndex = 0;
        }

        public void Destroy()
        {
            if (DefaultPlayable.IsValid())
            {
                DefaultPlayable.Destroy();
                DefaultAnimatorControllerPlayable = null;
            }
            if (CurrentPlayable.IsValid())
            {
                CurrentPlayable.Destroy();
                CurrentAnimatorControllerPlayable = null;
            }

            m_blendGraph.Destroy();
            m_cachedCurrentController = null;
            m_cachedDefaultController = null;
        }

        public void FadeToPlayable(RuntimeAnimatorController controller, float transitionDuration)
        {
            if (!m_initialized)
            {
                Debug.LogError("Mixer trying to fade without a starting playable");
                return;
            }

            // Clears slot 1 before reconnecting it, destroying the playable that was there unless
            // it is the default one, so repeated fades do not pile up controller playables in the
            // graph.
            if (m_blendGraph.playableCount >= 2)
            {
                PlayableHandle previousPlayable = m_mixer.GetInput(1);
                m_blendGraph.Disconnect(m_mixer, 1);
                if (previousPlayable.IsValid() && previousPlayable != DefaultPlayable)
                {
                    previousPlayable.Destroy();
                }
            }

            CurrentPlayable = m_blendGraph.CreateAnimatorControllerPlayable(controller);
            CurrentAnimatorControllerPlayable = CurrentPlayable.GetObject() as AnimatorControllerPlayable;
            // The new controller starts from the default controller's current parameter values, so
            // the incoming animation matches the state the character was already in.
            CopyAnimatorParameters(DefaultAnimatorControllerPlayable, CurrentAnimatorControllerPlayable);
            m_cachedCurrentController = controller;

            m_blendGraph.Connect(CurrentPlayable, 0, m_mixer, 1);
            
            m_startingPlayableBlendIndex = 0;
            m_targetPlayableBlendIndex = 1;

            // A zero duration switches weights at once and ends any transition, instead of
            // dividing by zero in Update.
            if (transitionDuration == 0.0f)
            {
                m_mixer.SetInputWeight(m_startingPlayableBlendIndex, 0.0f);
                m_mixer.SetInputWeight(m_targetPlayableBlendIndex, 1.0f);
                m_startingPlayableBlendIndex = m_targetPlayableBlendIndex;
                InTransition = false;
            }
            else
            {
                m_TransitionDuration = transitionDuration;
                m_TransitionTime = 0.0f;
                InTransition = true;
                // Update with zero elapsed time applies the opening weights right away: 1 on slot
                // 0 and 0 on slot 1.
                Update(0.0f);
            }
        }

        void CopyAnimatorParameters(AnimatorControllerPlayable source, AnimatorControllerPlayable dest)
        {
            // Only the parameters listed in the shared table are copied, matched by hash and by
            // their declared type.
            int length = Game.AnimationController.s_AllAnimationParameters.Length;
            for(int param = 0; param < length; ++param)
            {
                int hash = Game.AnimationController.s_AllAnimationParameters[param].Hash;
                AnimatorControllerParameterType type = Game.AnimationController.s_AllAnimationParameters[param].Type;
                switch (type)
                {
                    case AnimatorControllerParameterType.Bool:
                        dest.SetBool(hash, source.GetBool(hash));
                        break;
                    case AnimatorControllerParameterType.Float:
                        dest.SetFloat(hash, source.GetFloat(hash));
                        break;
                    // Triggers are skipped, so a trigger already set on the default controller
                    // does not fire again on the new one.
                    case AnimatorControllerParameterType.Trigger:
                        continue;
                    case AnimatorControllerParameterType.Int:
                        dest.SetInteger(hash, source.GetInteger(hash));
                        break;
                }
            }
        }

        public void FadeToDefault(float transitionDuration)
        {
            this.m_TransitionDuration = transitionDuration;
            this.m_TransitionTime = 0.0f;

            // The blend starts from whichever slot was last targeted, usually slot 1 after a
            // FadeToPlayable. The slot 1 playable stays connected and is only replaced by the next
            // FadeToPlayable.
            m_startingPlayableBlendIndex = m_targetPlayableBlendIndex;
            m_targetPlayableBlendIndex = 0;
            
            InTransition = true;

            CurrentPlayable = DefaultPlayable;
            CurrentAnimatorControllerPlayable = DefaultAnimatorControllerPlayable;
            m_cachedCurrentController = m_cachedDefaultController;
        }

        public void Update(float dt)
        {
            if (m_mixer.IsValid())
            {
                if (InTransition)
                {
                    // The weights are advanced while time has not passed the duration. The first
                    // Update after it passes snaps the weights to exactly 0 and 1 and ends the
                    // transition.
                    if (m_TransitionTime <= m_TransitionDuration)
                    {
                        m_TransitionTime += dt;
                        // For example, a duration of 0.5 with dt 0.1 gives a time of 0.1 and a
                        // weight of 0.2, so the starting slot gets 0.8 and the target slot gets
                        // 0.2.
                        float weight = Mathf.Clamp01(m_TransitionTime / m_TransitionDuration);
                        
                        m_mixer.SetInputWeight(m_startingPlayableBlendIndex, 1.0f - weight);
                        m_mixer.SetInputWeight(m_targetPlayableBlendIndex, weight);
                    }
                    else
                    {
                        m_mixer.SetInputWeight(m_startingPlayableBlendIndex, 0.0f);
                        m_mixer.SetInputWeight(m_targetPlayableBlendIndex, 1.0f);
                        InTransition = false;
                        // Making the target the new start lets a following FadeToDefault blend
                        // away from the slot that is now fully weighted.
                        m_startingPlayableBlendIndex = m_targetPlayableBlendIndex;
                    }
                }
            }
        }

        public string GetDebugText()
        {
            string debugText = "Mixer - Target = " + m_targetPlayableBlendIndex;

            debugText += "\nDefault Input = " + m_cachedDefaultController.name + " weight = " + m_mixer.GetInputWeight(0);

            // The slot 1 line is shown only while the current playable differs from the default,
            // which is the case after FadeToPlayable and until FadeToDefault.
            if (CurrentPlayable != DefaultPlayable)
            {
                debugText += "\nCurrent Input = " + m_cachedCurrentController.name + " weight = " + m_mixer.GetInputWeight(1);
            }

            return debugText;
        }
    }
}
