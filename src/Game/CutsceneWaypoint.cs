/*
 * Settings for placing cutscene actors: a waypoint gives a target transform, movement type,
 * optional teleport effect and facing flag. A scene actor pairs an object with spawn and move
 * waypoints, their use flags, and activation and death-handling flags.
 */
using System;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class CutsceneWaypoint
	{
		public Transform Location;
		public GameData.MovementType MoveType;
		public GameObject TeleportVFX;
		public bool SetFacingOnArrival;

		[HideInInspector]
		public GameObject owner;
	}

	[Serializable]
	public class SceneActor
	{
		public GameObject Actor;

		public CutsceneWaypoint SpawnLocation;
		public CutsceneWaypoint MoveLocation;
		public bool UseSpawnLocation = false;
		public bool UseMoveLocation = false;

		public bool DeactivateAtEnd = false;
		public bool ActivateAtStart = true;
		[Tooltip("If true, do not include this character in the cutscene if he is dead.")]
		public bool IgnoreIfDead = true;
	}
}
