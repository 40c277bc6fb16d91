using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game {
    /// <summary>
    /// Aura AOEs are a special kind of AOE that create linger effects and constantly
    /// apply statuses to units while they are in the Linger area.
    ///
    /// Some key features:
    ///
    /// - The unit for the linger effect is specified by composition through a regular projectile definition.
    /// - Unlike normal AOEs, the aura projectile is not deleted after the 'projectile' touches a unit. It remains and continually hits.
    /// - The linger effect ends on a timer from when the 'projectile' comes to a stop when an object it touches.
    /// - Duration, radius, and all other effect stats can be scaled with empowers.
    /// </summary>
    [Serializable]
    public class AttackAura : AttackAOE {
        /// <summary>
        /// This is the static type ID of the class instance, and should match the attackTypeID field in the row in gamedata's "Attacks" table.
        /// </summary>
        public static readonly Guid TypeID = new Guid("3d5c2db9-5cf1-4a43-a65a-02d890e8da19");

        /// <summary>
        /// How often should this attack re-check its aura targets? Lower values = fewer frames between refreshing.
        /// </summary>
        public const float AuraRefreshTime = 0.2f;

        /// <summary>
        /// A reference to the visual effect active on this Aura, cached so it can be ended when the aura is deactivated.
        /// </summary>
        private GameObject m_lingerVFX;

        #region save
        [Serializable]
        private class PersistentData {
            public PersistentData() {
            }
        }

        /// <summary>
        /// increment when making changes to save data.
        /// </summary>
        public const int SaveVersion = 1;

        /// <summary>
        /// Track the version number loaded from a save file.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;
        #endregion

        #region attack updates
        /// <summary>
        /// Cache references to our auras so we don't have to allocate each frame.
        /// </summary>
        private List<GameObject> m_auraTargetsThisFrame = new List<GameObject>();
        private List<GameObject> m_killList = new List<GameObject>();

        /// <summary>
        /// Track the targets that have had status effects applied by this aura.
        /// </summary>
        private HashSet<GameObject> m_auraTargetsApplied = new HashSet<GameObject>();
        #endregion

        #region configuration
        /// <summary>
        /// Convenience cast of the AttackData object to AttackAuraGameData.
        /// </summary>
        public AttackAuraGameData AttackAuraData {
            get {
                return this.AttackData as AttackAuraGameData;
            }
        }

        /// <summary>
        /// The analytics name for aura attacks.
        /// </summary>
        /// <returns></returns>
        public override string GetAnalyticName() {
            return "attack_Aura";
        }
        #endregion

        #region execute
        /// <summary>
        /// The total duration of this aura, scaled by empowers.
        /// </summary>
        public float Duration {
            get {
                return (float)AttackAuraData.GetAdjustedDuration(this.Owner, this, null);
            }
        }

        /// <summary>
        /// This function is called when the attack impacts something. We override for an AttackAura to check
        /// if we have a projectile, so it can actually move, or whether we want to apply our effects at once.
        /// </summary>
        protected override void ImpactImpl() {
            if(CurrentProjectile == null) {
                Debug.LogError("AttackAura '" + DebugName + "' does not have a projectile set. Projectiles are required for aura AOEs.");

                //bypass the pulse section, and just apply as normal
                base.ImpactImpl();
            } else if(!CurrentProjectile.IsPulsing) {
                BeginPulse(TargetLocation);
            } else {
                //if we're already pulsing, skip hitting again
                base.ImpactImpl();
            }
        }

        private void BeginPulse(Vector3 hitPosition) {
            if(CurrentProjectile != null) {
                float adjustedDuration = Duration;

                //tell the projectile how long it should pulse
                CurrentProjectile.SetPulse(adjustedDuration, hitPosition);


                if(!string.IsNullOrEmpty(AttackAuraData.VisualEffect)) {
                    //create and cache the aura effect
                    float scale = AttackAuraData.Scale ? GetDesiredEffectScale() : 1f;
                    m_lingerVFX = GameUtilities.FireLoopingEffect(
                        AttackAuraData.VisualEffect,
                        AttackAuraData.EffectAttachPoint,
                        AttackAuraData.EffectAttachMode,
                        this.AbilityOrigin,
                        CurrentProjectile.transform.position,
                        scale,
                        Quaternion.identity,
                        TargetObject
                    );
                }
            } else {
                this.BounceOrDie();
            }
        }
        #endregion

        #region cleanup
        /// <summary>
        /// Called after we destroy the projectile.
        /// 
        /// This function is meant for bookkeeping that has to happen afterwards, or is meant for triggering anything that 
        /// should be created after the projectile trail is gone.
        /// </summary>
        public override void ProjectileCleanup() {
            //call base to do standard cleanup
            base.ProjectileCleanup();

            //remove the status effects early, as we may be deleted soon
            m_killList.Clear();
            m_killList.AddRange(m_auraTargetsApplied);
            for(int i = 0; i < m_killList.Count; i++) {
                RemoveAuraEffects(m_killList[i]);
            }

            //end the linger effect
            GameUtilities.EndVisualEffect(m_lingerVFX, 0.0f);
        }
        #endregion

        #region aura effect application
        /// <summary>
        /// This function updates our list of targets being ticked by this attack.
        /// 
        /// Newly eligible targets get their effect applied to them.
        /// Affected entities that are no longer eligible have their effects removed.
        /// </summary>
        /// <param name="position">the center of the radius in which eligible units are consider.</param>
        public void UpdateAuraTargets(Vector3 position) {
            //start by gathering targets that are eligible to be affected during this frame
            m_auraTargetsThisFrame.Clear();
            AttackAuraData.GetAuraTargets(this.Owner, position, this.AbilityOrigin, m_auraTargetsThisFrame);

            //apply the status effects to new targets
            for(int i = 0; i < m_auraTargetsThisFrame.Count; i++) {
                if(!m_auraTargetsApplied.Contains(m_auraTargetsThisFrame[i])) {
                    AddAuraEffects(m_auraTargetsThisFrame[i]);
                }
            }

            //use our list of last frame's targets to determine what is no longer eligible
            m_killList.Clear();
            foreach(GameObject previous in m_auraTargetsApplied) {
                if(!m_auraTargetsThisFrame.Contains(previous))
                    m_killList.Add(previous);
            }

            //remove the status effects
            for(int i = m_killList.Count - 1; i >= 0; i--) {
                //we go backwards just because RemoveAuraEffects will kick it out of m_auraTargetsApplied which may
                //create collection modified errors if we moved forwards
                RemoveAuraEffects(m_killList[i]);
            }
        }

        /// <summary>
        /// Adds all of the status effects defined in this ability's attackdata to the given unit. Will replace existing effects safely.
        /// 
        /// If it fails to find a status manager, does nothing.
        /// </summary>
        /// <param name="target">the unit to add statuses to</param>
        public void AddAuraEffects(GameObject target) {
            //stop if we have a null target
            if(target == null)
                return;

            bool hasApplyEffect = false;

            //make sure it has a statusEffectManager before we try to apply effects
            StatusEffectManager sem = target.GetComponent<StatusEffectManager>();
            if(sem != null) {
                //for each of our effects, add a new instance to the target
                for(int i = 0; i < AttackData.StatusEffects.Count; i++) {
                    StatusEffectAddResult result = sem.AddNewEffect(AttackData.StatusEffects[i], this, Empowered);
                    if(result.WasEffectAdded || result.ResultType == StatusEffectAddResultType.Stacked) {
                        hasApplyEffect = true; //we did apply an effect, track the target
                    }
                }
            }

            if(hasApplyEffect) {
                //track the target, even if it wouldn't otherwise get cleaned up at the end of the ability, because we need to track it to clear it if it falls out of range.
                m_auraTargetsApplied.Add(target);
            }
        }

        /// <summary>
        /// This function removes the status effects this aura applied to the target.
        /// </summary>
        /// <param name="target">which unit to remove our statuses from.</param>
        public void RemoveAuraEffects(GameObject target) {
            //don't remove anything from a null target
            if(target == null)
                return;

            //remove the statuses that originate from this attack
            StatusEffectManager sem = target.GetComponent<StatusEffectManager>();
            if(sem != null) {
                sem.ClearStatusEffectsByOrigin(this);
            }

            //stop tracking the target
            m_auraTargetsApplied.Remove(target);
        }
        #endregion

        #region persistence
        /// <summary>
        /// Get the type ID that is always unique to an attack class.
        /// </summary>
        public override Guid GetTypeID() {
            return TypeID;
        }

        /// <summary>
        /// increment when making changes to save data.
        /// </summary>
        public override int GetSaveVersion() {
            return SaveVersion;
        }

        /// <summary>
        /// Create a save file
        /// </summary>
        public override void Save(BinaryWriter writer) {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
        }

        /// <summary>
        /// Save the attack's info to AsyncGame.SaveData.
        /// </summary>
        public override void SaveJson(System.Text.StringBuilder writer) {
            base.SaveJson(writer);
        }

        /// <summary>
        /// Load a save file.
        /// </summary>
        public override void Load(BinaryReader reader, int version) {
            m_loadVersion = version;

            switch(m_loadVersion) {
                case 1:
                LoadVersion1(reader);
                break;
                default:
                throw new Exception("Invalid version number " + version + " passed into AttackAura.");
            }
        }

        /// <summary>
        /// Nothing to load from JSON for this attack.
        /// </summary>
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader) {
        }

        /// <summary>
        /// Version 1 called from Load()
        /// </summary>
        private void LoadVersion1(BinaryReader reader) {
            int baseDataVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseDataVersion);
        }
        #endregion
    }
}
