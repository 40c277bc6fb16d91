/*
 * Switches the world-map player between walking and sailing when they arrive at this icon. Arrive
 * reads the player's current transit mode and, if the start point for that direction is assigned,
 * passes it to the player's transit change. Landing from the sea also marks the ship as docked at
 * a landing before the change. The icon keeps no state of its own, so saving only writes the base
 * save version ahead of the base data.
 */
namespace Game
{
    using Game.GameData;
    using Game.UI;
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.IO;
    using System.Text;
    using UnityEngine;

    [Serializable, ClassTooltip("A World Map icon that switches the player's Transit Mode.")]
    public class WorldMapEmbarkPoint : WorldMapPersistentUsable
    {
        public static readonly Guid TypeID = new Guid("7511F8FC-A38B-4CA4-B43A-02CF600F7C6E");
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;
        [Tooltip("If set, arriving at this icon from the land will transition the player to the sea.")]
        public WorldMapStartPoint LandToSeaStartPoint;
        [Tooltip("If set, arriving at this icon from the sea will transition the player to the land.")]
        public WorldMapStartPoint SeaToLandStartPoint;

        public override bool Arrive(WorldMapInteractionPoint interactionPoint)
        {
            if (!base.Arrive(interactionPoint))
            {
                return false;
            }
            switch (SingletonBehavior<WorldMapController>.Instance.Player.CurrentTransitMode)
            {
                case WorldMapTransitMode.Walking:
                    // An unassigned start point leaves the mode unchanged; Unity's object-to-bool
                    // conversion also treats a destroyed start point as unassigned.
                    if (LandToSeaStartPoint)
                    {
                        // The conditional turns a destroyed interaction point, which Unity
                        // compares equal to null, into a real null before passing it on.
                        SingletonBehavior<WorldMapController>.Instance.Player.ChangeTransitMode(interactionPoint ? interactionPoint : null, LandToSeaStartPoint);
                    }
                    break;

                case WorldMapTransitMode.Sailing:
                    if (SeaToLandStartPoint)
                    {
                        // Runs only when a sea-to-land start point exists, and before the mode
                        // change is requested.
                        SingletonBehavior<ShipCrewManager>.Instance.SetDockedState(ShipDockedState.AtLanding);
                        SingletonBehavior<WorldMapController>.Instance.Player.ChangeTransitMode(interactionPoint ? interactionPoint : null, SeaToLandStartPoint);
                    }
                    break;

                default:
                    // Any transit mode other than walking or sailing throws.
                    throw new NotImplementedException();
            }
            return false;
        }

        public override Guid GetTypeID() => 
            TypeID;

        public override int GetSaveVersion() => 
            1;

        public override void Save(BinaryWriter writer)
        {
            // Layout is the base class's save version, then the base data; LoadVersion1 reads them
            // back in the same order.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            // Only version 1 is accepted; any other value throws.
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    return;
            }
            throw new Exception("Invalid version number " + version + " passed into WorldMapEmbarkPoint.");
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        [Serializable]
        private class PersistentData
        {
        }
    }
}
