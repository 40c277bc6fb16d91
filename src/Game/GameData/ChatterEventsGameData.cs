/*
 * Holds the game's chatter settings: an event list with humor and idle thresholds from
 * ChatterEventComponent, and cooldown sets from ChatterCooldownSetsComponent. Instance gives the
 * first record of this type found by ResourceManager, and Empty gives a placeholder.
 * AssignComponentLinks must run before the generated accessors, and it links each component
 * separately.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class ChatterEventsGameData : GameDataObject
    {
        public const string DataTypeID = "f47ab116-79f1-4a7a-9d9e-fe631ef31364";
        public const string BundleName = "audio";

        private static ChatterEventsGameData s_empty = null;
        /// <summary>
        /// Cached on first successful lookup. If the lookup returns null, the null check makes the
        /// next access try again.
        /// </summary>
        private static ChatterEventsGameData s_instance = null;

        public static ChatterEventsGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ChatterEventsGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public static ChatterEventsGameData Instance
        {
            get
            {
                if (s_instance == null)
                {
                    // Takes whichever record ResourceManager returns first, so with several
                    // chatter records only that one is used.
                    s_instance = ResourceManager.GetFirstGameDataObject<ChatterEventsGameData>();
                }

                return s_instance;
            }
        }

        /// <summary>
        /// Both component properties stay null until AssignComponentLinks runs; the accessors below
        /// throw if used before that.
        /// </summary>
        public ChatterEventComponent ChatterEventComponent { get; private set; }
        public ChatterCooldownSetsComponent ChatterCooldownSetsComponent { get; private set; }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public ChatterEvent[] ChatterEvents { get { return ChatterEventComponent.ChatterEvents; } }
        public int SelectHumorThreshold { get { return ChatterEventComponent.SelectHumorThreshold; } }
        public float IdleTimeThreshold { get { return ChatterEventComponent.IdleTimeThreshold; } }
        public ChatterCooldownSet[] CooldownSets { get { return ChatterCooldownSetsComponent.CooldownSets; } }
        //
        // END: GENERATED Component Accessor Properties
        //******

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            ChatterEventComponent = GetComponent(typeof(ChatterEventComponent)) as ChatterEventComponent;
            if (ChatterEventComponent == null)
            {
                // Each component falls back to its own Empty independently, so a record carrying
                // only one of the two still links fully.
                ChatterEventComponent = GameData.ChatterEventComponent.Empty;
            }
            ChatterCooldownSetsComponent = GetComponent(typeof(ChatterCooldownSetsComponent)) as ChatterCooldownSetsComponent;
            if (ChatterCooldownSetsComponent == null)
            {
                ChatterCooldownSetsComponent = GameData.ChatterCooldownSetsComponent.Empty;
            }
        }
    }
}
