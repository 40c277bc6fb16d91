/*
 * Plain data holder for a form change: the previous appearance, renderers, items, skeleton and
 * animator, plus the new items, abilities, model and visual data, and a flag for resetting
 * animation binding.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class ChangeFormData
    {
        public NPCAppearance OldAppearance;
        public List<SkinnedMeshRenderer> OldRenderers = new List<SkinnedMeshRenderer>();
        public List<Equippable> OldItems = new List<Equippable>(); 
        public List<Equippable> Items = new List<Equippable>();
        public List<GenericAbility> Abilities = new List<GenericAbility>();

        public GameObject OldSkeleton;
        public Animator OldAnimator;

        public CharacterModelVisualData ModelVisualData;
        public GameObject Model;

        public bool ResetAnimationBinding;
    }
}//namespace Game
