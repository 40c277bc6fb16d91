/*
 * What a status effect does to its target the moment it is applied and cleared, beyond changing
 * stats: a paralysis freezes the target's movement until it ends, invisibility fades the target
 * out, a health effect heals (or harms) once by its value. Effects whose consequence lives in the
 * target's components rather than in the save are applied again on load; health effects are
 * applied again by the difference whenever their triggers change their value. A change of form
 * swaps the target's animator for the new form's and back.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public static class StatusEffectApplyClear
    {
        public static bool ShouldReApplyOnLoad(StatusEffectType type)
        {
            return type == StatusEffectType.Paralyzed || type == StatusEffectType.Invisible;
        }

        public static bool ShouldReApplyOnTriggers(StatusEffectType type)
        {
            return type == StatusEffectType.Health;
        }

        private static GameObject TargetOf(StatusEffectInstance effect)
        {
            return effect != null && effect.Target != null ? effect.Target.GetStatusEffectTargetGameObject() : null;
        }

        public static void FireApply(StatusEffectInstance effect, float value)
        {
            GameObject target = TargetOf(effect);
            if (target == null) return;
            switch (effect.GameData.StatusEffectType)
            {
                case StatusEffectType.Paralyzed:
                    Mover mover = target.GetComponent<Mover>();
                    if (mover != null) mover.AddFrozenEffect();
                    break;
                case StatusEffectType.Invisible:
                    AlphaControl alpha = target.GetComponent<AlphaControl>();
                    if (alpha != null) alpha.FadeTo(0.5f, 0.5f, AlphaControl.FadeType.Misc);
                    break;
                case StatusEffectType.Health:
                    Health health = target.GetComponent<Health>();
                    if (health != null) health.SetCurrentHealth(health.CurrentHealth + value);
                    break;
            }
        }

        public static void FireClear(StatusEffectInstance effect, float value)
        {
            GameObject target = TargetOf(effect);
            if (target == null) return;
            switch (effect.GameData.StatusEffectType)
            {
                case StatusEffectType.Paralyzed:
                    Mover mover = target.GetComponent<Mover>();
                    if (mover != null) mover.RemoveFrozenEffect();
                    break;
                case StatusEffectType.Invisible:
                    AlphaControl alpha = target.GetComponent<AlphaControl>();
                    if (alpha != null) alpha.FadeIn(0.5f, AlphaControl.FadeType.Misc);
                    break;
            }
        }

        /// <summary>Makes the character animate with the new form's controller.</summary>
        public static void ChangeFormSetUpAnimator(GameObject owner, Animator formAnimator, Animator ownAnimator, ChangeFormEffectGameData formChange)
        {
            if (formAnimator != null && ownAnimator != null) ownAnimator.runtimeAnimatorController = formAnimator.runtimeAnimatorController;
            AnimationController controller = owner != null ? owner.GetComponent<AnimationController>() : null;
            if (controller != null) controller.BindComponents();
        }

        /// <summary>Gives the character its own animation back when the form change ends.</summary>
        public static void ChangeFormRestoreAnimator(AnimationController controller, Animator animator, NPCAppearance appearance, bool regenerate)
        {
            if (regenerate && appearance != null) appearance.Regenerate();
            if (controller != null) controller.BindComponents();
        }
    }
}
