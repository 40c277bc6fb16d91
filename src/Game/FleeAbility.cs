/*
 * Sends the owner running to the flee waypoint farthest from it when the ability activates, and
 * saves its state as a version-tagged wrapper around the base ability's data. Activation runs the
 * base behaviour first. It then needs a Mover, at least one active flee waypoint and an
 * AIController before it pushes a run-in-combat move onto the controller's behaviour stack. If any
 * of these is missing, only the base activation takes effect.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class FleeAbility : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("b8567a64-214a-40b9-ba7b-4bd33d098017");

        [Serializable]
        private class PersistentData
        {
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        // Save version numbers
        public const int SaveVersion = 1;

        // The version we were loading into the current instance
        [NonSerialized]
        private int m_loadVersion;

        public override int GetSaveVersion()
        {
            return FleeAbility.SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            // The base class version goes first; LoadVersion1 reads it back and hands it to
            // base.Load.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Any version other than 1 throws before the reader is touched.
            switch (m_loadVersion)
            {
                case 1: ///////////////////////////////
                    {
                        LoadVersion1(reader);

                        break;
                    }
                default:
                    {
                        throw new Exception("Invalid version number " + version + " passed into FleeAbility.");
                    }
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int abilityVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, abilityVersion);
        }

		protected override void ActivateImpl()
		{
			base.ActivateImpl();

			Mover mover = Owner.GetComponent<Mover>();
			if (mover == null)
			{
				// Nowehere to run to, give up
				return;
			}

			Waypoint furthestWaypoint = null;
			// Starting at float.MinValue means the first flee waypoint always wins its comparison;
			// ties keep the earlier waypoint because the test is strictly greater.
			float furthestDistance = float.MinValue;

			foreach (Waypoint iterWaypoint in Waypoint.ActiveWaypoints)
			{
				if (iterWaypoint.InteractionType == Waypoint.WaypointInteractionType.Flee)
				{
					// Squared distance orders waypoints the same as true distance, so no square
					// root is needed.
					float distance = Onyx.Math.Distance2DSquared(Owner.transform.position, iterWaypoint.transform.position);
					if (distance > furthestDistance)
					{
						furthestWaypoint = iterWaypoint;
						furthestDistance = distance;
					}
				}
			}

			if (furthestWaypoint != null)
			{
				AIController controller = Owner.GetComponent<AIController>();
				if (controller != null)
				{
					// Run movement toward the chosen waypoint's position, with its game object as
					// the move target.
					AIBehavior behavior = AIBehaviorManager.AllocateMoveInCombatBehaviour(furthestWaypoint.transform.position, furthestWaypoint.gameObject, 0, GameData.MovementType.Run, false);
					controller.BehaviorStack.PushBehavior(behavior);
				}
			}
		}
    }
}
