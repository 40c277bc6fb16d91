/*
 * A place on the world map where the player (or a world map NPC) is put when arriving: in a transit
 * mode, for a start point tag, from a linked scene. WorldMapPlayer picks the one that fits how the
 * player came (by transit mode, by name, by tag and last scene, or by last scene alone).
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class WorldMapStartPoint : OnyxBehavior
    {
        [Tooltip("The transit mode the player has when starting here.")]
        public WorldMapTransitMode Mode = WorldMapTransitMode.Walking;

        [Tooltip("The start point tag this point stands for when arriving from the linked scene.")]
        public StartPoint.PointLocation Tag = StartPoint.PointLocation.ReferenceByName;

        [Tooltip("The scene the player comes from when arriving at this point.")]
        public MapGameDataReference LinkedScene = new MapGameDataReference();
    }
}
