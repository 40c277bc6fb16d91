/*
 * Keeps the ability's status effects on every target within its aura while the ability is active.
 * Every half second, UpdateImpl asks the game data for the current targets, applies effects to new
 * arrivals and removes them from targets that have left, recording who holds effects in
 * m_auraTargetsApplied. All effects are cleared when the owner dies or falls unconscious and when
 * the ability deactivates. For saving, PreSave turns the applied targets into object IDs, Save
 * writes them after the base data, Load reads them back, and PostLoad turns the IDs back into
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class AuraAbility : GenericAbility, IAuraAbility
	{
        /// <summary>
        /// A public view onto the ID list held in the PersistentData instance. It holds IDs from
        /// PreSave through Save, and from Load until PostLoad clears it.
        /// </summary>
        public List<Guid> m_serializedAuraTargets
        {
            get { return m_persistentAuraAbility.m_serializedAuraTargets; }
            set { m_persistentAuraAbility.m_serializedAuraTargets = value; }
        }
        [UnityEngine.HideInInspector]
        private PersistentData m_persistentAuraAbility = new PersistentData();

        #region Type Metadata
        public static readonly Guid TypeID = new Guid("928ead7a-9274-4369-b402-a4637c7e3dbc");
		public override Guid GetTypeID()
		{
			return TypeID;
		}
		#endregion

		#region Save and Load
		[NonSerialized]
		private int m_loadVersion;
		public const int SaveVersion = 2;
		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		public override void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);

            // Version 2 layout after the base data: a count, then that many GUIDs, which
            // LoadVersion2 reads back in the same order.
            PersistentUtils.WriteInt(writer, m_persistentAuraAbility.m_serializedAuraTargets.Count);
            for (int i = 0; i < m_persistentAuraAbility.m_serializedAuraTargets.Count; i++)
            {
                PersistentUtils.WriteGuid(writer, m_persistentAuraAbility.m_serializedAuraTargets[i]);
            }
        }

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedAuraTargets");
            for (int i = 0; i < m_persistentAuraAbility.m_serializedAuraTargets.Count; i++)
            {
                // A comma goes before every entry except the first, so two targets produce a
                // value, a comma, then a value.
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentAuraAbility.m_serializedAuraTargets[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
        }

		[Serializable]
		private class PersistentData
		{
            [NonSerialized]
            public List<Guid> m_serializedAuraTargets = new List<Guid>();
        }

		public override void Load(BinaryReader reader, Int32 version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion2(reader);
					break;
				// Version 1 saves hold only base data, so no aura target IDs are read.
				case (SaveVersion - 1):
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into AuraAbility.");
			}
		}
		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		private void LoadVersion2(BinaryReader reader)
		{
			Int32 idToLoadMeFrom = PersistentUtils.ReadInt(reader);
			base.Load(reader, idToLoadMeFrom);

            // Cleared first so that IDs from an earlier load are not mixed with the IDs read here.
            m_serializedAuraTargets.Clear();
            int numAurasAffected = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < numAurasAffected; i++)
            {
                m_persistentAuraAbility.m_serializedAuraTargets.Add(PersistentUtils.ReadGuid(reader));
            }
        }

        /// <summary>
        /// Seconds between aura target scans. The timer counts down by frame time and starts at
        /// zero, so the first active update scans at once.
        /// </summary>
        private const float AuraRefreshTime = 0.5f;
        private float m_auraRefreshTimer;
        private void LoadVersion1(BinaryReader reader)
		{
			Int32 idToLoadMeFrom = PersistentUtils.ReadInt(reader);
			base.Load(reader, idToLoadMeFrom);
		}
		#endregion
		public AuraAbilityGameData AuraAbilityData
		{
			get
			{
				return this.GenericAbilityData as AuraAbilityGameData;
			}
		}

		protected override bool OverrideEffectApplication
		{
			get { return true; }
		}

		public float AdjustedAuraRadius
		{
			get { return (float)AuraAbilityData.GetAdjustedAuraRadius(Owner); }
		}

		#region Auras

		private List<GameObject> m_auraTargetsThisFrame = new List<GameObject>();
		private List<GameObject> m_killList = new List<GameObject>();
		private List<GameObject> m_auraTargetsApplied = new List<GameObject>();

		#region Lifecycle

		protected override void DeactivateImpl()
		{
			// Reset to zero so that the next active update scans immediately instead of finishing
			// the old countdown.
			m_auraRefreshTimer = 0f;
			ClearAllEffects();

			base.DeactivateImpl();
		}

		protected override void UpdateImpl()
		{
			if (IsActive)
			{
				if (OwnerHealth != null && OwnerHealth.IsDeadOrUnconscious)
				{
					// Returning here also skips base.UpdateImpl for this frame.
					ClearAllEffects();
					return;
				}

				// Periodically refresh the aura.  This is needed to pick up new things coming into range.
				m_auraRefreshTimer -= Time.deltaTime;
				if (m_auraRefreshTimer <= 0f)
				{
					m_auraTargetsThisFrame.Clear();
					m_auraRefreshTimer = AuraRefreshTime;

                    if (AuraAbilityData != null)
                    {
                        // Example: if A and B are applied and this scan finds B and C, then C gets
                        // effects, A goes on the kill list and has its effects removed, and B is
                        // left alone.
                        AuraAbilityData.GetAuraTargets(Owner, m_auraTargetsThisFrame);

                        // See if there's anything new to apply.
                        for (int i = 0; i < m_auraTargetsThisFrame.Count; i++)
                        {
                            if (!m_auraTargetsApplied.Contains(m_auraTargetsThisFrame[i]))
                            {
                                AddAuraEffects(m_auraTargetsThisFrame[i]);
                            }
                        }

                        // Kill off things that have left.
                        m_killList.Clear();
                        // Removals are collected first because RemoveAuraEffects removes from
                        // m_auraTargetsApplied, which cannot change while it is being enumerated.
                        foreach (GameObject auraTarget in m_auraTargetsApplied)
                        {
                            if (!m_auraTargetsThisFrame.Contains(auraTarget))
                            {
                                m_killList.Add(auraTarget);
                            }
                        }
                        for (int i = m_killList.Count - 1; i >= 0; --i)
                        {
                            RemoveAuraEffects(m_killList[i]);
                        }
                    }
				}
			}

			base.UpdateImpl();
		}

		public void AddAuraEffects(GameObject target)
		{
			if (target == null)
			{
				return;
			}

			bool addedAtLeastOneEffect = false;

			StatusEffectManager targetStatusEffectManager = target.GetComponent<StatusEffectManager>();
			if (targetStatusEffectManager != null)
			{
				for (int i = 0; i < GenericAbilityData.StatusEffects.Count; i++)
				{
					StatusEffectAddResult result = targetStatusEffectManager.AddNewEffect(GenericAbilityData.StatusEffects[i], this, Empowered);
					// A stacked result counts as applied. A target joins m_auraTargetsApplied only
					// when at least one effect was added or stacked, so a target that took none is
					// tried again at the next scan.
					if (result.WasEffectAdded || result.ResultType == StatusEffectAddResultType.Stacked)
					{
						addedAtLeastOneEffect = true;
					}
				}
			}
			if (addedAtLeastOneEffect)
			{
				DebugAttacks.Instance.LogAuraEffects(target, this, true);
				m_auraTargetsApplied.Add(target);
			}
		}

		public void RemoveAuraEffects(GameObject target)
		{
			if (target == null)
			{
				m_auraTargetsApplied.Remove(target);
				return;
			}

			DebugAttacks.Instance.LogAuraEffects(target, this, false);

			StatusEffectManager targetStatusEffectManager = target.GetComponent<StatusEffectManager>();
			if (targetStatusEffectManager != null)
			{
				// Effects are removed by origin, so everything this ability added to the target is
				// removed at once.
				targetStatusEffectManager.ClearStatusEffectsByOrigin(this);
			}

			// This runs even when the target has no StatusEffectManager, so the target always
			// leaves the applied list.
			m_auraTargetsApplied.Remove(target);
		}

		public void ClearAllEffects()
		{
			if (m_auraTargetsApplied.Count == 0)
			{
				return;
			}

            m_killList.Clear();
            // The loop runs over a copy because each RemoveAuraEffects call shrinks
            // m_auraTargetsApplied.
            m_killList.AddRange(m_auraTargetsApplied);
			for (int i = 0; i < m_killList.Count; i++)
			{
				RemoveAuraEffects(m_killList[i]);
			}
		}

        public override void PreSave()
        {
            base.PreSave();

            m_serializedAuraTargets.Clear();
            for (int i = 0; i < m_auraTargetsApplied.Count; i++)
            {
                // Applied targets are stored as object IDs, because the GameObjects themselves are
                // not written to the save.
                m_serializedAuraTargets.Add(InstanceID.GetObjectID(m_auraTargetsApplied[i]));
            }
        }

        public override void PostLoad()
        {
            base.PostLoad();
            for (int i = 0; i < m_serializedAuraTargets.Count; i++)
            {
                m_auraTargetsApplied.Add(InstanceID.GetObjectByID(m_serializedAuraTargets[i]));
            }

            // Cleared once resolved, so the IDs do not linger until the next PreSave.
            m_serializedAuraTargets.Clear();
        }
        #endregion
        #endregion
    }
}
