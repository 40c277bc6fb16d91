/*
 * Holds the settings for one cutscene shot as plain serialized fields. Unity calls
 * OnAfterDeserialize after loading them, and it restores a fixed set of defaults once for any
 * stored data that lacks the flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class Shot : ISerializationCallbackReceiver
    {
        /// <summary> PARTY: Move Party into Camera View</summary>
        public bool UsePartyStartLocation;
        public PartyWaypoint PartyStartLocation;

        /// <summary> PARTY: Move To Location</summary>
        public bool UsePartyMoveLocation;
        public PartyWaypoint PartyMoveLocation;
        public GameData.MovementType PartyMoveType = GameData.MovementType.Walk;
        public bool PartyFaceOnArrival = false;

        /// <summary> CAMERA: Move To Location</summary>
        public bool UseCameraStartLookAtLocation;
        public Transform CameraStartLookAtLocation;
        public bool UseCameraEndLookAtLocation = true;
        public Transform CameraEndLookAtLocation;
        public float CameraMoveTime;
        public bool UseCameraZoom = false;
        /// <summary>
        /// The Range attribute only limits the inspector slider; code can still assign any value.
        /// </summary>
        [Range(0.75f, 1.5f)]
        public float CameraZoom;
        public Transform CameraFollowObject;

        /// <summary> CAMERA: Pan Camera with Speaker </summary>
        public GameObject PanToSpeaker;
        
        /// <summary> CAMERA: Get the Camera and the Party back into Proper Eye-Level and Center </summary>
        public bool EndCenterCameraOnParty = false;

        public bool AutoFadeOnStart;
        public bool AutoFadeOnEnd;

        public float DelayOnEnd = 0;

        /// <summary> misc </summary>
        public List<SceneActor> SceneActorList = new List<SceneActor>();

        /// <summary> misc </summary>
        public bool WaitForActors = true;
        public float FailsafeTimer = 5f;


        /// <summary>
        /// The flag is serialized but hidden from the inspector. It starts false, so the reset
        /// below runs once, and after the next save it stays true.
        /// </summary>
        [SerializeField, HideInInspector]
        bool m_hasBeenSerialized;
        public void OnAfterDeserialize()
        {
            // Only data stored without a true flag gets these values. Values edited after that
            // load are never overwritten.
            if (!m_hasBeenSerialized)
            {
                PartyMoveType = GameData.MovementType.Walk;
                UseCameraEndLookAtLocation = true;
                WaitForActors = true;
                // Without this, the zoom keeps its C# default of 0, which is outside the slider's
                // 0.75–1.5 range.
                CameraZoom = 1f;
                FailsafeTimer = 5f;
                m_hasBeenSerialized = true;
            }
        }
        public void OnBeforeSerialize()
        {
            //do nothing
        }
    }
}
