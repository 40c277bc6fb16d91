/*
 * Drives world-map NPCs: the perception range comes from the ship captain's data when there is
 * one, and the per-frame update is held back during loading and before world-map time has started.
 * ScanForTargets checks that the player is within range and in the same transit mode; if the NPC
 * is hostile it plays an encounter sound, pushes a pursue behavior and records the player as its
 * last target. Save writes the base class's version before the base data, and Load dispatches on
 * this class's version, with only version 4 reading that embedded base version back.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class WorldMapAIController : AIController
    {
        /// <summary>
        /// Filled by CacheComponents; it can stay null, so uses check it first.
        /// </summary>
        private WorldMapNPC m_worldMapNPC;


        /// <summary>
        /// Load accepts versions 1 through 4 and throws on anything else.
        /// </summary>
        public const int SaveVersion = 4;
		[NonSerialized] private int m_loadVersion = 0;

        public static readonly Guid TypeID = new Guid("2268e578-dc82-40aa-8d4b-27c610259aff");

        [Serializable]
        private class PersistentData
        {
        }

        public WorldMapNPC WorldMapNPC { get { return m_worldMapNPC; } }

        public override void CacheComponents()
        {
            base.CacheComponents();

            m_worldMapNPC = GetComponent<WorldMapNPC>();
        }

        public override float PerceptionDistance
        {
            get
            {
                // An inactive NPC reports 0, so ScanForTargets' squared range is 0 and only a
                // player at exactly the same 2D point passes the distance check.
                if (!gameObject.activeInHierarchy)
                {
                    return 0;
                }
                if (m_worldMapNPC != null && !m_worldMapNPC.ShipCaptain.IsNullOrEmpty())
                {
                    return m_worldMapNPC.ShipCaptain.Data.PerceptionDistance;
                }
                return base.PerceptionDistance;

            }
        }

        protected override void OnyxUpdate()
        {
            // Don't update until the game is completely loaded so that we don't get interrupted
            // and handle changes to the state based on loading events half way through our update.
            if (GameState.IsLoading)
            {
                return;
            }

            if(GameState.Paused)
            {
                // While paused, only the behavior stack's paused update and the UI run, so
                // scanning and the hold timer stay frozen.
                BehaviorStack.UpdateWhenPaused();
                UpdateUI();
                return;
            }

            // This is a hack to be sure the world map AI does not update until the world map scene is loaded.
            // These animals try to update before the player in world map which leads to weird situations.
            if(WorldMapNPC.ElapsedTime.TotalSeconds > 0)
            {
                UpdateScanning();
                UpdateUI();
                BehaviorStack.Update();

                // Decrement hold time
                if (m_holdTimer > 0.0f)
                {
                    // Counts down only while positive, so it can end slightly below zero.
                    m_holdTimer -= Time.deltaTime;
                }
            }
        }
        
        public void ScanForTargets()
        {
            if (ScanForTargetsEnabled)
            {
                WorldMapPlayer playerInstance = WorldMapPlayer.Instance;
                if (playerInstance == null || m_worldMapNPC == null || playerInstance.CurrentTransitMode != m_worldMapNPC.CurrentTransitMode)
                {
                    return;
                }

                // Comparing squared values avoids a square root. Example: a perception of 10 gives
                // 100, so a player 8 units away (64) passes.
                float distSqr = PerceptionDistance;
                distSqr = distSqr * distSqr;
                float playerDistance = Onyx.Math.Distance2DSquared(transform.position, playerInstance.transform.position);
                if (playerDistance > distSqr)
                {
                    return;
                }

                GameData.AIBehaviorType currentBehaviorType = GetCurrentBehaviorType();

                // Triggers only when the NPC is not already pursuing and has a captain, so an
                // ongoing chase is not pushed again.
                if (currentBehaviorType != GameData.AIBehaviorType.Pursue && m_worldMapNPC != null && !m_worldMapNPC.ShipCaptain.IsNullOrEmpty())
                {
                    if (m_worldMapNPC.IsHostileTowardsPlayer())
                    {
                        UIAudioManager.Instance.Play(GameData.WorldMapAudioEventType.EncounterTriggeredGeneral);

                        AIBehavior newPursueBehavior = AIBehaviorManager.AllocatePursueBehavior(playerInstance.gameObject, m_worldMapNPC.ShipCaptain.Data.TetherDistance, m_worldMapNPC.ShipCaptain.Data.TriggerDistance);
                        BehaviorStack.PushBehavior(newPursueBehavior);

                        m_worldMapNPC.LastTarget = playerInstance.Guid;
                    }
                } 
                else if (currentBehaviorType == GameData.AIBehaviorType.Patrol)
                {
                    // Reached only when the NPC has no captain and is patrolling; it records the
                    // current target's object ID.
                    m_worldMapNPC.LastTarget = InstanceID.GetObjectID(CurrentTarget);
                }
            }
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}
		
		public override void Save(BinaryWriter writer)
		{
			// The base class's version is written ahead of the base data so that LoadVersion4 can
			// read it back.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			
			// Write the base version
			base.Save(writer);
		}

        public override void SaveJson(StringBuilder writer)
        {
            // Write the base version
            base.SaveJson(writer);

            return;
        }

        public override void Load(BinaryReader reader, int version)
        {
			m_loadVersion = version;
			switch (m_loadVersion)
            {
			case 4:
				LoadVersion4(reader);
            	break;
			case 3:
				LoadVersion3(reader);
				break;
            case 2:
                LoadVersion2(reader);
                break;
			case 1:
				LoadVersion1(reader);
            	break;
			default:
				throw new Exception("Invalid version number " + version + " passed into WorldMapAIController.");
            }
        }

        /// <summary>
        /// Reads nothing, matching SaveJson, which adds no fields of its own.
        /// </summary>
        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        private void LoadVersion4(BinaryReader reader)
        {
            // Only version 4 saves carry the base version; versions 1 to 3 pass their own number
            // to base.Load instead.
            int baseVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseVersion);
        }

        private void LoadVersion3(BinaryReader reader)
        {
            base.Load(reader, 3);
        }

		private void LoadVersion2(BinaryReader reader)
        {
			base.Load(reader, 2);
        }
		
		private void LoadVersion1(BinaryReader reader)
        {
			base.Load(reader, 1);
        }
    }
}
