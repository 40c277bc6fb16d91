/*
 * Collects movement settings read from a MoverComponent: radius, acceleration, walk and run speeds
 * with their animation counterparts and challenge overrides, obstacle, flying and jump options,
 * rotation rates, and slog flags. MoverGameData links the component after the base links and uses
 * the component's Empty when the object has none, so every getter has something to read.
 * MoverGameDataReference resolves the data object by ID on first use, caches it, and mirrors each
 * getter by going through Data. As a result, the first getter read on a reference performs the
 * lookup.
 */
using System;
using Onyx;

namespace Game.GameData
{
    public class MoverGameData : GameDataObject
    {
        public const string DataTypeID = "8528bf07-71c4-4f0d-aaa5-421aa2ef63e3";
        public const string BundleName = "characters";

        private static MoverGameData s_empty;

        /// <summary>
        /// Lazily built on first use; every reference whose ID fails to resolve ends up holding
        /// this same instance, so its values are what any failed mover lookup falls back to.
        /// </summary>
        public static MoverGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MoverGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public MoverComponent MoverComponent { get; private set; }

        /// <summary>
        /// Each getter re-reads the component on every access, so none of these values is cached on
        /// the data object.
        /// </summary>
        public float Radius => MoverComponent.Radius;
        public float Acceleration => MoverComponent.Acceleration;
        public float AnimationRunSpeed => MoverComponent.AnimationRunSpeed;
        public float AnimationWalkSpeed => MoverComponent.AnimationWalkSpeed;
        public float RunSpeed => MoverComponent.RunSpeed;
        public float WalkSpeed => MoverComponent.WalkSpeed;

        /// <summary>
        /// The challenge overrides are passed through as raw floats; choosing between them and
        /// RunSpeed or WalkSpeed is left to callers.
        /// </summary>
        public float RunSpeedChallengeOverride => MoverComponent.RunSpeedChallengeOverride;
        public float WalkSpeedChallengeOverride => MoverComponent.WalkSpeedChallengeOverride;

        public bool ClipThroughObstacles => MoverComponent.ClipThroughObstacles;
        public bool CanFly => MoverComponent.CanFly;
        public JumpType CanJump => MoverComponent.CanJump;

        /// <summary>
        /// The rates below are forwarded whatever the value of OverrideDefaultRotationRates; this
        /// type does not check the flag before returning them.
        /// </summary>
        public bool OverrideDefaultRotationRates => MoverComponent.OverrideDefaultRotationRates;
        public float StationaryInCombatRotationRate => MoverComponent.StationaryInCombatRotationRate;
        public float StationaryOutOfCombatRotationRate => MoverComponent.StationaryOutOfCombatRotationRate;
        public float MovingRotationRate => MoverComponent.MovingRotationRate;
        public float MovingSubtleRotationRate => MoverComponent.MovingSubtleRotationRate;
        public float MovingSubtleRotationThreshold => MoverComponent.MovingSubtleRotationThreshold;

        public bool SlogForceWalk => MoverComponent.SlogForceWalk;
        public bool SlogVFX => MoverComponent.SlogVFX;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            MoverComponent = GetComponent(typeof(MoverComponent)) as MoverComponent;
            if (MoverComponent == null)
                MoverComponent = MoverComponent.Empty;
        }
    }

    [System.Serializable]
    public class MoverGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(MoverGameData.DataTypeID) };

        private MoverGameData m_data;

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override GameDataObject GetGameDataObject() { return Data; }

        public MoverGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Reading Data inside the conversion means assigning a reference to a MoverGameData
        /// variable can trigger the lookup, and it needs a non-null reference.
        /// </summary>
        public static implicit operator MoverGameData(MoverGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // A null lookup result and a wrong-typed one both fall through to the Empty path
            // below.
            m_data = ResourceManager.GetGameDataObject(ID) as MoverGameData;
            if (m_data == null)
            {
                m_data = MoverGameData.Empty;
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Goes through Data, so it yields the Empty object's component when resolution failed.
        /// </summary>
        public MoverComponent MoverComponent => Data.MoverComponent;

        public float Radius => MoverComponent.Radius;
        public float Acceleration => MoverComponent.Acceleration;
        public float AnimationRunSpeed => MoverComponent.AnimationRunSpeed;
        public float AnimationWalkSpeed => MoverComponent.AnimationWalkSpeed;
        public float RunSpeed => MoverComponent.RunSpeed;
        public float WalkSpeed => MoverComponent.WalkSpeed;

        public float RunSpeedChallengeOverride => MoverComponent.RunSpeedChallengeOverride;
        public float WalkSpeedChallengeOverride => MoverComponent.WalkSpeedChallengeOverride;

        public bool ClipThroughObstacles => MoverComponent.ClipThroughObstacles;
        public bool CanFly => MoverComponent.CanFly;
        public JumpType CanJump => MoverComponent.CanJump;

        public bool OverrideDefaultRotationRates => MoverComponent.OverrideDefaultRotationRates;
        public float StationaryInCombatRotationRate => MoverComponent.StationaryInCombatRotationRate;
        public float StationaryOutOfCombatRotationRate => MoverComponent.StationaryOutOfCombatRotationRate;
        public float MovingRotationRate => MoverComponent.MovingRotationRate;
        public float MovingSubtleRotationRate => MoverComponent.MovingSubtleRotationRate;
        public float MovingSubtleRotationThreshold => MoverComponent.MovingSubtleRotationThreshold;

        public bool SlogForceWalk => MoverComponent.SlogForceWalk;
        public bool SlogVFX => MoverComponent.SlogVFX;
    }
}
