/*
 * Freezes a projectile's impact pose once. The first call to Activate disables each listed
 * Animator and then sets each listed target's local rotation to its Euler override. Later calls
 * return at once.
 */
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class ProjectileImpactHandler : OnyxBehavior
    {
        private bool m_activated = false;

        [System.Serializable]
        public struct RotationSetting
        {
            public GameObject TargetObject;
            public Vector3 OverrideRotation;
        }

        public List<Animator> Animators = new List<Animator>();
        public List<RotationSetting> RotationSettings = new List<RotationSetting>();

        public void Activate()
        {
            // One-shot guard. Nothing in this class clears m_activated, so a second Activate on
            // the same instance does nothing.
            if(m_activated == true)
            {
                return;
            }
            m_activated = true;

            // Null entries in either list are skipped rather than throwing.
            for(int animatorIndex = 0; animatorIndex < Animators.Count; ++animatorIndex)
            {
                if (Animators[animatorIndex] != null)
                {
                    Animators[animatorIndex].enabled = false;
                }
            }

            for(int rotationIndex = 0; rotationIndex < RotationSettings.Count; ++rotationIndex)
            {
                if(RotationSettings[rotationIndex].TargetObject != null)
                {
                    RotationSettings[rotationIndex].TargetObject.transform.localRotation = Quaternion.Euler(RotationSettings[rotationIndex].OverrideRotation);
                }
            }
        }
    }
}
