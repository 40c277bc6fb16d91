/*
 * Drives a character's Unity Animator from requests for an animation type and variation, plus
 * small bone-lookup and ambient-audio helpers. PlayAnimation only records the desired animation;
 * each Update compares it with the current one and sets the animator's integer parameter named
 * after the animation to the variation. The request stays pending until the animator's state tag
 * shows it playing, and only then does it become current. Parameter writes go to the main avatar,
 * to every attached animator and to the mixer's current controller playable. Reads come from the
 * mixer playable when it is valid, otherwise from the avatar.
 */
namespace Onyx
{
    using Game;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;
    using UnityEngine.Experimental.Director;

    /// <summary>
    /// Keeps two Animation records, desired and current, plus a pending flag between them. Callers
    /// must call BindComponents before the parameter and state queries, because several of those
    /// use m_avatar without a null check.
    /// </summary>
    public class AnimationPlayer
    {
        /// <summary>
        /// Size of the cached variation-suffix table. IsPlayingAnimation formats variations at or
        /// beyond it on every call.
        /// </summary>
        private const int MaxAnimVariations = 0xc8;
        /// <summary>
        /// Animation type 0 means no animation. Update, Clear and Reset treat it that way, though
        /// they compare against the literal 0.
        /// </summary>
        private const int EmptyAnimationType = 0;
        /// <summary>
        /// Both events are passed the shared m_args object, which is refilled before each raise. A
        /// handler that keeps it will see it overwritten by the next event.
        /// </summary>
        public AnimationChangedEvent OnAnimationSet;
        public AnimationChangedEvent OnAnimationCleared;
        private Animator m_avatar;
        private AnimationArgs m_args = new AnimationArgs();
        private Animation m_desiredAnimation = new Animation();
        private Animation m_currentAnimation = new Animation();
        private bool m_isAnimationPending;
        /// <summary>
        /// Extra animators that receive every parameter write made on the avatar, such as worn
        /// items with their own Animator. Duplicates are refused when adding.
        /// </summary>
        private List<Animator> m_attachmentList = new List<Animator>();
        /// <summary>
        /// The controller captured at bind time, which the mixer is built around. It is kept from
        /// an earlier bind when the new avatar has no controller of its own.
        /// </summary>
        private RuntimeAnimatorController m_defaultController;
        /// <summary>
        /// -1 means not computed yet. DefaultControllerHash fills it in lazily, once a default
        /// controller exists.
        /// </summary>
        private int m_defaultControllerHash = -1;
        /// <summary>
        /// Rebuilt on every BindComponents that finds a controller. It may be null when no
        /// controller was found.
        /// </summary>
        private AnimationMixer m_mixer;
        /// <summary>
        /// Two-digit suffix strings indexed by variation, filled once by the static constructor so
        /// that state-tag checks don't format numbers each frame.
        /// </summary>
        private static string[] s_cachedVariationStrings = null;
        private static int s_speedMultiplierHash = Animator.StringToHash("SpeedMultiplier");
        /// <summary>
        /// Read only in BindComponents, so changing it affects players bound afterwards and not
        /// ones already bound.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification="Field is read at a relatively high rate, so we'll avoid the function call.")]
        public static bool s_cullUpdateTransforms = true;
        /// <summary>
        /// Scratch values for the static action delegates. A setter stores its arguments here, then
        /// runs the delegates over every animator. The fields are shared by all players and hold
        /// their values only for the span of one call.
        /// </summary>
        private static int s_actionLayer;
        private static float s_actionWeight;
        private static int s_actionParameterHash;
        private static float s_actionFloatValue;
        private static int s_actionIntValue;
        private static bool s_actionBoolValue;
        private static Transform s_actionTransform;
        private static AvatarIKGoal s_actionIKGoal;
        /// <summary>
        /// Cached delegate instances over static methods, so each setter reuses the same delegate
        /// and needs no captured state. Values reach the delegates through the static scratch
        /// fields above.
        /// </summary>
        private static AnimatorActionDelegate AnimatorSetLayerWeightActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetLayerWeightAction);
        private static PlayableActionDelegate PlayableSetLayerWeightActionDelegate = new PlayableActionDelegate(AnimationPlayer.PlayableSetLayerWeightAction);
        private static AnimatorActionDelegate AnimatorSetFloatActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetFloatAction);
        private static PlayableActionDelegate PlayableSetFloatActionDelegate = new PlayableActionDelegate(AnimationPlayer.PlayableSetFloatAction);
        private static AnimatorActionDelegate AnimatorSetIntActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetIntAction);
        private static PlayableActionDelegate PlayableSetIntActionDelegate = new PlayableActionDelegate(AnimationPlayer.PlayableSetIntAction);
        private static AnimatorActionDelegate AnimatorSetBoolActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetBoolAction);
        private static PlayableActionDelegate PlayableSetBoolActionDelegate = new PlayableActionDelegate(AnimationPlayer.PlayableSetBoolAction);
        private static AnimatorActionDelegate AnimatorSetTriggerActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetTriggerAction);
        private static PlayableActionDelegate PlayableSetTriggerActionDelegate = new PlayableActionDelegate(AnimationPlayer.PlayableSetTriggerAction);
        private static AnimatorActionDelegate AnimatorClearTriggerActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorClearTriggerAction);
        private static PlayableActionDelegate PlayableClearTriggerActionDelegate = new PlayableActionDelegate(AnimationPlayer.PlayableClearTriggerAction);
        private static AnimatorActionDelegate AnimatorSetIKPositionWeightActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetIKPositionWeightAction);
        private static AnimatorActionDelegate AnimatorSetIKPositionActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetIKPositionAction);
        private static AnimatorActionDelegate AnimatorSetIKRotationWeightActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetIKRotationWeightAction);
        private static AnimatorActionDelegate AnimatorSetIKRotationActionDelegate = new AnimatorActionDelegate(AnimationPlayer.AnimatorSetIKRotationAction);

        public Animator Avatar
        {
            get
            {
                return this.m_avatar;
            }
            set
            {
                this.m_avatar = value;
            }
        }

        public AnimationMixer Mixer
        {
            get
            {
                return this.m_mixer;
            }
        }

        public RuntimeAnimatorController DefaultController
        {
            get
            {
                return this.m_defaultController;
            }
        }

        /// <summary>
        /// Computed once and then cached. A controller whose name starts with "default_" (any case)
        /// hashes as "default", so "Default_Human" and "default_ogre" share one hash. Any other
        /// name hashes in lower case, so "Ogre" hashes as "ogre".
        /// </summary>
        public int DefaultControllerHash
        {
            get
            {
                if ((this.m_defaultControllerHash == -1) && (this.m_defaultController != null))
                {
                    if (this.m_defaultController.name.StartsWith("default_", StringComparison.OrdinalIgnoreCase))
                    {
                        this.m_defaultControllerHash = Animator.StringToHash("default");
                    }
                    else
                    {
                        this.m_defaultControllerHash = Animator.StringToHash(this.m_defaultController.name.ToLower());
                    }
                }
                return this.m_defaultControllerHash;
            }
        }

        public int DesiredAnimationType
        {
            get
            {
                return this.m_desiredAnimation.AnimationType;
            }
        }

        public string DesiredAnimationName
        {
            get
            {
                return this.m_desiredAnimation.AnimationName;
            }
        }

        public int DesiredVariation
        {
            get
            {
                return this.m_desiredAnimation.Variation;
            }
        }

        public int CurrentAnimationType
        {
            get
            {
                return this.m_currentAnimation.AnimationType;
            }
        }

        public string CurrentAnimationName
        {
            get
            {
                return this.m_currentAnimation.AnimationName;
            }
        }

        public int CurrentVariation
        {
            get
            {
                return this.m_currentAnimation.Variation;
            }
        }

        /// <summary>
        /// Playback speed is the animator's SpeedMultiplier float. Setting it goes through
        /// SetFloat, which reaches the avatar, the attachments and the mixer playable. Reading it
        /// goes through GetFloat and returns 0 while quitting or unbound.
        /// </summary>
        public float TimeScale
        {
            get
            {
                return this.GetFloat(s_speedMultiplierHash);
            }
            set
            {
                this.SetFloat(s_speedMultiplierHash, value);
            }
        }

        /// <summary>
        /// Fills the suffix table with index 0 as "00", 7 as "07" and so on up to MaxAnimVariations
        /// - 1.
        /// </summary>
        static AnimationPlayer()
        {
            s_cachedVariationStrings = new string[MaxAnimVariations];
            for (int index = 0; index < MaxAnimVariations; index++)
            {
                s_cachedVariationStrings[index] = IntUtils.ToStringInvariant(index, "00");
            }
        }

        public AnimationPlayer()
        {
        }

        /// <summary>
        /// Reads layer 0's current state only. During a transition it gives the length of the state
        /// being left, unlike the checks built on GetNextOrCurrentStateInfo.
        /// </summary>
        public float GetCurrentAnimationLength()
        {
            return this.m_avatar.GetCurrentAnimatorStateInfo(0).length;
        }

        /// <summary>
        /// During a transition this reports the state being blended toward. The tag checks
        /// therefore count an animation as playing as soon as the animator starts moving into it.
        /// </summary>
        private AnimatorStateInfo GetNextOrCurrentStateInfo(int layerIndex)
        {
            if (this.m_avatar.IsInTransition(layerIndex))
            {
                return this.m_avatar.GetNextAnimatorStateInfo(layerIndex);
            }
            return this.m_avatar.GetCurrentAnimatorStateInfo(layerIndex);
        }

        public int GetCurrentAnimationTagHash()
        {
            return this.GetNextOrCurrentStateInfo(0).tagHash;
        }

        public bool IsAnimationPending()
        {
            return this.m_isAnimationPending;
        }

        public void ClearPendingFlag()
        {
            this.m_isAnimationPending = false;
        }

        /// <summary>
        /// The expected tag is the name followed by a two-digit variation, so "attack" with
        /// variation 2 is matched against the tag "attack02".
        /// </summary>
        public bool IsPlayingAnimation(string animationName, int variation)
        {
            // Variations outside the cached range are formatted on the spot, so -1 gives "-01".
            string tag = animationName + (((variation >= 0xc8) || (variation < 0)) ? IntUtils.ToStringInvariant(variation, "00") : s_cachedVariationStrings[variation]);
            return this.GetNextOrCurrentStateInfo(0).IsTag(tag);
        }

        public bool IsPlayingAnimationWithTag(string tag)
        {
            return this.GetNextOrCurrentStateInfo(0).IsTag(tag);
        }

        public bool IsPlayingAnimationWithTag(int animationHash)
        {
            return ((this.m_avatar != null) && (this.GetNextOrCurrentStateInfo(0).tagHash == animationHash));
        }

        /// <summary>
        /// Unlike the single-hash overload, this also goes through the next-or-current state and so
        /// matches a state being transitioned into.
        /// </summary>
        public bool IsPlayingAnimationWithTag(IList<int> animationHashes)
        {
            return ((this.m_avatar != null) && animationHashes.Contains(this.GetCurrentAnimationTagHash()));
        }

        public bool IsTransitioningToAnimationWithTag(int animationHash)
        {
            return ((this.m_avatar != null) && (this.m_avatar.IsInTransition(0) && (this.m_avatar.GetNextAnimatorStateInfo(0).tagHash == animationHash)));
        }

        public bool IsTransitioning()
        {
            return this.m_avatar.IsInTransition(0);
        }

        /// <summary>
        /// Only records the request; nothing reaches the animator until Update. Repeating the same
        /// type and variation only changes the speed, which is applied straight away, and the
        /// stored name is left as it was.
        /// </summary>
        public void PlayAnimation(int animationType, string animationName, int variation, float timeScale)
        {
            // The name is not part of this check, so two requests with equal type and variation
            // but different names count as the same animation.
            if ((animationType == this.m_desiredAnimation.AnimationType) && (variation == this.m_desiredAnimation.Variation))
            {
                if (timeScale != this.m_desiredAnimation.TimeScale)
                {
                    this.m_desiredAnimation.TimeScale = timeScale;
                    this.TimeScale = timeScale;
                }
            }
            else
            {
                // A new request clears the pending flag. The wait for an earlier animation's state
                // tag is dropped, and the next Update starts the new one.
                this.m_desiredAnimation.AnimationType = animationType;
                this.m_desiredAnimation.AnimationName = animationName;
                this.m_desiredAnimation.Variation = variation;
                this.m_desiredAnimation.TimeScale = timeScale;
                this.m_isAnimationPending = false;
            }
        }

        /// <summary>
        /// Must run before parameter writes or state queries. It records the avatar, chooses its
        /// culling mode, captures the default controller and builds a fresh mixer around it.
        /// </summary>
        public void BindComponents(Animator avatar)
        {
            this.m_avatar = avatar;
            if (this.m_avatar != null)
            {
                // Warnings are turned off on the avatar and on each attachment because writes go
                // to every animator, and some of them may lack a parameter.
                this.m_avatar.logWarnings = false;
                // Paperdoll avatars always animate. Every other avatar culls update transforms
                // while s_cullUpdateTransforms is set, and otherwise always animates as well.
                AnimatorCullingMode animatorCullingMode = s_cullUpdateTransforms ? AnimatorCullingMode.CullUpdateTransforms : AnimatorCullingMode.AlwaysAnimate;
                this.m_avatar.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                if (!Paperdoll.IsObjectPaperdoll(this.m_avatar.gameObject))
                {
                    this.m_avatar.cullingMode = animatorCullingMode;
                }
                // A new avatar that has a controller replaces the remembered default. One without
                // a controller keeps the earlier default, if there was one.
                if ((this.m_defaultController == null) || (this.m_avatar.runtimeAnimatorController != null))
                {
                    this.m_defaultController = this.m_avatar.runtimeAnimatorController;
                }
                if (this.m_defaultController == null)
                {
                    UIDebug.LogOnScreenWarning("Avatar '" + this.m_avatar.name + "' has no AnimatorController.", this.m_avatar, UIDebug.Department.Design, 10f);
                }
                else
                {
                    // Any old mixer is destroyed before a new one is made, so only one mixer per
                    // player is live.
                    if (this.m_mixer != null)
                    {
                        this.m_mixer.Destroy();
                        this.m_mixer = null;
                    }
                    this.m_mixer = new AnimationMixer();
                    this.m_mixer.Initialize(this.m_avatar, this.m_defaultController);
                }
            }
        }

        /// <summary>
        /// Releases the mixer. This is skipped while the application quits or when no avatar was
        /// bound, and in those cases the mixer reference is kept.
        /// </summary>
        public void Destroy()
        {
            if ((this.m_avatar != null) && (!GameState.isQuittingApplication && (this.m_mixer != null)))
            {
                this.m_mixer.Destroy();
                this.m_mixer = null;
            }
        }

        /// <summary>
        /// Runs the action on the avatar first and then on each attachment, skipping null or
        /// destroyed entries. Nothing runs while quitting or when no avatar is bound.
        /// </summary>
        private void CallActionOnAnimators(AnimatorActionDelegate action)
        {
            if (!GameState.isQuittingApplication && (this.m_avatar != null))
            {
                action(this.m_avatar);
                if (this.m_attachmentList != null)
                {
                    for (int index = 0; index < this.m_attachmentList.Count; index++)
                    {
                        if (this.m_attachmentList[index] != null)
                        {
                            action(this.m_attachmentList[index]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parameter writes also go to the mixer's current controller playable, but only while
        /// IsMixerValid holds. Otherwise the animators alone receive them.
        /// </summary>
        private void CallActionOnPlayables(PlayableActionDelegate action)
        {
            if ((!GameState.isQuittingApplication && (this.m_avatar != null)) && this.IsMixerValid())
            {
                action(this.m_mixer.CurrentAnimatorControllerPlayable);
            }
        }

        /// <summary>
        /// Attachments get the same parameter writes as the avatar from this point on. Values
        /// written earlier are not copied to them here; CopyAnimatorParameters does that
        /// separately.
        /// </summary>
        public void AddAttachment(Animator attachmentAnimator)
        {
            if ((attachmentAnimator != null) && !this.m_attachmentList.Contains(attachmentAnimator))
            {
                attachmentAnimator.logWarnings = false;
                this.m_attachmentList.Add(attachmentAnimator);
            }
        }

        public void RemoveAttachment(Animator attachmentAnimator)
        {
            if ((attachmentAnimator != null) && this.m_attachmentList.Contains(attachmentAnimator))
            {
                this.m_attachmentList.Remove(attachmentAnimator);
            }
        }

        /// <summary>
        /// Layer weights go to active and enabled animators and to the mixer playable. The other
        /// setters follow the same store-then-broadcast pattern.
        /// </summary>
        public void SetLayerWeight(int layer, float weight)
        {
            s_actionLayer = layer;
            s_actionWeight = weight;
            this.CallActionOnAnimators(AnimatorSetLayerWeightActionDelegate);
            this.CallActionOnPlayables(PlayableSetLayerWeightActionDelegate);
        }

        private static void AnimatorSetLayerWeightAction(Animator animator)
        {
            if (animator.isActiveAndEnabled)
            {
                animator.SetLayerWeight(s_actionLayer, s_actionWeight);
            }
        }

        private static void PlayableSetLayerWeightAction(AnimatorControllerPlayable animator)
        {
            animator.SetLayerWeight(s_actionLayer, s_actionWeight);
        }

        public void SetFloat(int parameterHash, float value)
        {
            s_actionParameterHash = parameterHash;
            s_actionFloatValue = value;
            this.CallActionOnAnimators(AnimatorSetFloatActionDelegate);
            this.CallActionOnPlayables(PlayableSetFloatActionDelegate);
        }

        private static void AnimatorSetFloatAction(Animator animator)
        {
            if (animator.isActiveAndEnabled)
            {
                animator.SetFloat(s_actionParameterHash, s_actionFloatValue);
            }
        }

        private static void PlayableSetFloatAction(AnimatorControllerPlayable animator)
        {
            animator.SetFloat(s_actionParameterHash, s_actionFloatValue);
        }

        /// <summary>
        /// The mixer counts as usable only when it exists and its current playable is both a
        /// non-null handle and valid.
        /// </summary>
        private bool IsMixerValid()
        {
            return (((this.m_mixer != null) && (this.m_mixer.CurrentPlayable != PlayableHandle.Null)) && this.m_mixer.CurrentPlayable.IsValid());
        }

        /// <summary>
        /// Getters read a single source, the mixer playable when it is valid and the avatar
        /// otherwise; attachments are never read. They return 0, 0 or false while quitting or when
        /// no avatar is bound.
        /// </summary>
        public float GetFloat(int parameterHash)
        {
            if (GameState.isQuittingApplication || (this.m_avatar == null))
            {
                return 0f;
            }
            if (this.IsMixerValid())
            {
                return this.m_mixer.CurrentAnimatorControllerPlayable.GetFloat(parameterHash);
            }
            return this.m_avatar.GetFloat(parameterHash);
        }

        public void SetInteger(int parameterHash, int value)
        {
            s_actionParameterHash = parameterHash;
            s_actionIntValue = value;
            this.CallActionOnAnimators(AnimatorSetIntActionDelegate);
            this.CallActionOnPlayables(PlayableSetIntActionDelegate);
        }

        private static void AnimatorSetIntAction(Animator animator)
        {
            if (animator.isActiveAndEnabled)
            {
                animator.SetInteger(s_actionParameterHash, s_actionIntValue);
            }
        }

        private static void PlayableSetIntAction(AnimatorControllerPlayable animator)
        {
            animator.SetInteger(s_actionParameterHash, s_actionIntValue);
        }

        public int GetInteger(int parameterHash)
        {
            if (GameState.isQuittingApplication || (this.m_avatar == null))
            {
                return 0;
            }
            if (this.IsMixerValid())
            {
                return this.m_mixer.CurrentAnimatorControllerPlayable.GetInteger(parameterHash);
            }
            return this.m_avatar.GetInteger(parameterHash);
        }

        public void SetBool(int parameterHash, bool value)
        {
            s_actionParameterHash = parameterHash;
            s_actionBoolValue = value;
            this.CallActionOnAnimators(AnimatorSetBoolActionDelegate);
            this.CallActionOnPlayables(PlayableSetBoolActionDelegate);
        }

        private static void AnimatorSetBoolAction(Animator animator)
        {
            if (animator.isActiveAndEnabled)
            {
                animator.SetBool(s_actionParameterHash, s_actionBoolValue);
            }
        }

        private static void PlayableSetBoolAction(AnimatorControllerPlayable animator)
        {
            animator.SetBool(s_actionParameterHash, s_actionBoolValue);
        }

        public bool GetBool(int parameterHash)
        {
            if (GameState.isQuittingApplication || (this.m_avatar == null))
            {
                return false;
            }
            if (this.IsMixerValid())
            {
                return this.m_mixer.CurrentAnimatorControllerPlayable.GetBool(parameterHash);
            }
            return this.m_avatar.GetBool(parameterHash);
        }

        public void SetTrigger(int parameterHash)
        {
            s_actionParameterHash = parameterHash;
            this.CallActionOnAnimators(AnimatorSetTriggerActionDelegate);
            this.CallActionOnPlayables(PlayableSetTriggerActionDelegate);
        }

        private static void AnimatorSetTriggerAction(Animator animator)
        {
            if (animator.isActiveAndEnabled)
            {
                animator.SetTrigger(s_actionParameterHash);
            }
        }

        private static void PlayableSetTriggerAction(AnimatorControllerPlayable animator)
        {
            animator.SetTrigger(s_actionParameterHash);
        }

        public void ClearTrigger(int parameterHash)
        {
            s_actionParameterHash = parameterHash;
            this.CallActionOnAnimators(AnimatorClearTriggerActionDelegate);
            this.CallActionOnPlayables(PlayableClearTriggerActionDelegate);
        }

        private static void AnimatorClearTriggerAction(Animator animator)
        {
            if (animator.isActiveAndEnabled)
            {
                animator.ResetTrigger(s_actionParameterHash);
            }
        }

        private static void PlayableClearTriggerAction(AnimatorControllerPlayable animator)
        {
            animator.ResetTrigger(s_actionParameterHash);
        }

        /// <summary>
        /// Sets IK position and rotation weight and target on every animator, in four passes.
        /// Unlike the parameter setters, it skips the enabled check and does not touch the mixer
        /// playable.
        /// </summary>
        private void SetIK(Transform ikTarget, AvatarIKGoal ikGoal, float weight)
        {
            s_actionTransform = ikTarget;
            s_actionIKGoal = ikGoal;
            s_actionFloatValue = weight;
            this.CallActionOnAnimators(AnimatorSetIKPositionWeightActionDelegate);
            this.CallActionOnAnimators(AnimatorSetIKPositionActionDelegate);
            this.CallActionOnAnimators(AnimatorSetIKRotationWeightActionDelegate);
            this.CallActionOnAnimators(AnimatorSetIKRotationActionDelegate);
        }

        private static void AnimatorSetIKPositionWeightAction(Animator animator)
        {
            animator.SetIKPositionWeight(s_actionIKGoal, s_actionFloatValue);
        }

        private static void AnimatorSetIKPositionAction(Animator animator)
        {
            animator.SetIKPosition(s_actionIKGoal, s_actionTransform.position);
        }

        private static void AnimatorSetIKRotationWeightAction(Animator animator)
        {
            animator.SetIKRotationWeight(s_actionIKGoal, s_actionFloatValue);
        }

        private static void AnimatorSetIKRotationAction(Animator animator)
        {
            animator.SetIKRotation(s_actionIKGoal, s_actionTransform.rotation);
        }

        /// <summary>
        /// Drops the desired animation. Any pending one is first promoted to current, so the next
        /// Update sees desired type 0 against a current type other than 0, clears its parameter and
        /// raises OnAnimationCleared.
        /// </summary>
        public void Clear()
        {
            if (this.m_isAnimationPending)
            {
                // Promoting here stands in for the Update step that would have confirmed the
                // animation from its state tag.
                this.m_currentAnimation.CopyFrom(this.m_desiredAnimation);
                this.TimeScale = this.m_desiredAnimation.TimeScale;
                this.m_isAnimationPending = false;
            }
            this.m_desiredAnimation.Reset();
        }

        /// <summary>
        /// Forgets the current animation without writing to the animator. Parameters already set
        /// stay as they are, and the desired request is left as it was.
        /// </summary>
        public void Reset()
        {
            this.m_currentAnimation.Reset();
            this.m_isAnimationPending = false;
        }

        /// <summary>
        /// Advances the mixer, then moves the animator toward the desired animation. It does
        /// nothing when both types are 0 or when desired and current agree on type and variation.
        /// </summary>
        public void Update()
        {
            if (this.m_mixer != null)
            {
                this.m_mixer.Update(Time.deltaTime);
            }
            // For example, a desired type 5 with variation 2 against a current type 5 with
            // variation 1 passes this check and is sent to the animator.
            if (((this.m_desiredAnimation.AnimationType != 0) || (this.m_currentAnimation.AnimationType != 0)) && ((this.m_desiredAnimation.AnimationType != this.m_currentAnimation.AnimationType) || (this.m_desiredAnimation.Variation != this.m_currentAnimation.Variation)))
            {
                // While pending, nothing is written. Each frame checks whether the lower-cased
                // name plus the variation suffix matches the state tag, and only then makes the
                // request current and applies its speed.
                if (this.m_isAnimationPending)
                {
                    if (this.IsPlayingAnimation(this.m_desiredAnimation.AnimationName.ToLowerInvariant(), this.m_desiredAnimation.Variation))
                    {
                        this.m_currentAnimation.CopyFrom(this.m_desiredAnimation);
                        this.TimeScale = this.m_desiredAnimation.TimeScale;
                        this.m_isAnimationPending = false;
                    }
                }
                else if (this.m_desiredAnimation.AnimationType == 0)
                {
                    // The empty request zeroes the current animation's parameter and reports the
                    // clear. After that the current record is emptied whether or not anything had
                    // been playing.
                    if (this.m_currentAnimation.AnimationType != 0)
                    {
                        this.SetInteger(this.m_currentAnimation.AnimationNameHash, 0);
                        if (this.OnAnimationCleared != null)
                        {
                            this.m_args.AnimationType = this.m_currentAnimation.AnimationType;
                            this.m_args.AnimationName = this.m_currentAnimation.AnimationName;
                            this.m_args.Variation = this.m_currentAnimation.Variation;
                            this.m_args.TimeScale = this.m_currentAnimation.TimeScale;
                            this.OnAnimationCleared(this, this.m_args);
                        }
                    }
                    // TimeScale is left as it was on the current record, so it keeps the last
                    // speed.
                    this.m_currentAnimation.AnimationType = 0;
                    this.m_currentAnimation.AnimationName = string.Empty;
                    this.m_currentAnimation.Variation = 0;
                }
                else
                {
                    // The old animation's parameter is zeroed only when the type changes. When
                    // only the variation changes, the same parameter is simply overwritten with
                    // the new variation below.
                    if ((this.m_currentAnimation.AnimationType != 0) && (this.m_currentAnimation.AnimationType != this.m_desiredAnimation.AnimationType))
                    {
                        this.SetInteger(this.m_currentAnimation.AnimationNameHash, 0);
                    }
                    // The parameter hash comes from the name as given, while the pending check
                    // matches a lower-cased tag. For "Attack" with variation 2, this sets the
                    // parameter "Attack" to 2 and then waits for the tag "attack02".
                    this.SetInteger(this.m_desiredAnimation.AnimationNameHash, this.m_desiredAnimation.Variation);
                    this.TimeScale = this.m_desiredAnimation.TimeScale;
                    // The request now waits for confirmation from the state tag. OnAnimationSet
                    // fires at this point, before the animation is confirmed playing.
                    this.m_isAnimationPending = true;
                    if (this.OnAnimationSet != null)
                    {
                        this.m_args.AnimationType = this.m_desiredAnimation.AnimationType;
                        this.m_args.AnimationName = this.m_desiredAnimation.AnimationName;
                        this.m_args.Variation = this.m_desiredAnimation.Variation;
                        this.m_args.TimeScale = this.m_desiredAnimation.TimeScale;
                        this.OnAnimationSet(this, this.m_args);
                    }
                }
            }
        }

        public Transform GetBoneTransform(HumanBodyBones bone)
        {
            if ((this.m_avatar == null) || (this.m_avatar.avatar == null))
            {
                return null;
            }
            return this.m_avatar.GetBoneTransform(bone);
        }

        /// <summary>
        /// Returns true when the blend was started or is already aimed at this controller. It
        /// returns false when there is no mixer, or when a transition is under way and the
        /// controller differs.
        /// </summary>
        public bool BlendToController(RuntimeAnimatorController controller, float transitionTime)
        {
            if (this.m_mixer == null)
            {
                return false;
            }
            // Away from the default playable, blend output 1 holds the controller currently faded
            // to, so asking for the same one again changes nothing.
            if (this.m_mixer.DefaultPlayable != this.m_mixer.CurrentPlayable)
            {
                RuntimeAnimatorController runtimeAnimatorController = this.m_mixer.m_blendGraph.GetAnimationOutput(1).target.runtimeAnimatorController;
                if (controller == runtimeAnimatorController)
                {
                    return true;
                }
            }
            // A new fade is never started in the middle of another one, and the caller must try
            // again later.
            if (this.m_mixer.InTransition)
            {
                return false;
            }
            this.m_mixer.FadeToPlayable(controller, transitionTime);
            return true;
        }

        public bool BlendToDefaultController(float transitionTime)
        {
            if (this.m_mixer == null)
            {
                return false;
            }
            this.m_mixer.FadeToDefault(transitionTime);
            return true;
        }

        /// <summary>
        /// Copies every parameter listed in AnimationController.s_AllAnimationParameters from
        /// source to dest by its type. Types other than bool, float and int, such as triggers, are
        /// skipped.
        /// </summary>
        public void CopyAnimatorParameters(Animator source, Animator dest)
        {
            if (!GameState.isQuittingApplication && ((source != null) && (dest != null)))
            {
                // A destination without a controller or without parameters gets nothing.
                if ((dest.runtimeAnimatorController == null) || (dest.parameterCount == 0))
                {
                    return;
                }
                int length = AnimationController.s_AllAnimationParameters.Length;
                for (int index = 0; index < length; index++)
                {
                    int nameHash = AnimationController.s_AllAnimationParameters[index].Hash;
                    AnimatorControllerParameterType type = AnimationController.s_AllAnimationParameters[index].Type;
                    // Bool parameters go through the else branch; float and int parameters are
                    // handled here.
                    if (type != AnimatorControllerParameterType.Bool)
                    {
                        if (type == AnimatorControllerParameterType.Float)
                        {
                            dest.SetFloat(nameHash, source.GetFloat(nameHash));
                        }
                        else if (type == AnimatorControllerParameterType.Int)
                        {
                            dest.SetInteger(nameHash, source.GetInteger(nameHash));
                        }
                    }
                    else
                    {
                        dest.SetBool(nameHash, source.GetBool(nameHash));
                    }
                }
            }
        }

        /// <summary>
        /// Describes layer 0, preferring the state being transitioned into. Both the avatar and its
        /// controller must be set.
        /// </summary>
        public string GetDebugInfo()
        {
            string str = "Controller - " + this.m_avatar.runtimeAnimatorController.name;
            AnimatorClipInfo[] animatorClipInfoArray = null;
            AnimatorStateInfo currentAnimatorStateInfo;
            if (this.m_avatar.IsInTransition(0))
            {
                animatorClipInfoArray = this.m_avatar.GetNextAnimatorClipInfo(0);
                currentAnimatorStateInfo = this.m_avatar.GetNextAnimatorStateInfo(0);
            }
            else
            {
                animatorClipInfoArray = this.m_avatar.GetCurrentAnimatorClipInfo(0);
                currentAnimatorStateInfo = this.m_avatar.GetCurrentAnimatorStateInfo(0);
            }
            str = str + "\nClip - ";
            if ((animatorClipInfoArray != null) && (animatorClipInfoArray.Length > 0))
            {
                str = str + animatorClipInfoArray[0].clip.name;
            }
            else
            {
                str = str + "None";
            }
            // The position within the current loop is normalizedTime times length, modulo length.
            // A normalizedTime of 2.5 on a 1.2-second state gives 3.0 % 1.2 = 0.6, shown as "0.60
            // / 1.20".
            str = str + "\nProgress - " + (((currentAnimatorStateInfo.normalizedTime * currentAnimatorStateInfo.length) % currentAnimatorStateInfo.length).ToString("N2") + " / " + currentAnimatorStateInfo.length.ToString("N2"));
            if (this.m_mixer != null)
            {
                str = str + "\n" + this.m_mixer.GetDebugText();
            }
            return str;
        }

        public delegate void AnimationChangedEvent(AnimationPlayer sender, AnimationPlayer.AnimationArgs args);

        private delegate void AnimatorActionDelegate(Animator animator);

        private delegate void PlayableActionDelegate(AnimatorControllerPlayable animator);

        /// <summary>
        /// One animation request. Setting the name also recomputes its hash, so AnimationNameHash
        /// always matches the last name assigned.
        /// </summary>
        private class Animation
        {
            public int AnimationType;
            private string m_animationName = string.Empty;
            public int Variation;
            public float TimeScale = 1f;

            public Animation()
            {
            }

            public void CopyFrom(AnimationPlayer.Animation other)
            {
                this.AnimationType = other.AnimationType;
                this.AnimationName = other.AnimationName;
                this.Variation = other.Variation;
                this.TimeScale = other.TimeScale;
            }

            /// <summary>
            /// Type plus 31 times the variation, so type 5 with variation 2 hashes to 5 + 62 = 67.
            /// Equals is not overridden, so this hash is never paired with value equality.
            /// </summary>
            public override int GetHashCode()
            {
                return (this.AnimationType.GetHashCode() + (0x1f * this.Variation));
            }

            public void Reset()
            {
                this.AnimationType = 0;
                this.AnimationName = string.Empty;
                this.Variation = 0;
                this.TimeScale = 1f;
            }

            public string AnimationName
            {
                get
                {
                    return this.m_animationName;
                }
                // The hash is the Animator parameter ID that Update passes to SetInteger.
                set
                {
                    this.m_animationName = value;
                    this.AnimationNameHash = Animator.StringToHash(this.m_animationName);
                }
            }

            public int AnimationNameHash { get; private set; }
        }

        /// <summary>
        /// Payload of OnAnimationSet and OnAnimationCleared. Each player reuses a single instance.
        /// </summary>
        public class AnimationArgs : EventArgs
        {
            public int AnimationType;
            public string AnimationName = string.Empty;
            public int Variation;
            public float TimeScale = 1f;
        }
    }
}

namespace Onyx
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Static helpers for finding bones and animators in a transform hierarchy and for running an
    /// animator ahead.
    /// </summary>
    public static class AnimationUtils
    {
        /// <summary>
        /// Searches by increasing depth: direct children first, then grandchildren, then a full
        /// recursive search of each child in order. The first match wins, and null means the name
        /// was not found.
        /// </summary>
        public static Transform GetBoneTransform(string boneName, Transform parent)
        {
            Transform child = parent.Find(boneName);
            if (child != null)
            {
                return child;
            }
            // Grandchildren are checked before any recursion, so a shallower match under a later
            // child beats a deeper one under an earlier child.
            int childCount = parent.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform transform = parent.GetChild(i).Find(boneName);
                if (transform != null)
                {
                    return transform;
                }
            }
            // The recursion repeats the direct-child and grandchild lookups one level down.
            for (int j = 0; j < childCount; j++)
            {
                child = GetBoneTransform(boneName, parent.GetChild(j));
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches any transform whose name contains boneName, ignoring case, starting with the
        /// parent itself. A "Spine" search therefore also accepts a name like "spine_01".
        /// </summary>
        public static Transform GetBoneTransformCaseInsensitive(string boneName, Transform parent)
        {
            Transform transform = parent;
            // The parent itself is checked first, so a matching root is returned before any of its
            // children are looked at.
            if (StringUtility.Contains(transform.name, boneName, StringComparison.OrdinalIgnoreCase))
            {
                return transform;
            }
            int childCount = parent.childCount;
            // For each child, its own partial name match is tested before the exact-name lookup
            // among its children. Either result ends the search.
            for (int i = 0; i < childCount; i++)
            {
                transform = parent.GetChild(i).Find(boneName);
                if (StringUtility.Contains(parent.GetChild(i).name, boneName, StringComparison.OrdinalIgnoreCase))
                {
                    return parent.GetChild(i);
                }
                if (transform != null)
                {
                    return transform;
                }
            }
            for (int j = 0; j < childCount; j++)
            {
                transform = GetBoneTransformCaseInsensitive(boneName, parent.GetChild(j));
                if (transform != null)
                {
                    return transform;
                }
            }
            return null;
        }

        public static Animator GetAnimator(GameObject obj)
        {
            if (obj != null)
            {
                return obj.GetComponent<Animator>();
            }
            return null;
        }

        /// <summary>
        /// Steps the animator in one-second updates, as many times as given. Zero or a negative
        /// count does nothing, and so does a missing or destroyed animator.
        /// </summary>
        public static void FastForwardAnimator(Animator animator, int seconds)
        {
            if (animator)
            {
                for (int i = 0; i < seconds; i++)
                {
                    animator.Update(1f);
                }
            }
        }
    }
}

namespace Onyx
{
    using System;
    using UnityEngine;

    /// <summary>
    /// An ambient sound source that loads its sound bank when the object is preactivated and
    /// unloads it when the object is destroyed.
    /// </summary>
    [AddComponentMenu("OnyxAudio/AmbientEvent"), RequireComponent(typeof(AudioEmitter))]
    public class AudioAmbientEvent : AudioEvent
    {
        public byte[] bankGuid = new byte[0x10];
        public string bankName = string.Empty;
        public bool loadAsynchronous;
        private bool m_hasLoadedAudioBank;

        /// <summary>
        /// The bank is loaded after the base preactivation.
        /// </summary>
        protected override void Preactivate()
        {
            base.Preactivate();
            this.LoadBank();
        }

        /// <summary>
        /// The bank is unloaded before the base teardown runs.
        /// </summary>
        protected override void OnyxDestroy()
        {
            this.UnloadBank();
            base.OnyxDestroy();
        }

        /// <summary>
        /// Turns on every AudioEmitter on the object before the base enable, so the emitters are
        /// active when the event itself is enabled.
        /// </summary>
        protected override void OnyxEnable()
        {
            foreach (AudioEmitter emitter in base.GetComponents<AudioEmitter>())
            {
                emitter.enabled = true;
            }
            base.OnyxEnable();
        }

        public void LoadBank()
        {
            this.loadAsynchronous = true;
            if (!this.loadAsynchronous)
            {
                AkBankManager.LoadBank(this.bankName, false, false);
            }
            else
            {
                AkBankManager.LoadBankAsync(this.bankName, null);
            }
            this.m_hasLoadedAudioBank = true;
        }

        /// <summary>
        /// Unloads only after LoadBank has run, and clears the flag, so a second call does nothing
        /// until the bank is loaded again.
        /// </summary>
        public void UnloadBank()
        {
            if (this.m_hasLoadedAudioBank)
            {
                AkBankManager.UnloadBank(this.bankName);
                this.m_hasLoadedAudioBank = false;
            }
        }
    }
}
