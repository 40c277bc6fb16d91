/*
 * Runs a timed cutscene as a coroutine. It fades out and moves the party, fades back in, fires the
 * cannon effect and reveals the fog, pans the camera, and launches the attack. It then starts the
 * bark conversation and sets the global flag. After that it starts one independent coroutine per
 * creature to clear scripted behavior or to emerge, waits, returns the camera to the player, hides
 * the revealer and finally runs the base script. Every pause comes from a public timing field, so
 * changing a field shifts every later step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;


namespace Game
{
    /// <summary>
    /// Plays a cutscene when the player misses with the cannon, alerting the Naga, who emerge and join combat.
    /// </summary>
    public class CutsceneHasongoCannonMiss : CutsceneShotScript
    {
        // Creatures
        public InstanceID barkingNaga;
        
        // VFX
        public InstanceID cannonFireVFX;

        // Waypoints
        public InstanceID partyNearCannonWaypoint;
        /// <summary>
        /// Waypoints are passed to the script helpers by their Guid; only the party waypoint's
        /// transform is read directly.
        /// </summary>
        public InstanceID centerCameraWaypoint;
        public InstanceID cannonShotOriginWaypoint;
        public InstanceID cannonShotTargetWaypoint;

        // Fog of War Revealer
        public InstanceID centerFogOfWarRevealer;

        // Attack
        public AttackBaseGameDataReference cannonAOEAttack;

        // Conversations
        public ConversationReference nagaBarkConversation;
        
        // Quest Flags
        public string detectedCannonGlobal = "b_Naga_Detected_Cannon";

        // Combat
        public List<InstanceID> startingNaga = new List<InstanceID>();
        /// <summary>
        /// Unlike startingNaga, these creatures play an emerge before their scripted behavior is
        /// cleared.
        /// </summary>
        public List<InstanceID> emergingNaga = new List<InstanceID>();

        // Camera
        public float zoomLevel = 1.0f;
        /// <summary>
        /// Each wait equals its transition time, so the next step begins only after the fade or pan
        /// finishes.
        /// </summary>
        public float fadeTime = 1f;
        public float panTime = 2f;


        // Timing
        public float postCannonFirePause = 1.0f;
        public float postAttackStartedPause = 3.0f;
        public float postBarkPause = 1.0f;
        /// <summary>
        /// With the defaults, the last emerge starts within 0.75 s and its behavior resets 2 s
        /// later, at 2.75 s, well inside this 5.5 s wait.
        /// </summary>
        public float postEmergeWaitTime = 5.5f;

        /// <summary>
        /// Each emerging creature draws its own delay from this range, which staggers the emerges.
        /// </summary>
        public float minNagaEmergeWaitTime = 0.0f;
        public float maxNagaEmergeWaitTime = 0.75f;
        public float emergeTime = 2f;

        /// <summary>
        /// Each starting creature draws its own delay from this range before its scripted behavior
        /// is cleared.
        /// </summary>
        public float minBehaviorChangeTime = 0f;
        public float maxBehaviorChangeTime = 0.5f;


        public override IEnumerator RunScript()
        {
            Scripts.FadeToBlack(fadeTime,false,false);
            yield return new WaitForSeconds(fadeTime);

            // Move party to final location
            Scripts.TeleportPartyToLocation(partyNearCannonWaypoint.Guid);
            CameraControl.Instance.FocusOnPoint(partyNearCannonWaypoint.gameObject.transform.position, 0f, zoomLevel);            
            // A brief pause after the instant camera focus and before fading back in.
            yield return new WaitForSeconds(0.1f); 
            Scripts.FadeFromBlack(fadeTime,false,false);
            yield return new WaitForSeconds(fadeTime);
                        
            // Fire cannon
            Scripts.ActivateObject(cannonFireVFX.Guid,true);
            
            // The revealer stays active until the camera has returned to the player, where it is
            // switched off again.
            Scripts.ActivateObject(centerFogOfWarRevealer.Guid, true);

            // Pause before moving the camera
            yield return new WaitForSeconds(postCannonFirePause);            
            
            // Focus on area where cannon ball is going            
            Scripts.FocusCameraOnPosition(centerCameraWaypoint.Guid, panTime);
            
            // Pause while we watch the cannonball fly through the air
            yield return new WaitForSeconds(panTime);

            // Launch cannonball
            Scripts.LaunchAttackAtObjectWithCaster(cannonShotOriginWaypoint.Guid, cannonShotTargetWaypoint.Guid, cannonAOEAttack.ID);
            
            // Time for the cannonball explosion
            yield return new WaitForSeconds(postAttackStartedPause);              
            
            // Start conversation where the nagas call for more Follower nagas
            Scripts.StartConversation(barkingNaga.Guid, nagaBarkConversation.ID, 0);

            // Time for the conversation
            yield return new WaitForSeconds(postBarkPause);

            // Set global so that if player goes back to this area, the nagas mope around
            Scripts.SetGlobalValue(detectedCannonGlobal, 1);

            // StartCoroutine returns at once, so these loops do not wait; every creature's
            // coroutine runs in parallel with the rest of the script.
            for (int i = 0; i < startingNaga.Count; i++)
            {
                StartCoroutine(StartFollowingScheduleAfterPause(startingNaga[i].Guid, minBehaviorChangeTime,maxBehaviorChangeTime));
            }

            for (int j = 0; j < emergingNaga.Count; j++)
            { 
                StartCoroutine(EmergeWithRandomPause(emergingNaga[j].Guid, minNagaEmergeWaitTime,maxNagaEmergeWaitTime));
            }
            
            // Pause to watch the emerge
            yield return new WaitForSeconds(postEmergeWaitTime);
            
            // Cut cutscene short and go to player
            CameraControl.Instance.FocusOnPlayer(panTime);            
            yield return new WaitForSeconds(panTime);   

            Scripts.ActivateObject(centerFogOfWarRevealer.Guid, false);

            // Yielding the base coroutine runs it to completion before this one finishes.
            yield return base.RunScript();
        }               
        
        /// <summary>
        /// Waits a random delay, starts the emerge, waits emergeTime and then clears the scripted
        /// behavior so the creature can take part in combat.
        /// </summary>
        private IEnumerator EmergeWithRandomPause(Guid emergingCreature, float minPauseTime, float maxPauseTime)
        {
            // Pause between emerging friends
            float emergePause = OEIRandom.Range(minPauseTime, maxPauseTime);
            yield return new WaitForSeconds(emergePause);

            // Emerge
            Scripts.EmergeStart(emergingCreature);
            yield return new WaitForSeconds(emergeTime);

            // Set creature to states where they can follow combat
            Scripts.AISetScriptedBehavior(emergingCreature, ScriptedBehaviorType.None);
        }

        /// <summary>
        /// Waits a random delay within the given range, then sets the creature's scripted behavior
        /// back to None.
        /// </summary>
        private IEnumerator StartFollowingScheduleAfterPause(Guid creature, float minPauseTime, float maxPauseTime)
        {
            // Set starting behaviors setting back to 'None'
            float behaviorChangePause = OEIRandom.Range(minPauseTime, maxPauseTime);
            yield return new WaitForSeconds(behaviorChangePause);
            Scripts.AISetScriptedBehavior(creature, ScriptedBehaviorType.None);

        }
    }
}
