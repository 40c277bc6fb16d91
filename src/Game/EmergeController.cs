using Onyx;
using Game.GameData;
using UnityEngine;
using System;
using System.Text;
using Game;
using Newtonsoft.Json;

namespace Game
{
	[ScriptEventType(ScriptEvent.ScriptEvents.OnEmerge, ScriptEvent.ScriptEvents.OnEmergeLurk)]
    [ExecuteInEditMode]
    [Serializable]
	public class EmergeController : OnyxBehavior, IPersistentData, IPersistentDataJson
	{
		public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// (Optional) a point at which the creature will start its emerge animation.
        /// </summary>
        [HideInInspector]
        [Tooltip("(Optional) a point at which the creature will start its emerge animation.")]
        public Transform EmergePoint;

        /// <summary>
        /// If set, this character will not scan for targets in the lurk state.
        /// </summary>
        [Tooltip("If set, this character will not scan for targets in the lurk state.")]
        public bool NoScanDuringLurk;

        // Whether or not the current emerge controller is valid. Stores it so that we're not checking every
        // frame for a Presentation object
        private bool m_isValid = true;

        // Used in OnyxUpdate to move the Presentation's skeleton during the first part of the emerge animation.
        private Transform m_skeleton;

        // Cached when the object mounts the scene, in CacheComponents.
        private Animator m_animator;
        private AIController m_aiController;

        // Set to true after EmergeLurk() is called, if our m_aiController's behavior stack was not available to force the emerge behavior.
        private bool m_TriggerEmerge = false;

        [Serializable]
        private class PersistentData
        {
            // Which emerge animation (1, 2, 3) to use for this object.
            public int EmergeIndex = 1;
            // If true, emerge without an occlusion effect.
            public bool NoOcclusionEffect = true;

            // Stored as an optional GUID so we can find the emerge transform after load.
            [NonSerialized]
            public System.Guid m_emergePointGuid = new System.Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized]
            public bool LeaveLurkState = false;
        }

        [SerializeField]
        private PersistentData m_persistentEmergeController = new PersistentData();

        public int EmergeIndex
        {
            get { return m_persistentEmergeController.EmergeIndex; }
            set { m_persistentEmergeController.EmergeIndex = value; }
        }

        public bool NoOcclusionEffect
        {
            get { return m_persistentEmergeController.NoOcclusionEffect; }
            set { m_persistentEmergeController.NoOcclusionEffect = value; }
        }

        public bool LeaveLurkState
        {
            get { return m_persistentEmergeController.LeaveLurkState; }
            set { m_persistentEmergeController.LeaveLurkState = value; }
        }

        private System.Guid m_emergePointGuid
        {
            get { return m_persistentEmergeController.m_emergePointGuid; }
            set { m_persistentEmergeController.m_emergePointGuid = value; }
        }

        public static readonly System.Guid TypeID = new System.Guid("20b2fd68-a65d-4086-80fd-bef54046f157");

        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        public virtual void Save(System.IO.BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentEmergeController.EmergeIndex);
            PersistentUtils.WriteBool(writer, m_persistentEmergeController.NoOcclusionEffect);
            PersistentUtils.WriteBool(writer, m_persistentEmergeController.LeaveLurkState);
            PersistentUtils.WriteGuid(writer, m_persistentEmergeController.m_emergePointGuid);
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonInt(writer, "EmergeIndex", m_persistentEmergeController.EmergeIndex);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "NoOcclusionEffect", m_persistentEmergeController.NoOcclusionEffect);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "LeaveLurkState", m_persistentEmergeController.LeaveLurkState);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "m_emergePointGuid", m_persistentEmergeController.m_emergePointGuid);
        }

        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;

            // Register to receive a PostLoad() call after all IPersistentData instances have been
            // Load()'ed. This is so we can do additional work after the instance is loaded
            // (e.g. attaching extra components, find referenced GameObjects, etc.).
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into EmergeController.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Register to receive a PostLoad() call after all IPersistentDataJson instances have been
            // Load()'ed. This is so we can do additional work after the instance is loaded
            // (e.g. attaching extra components, find referenced GameObjects, etc.).
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            m_persistentEmergeController.EmergeIndex = PersistentUtils.ReadInt(reader);
            m_persistentEmergeController.NoOcclusionEffect = PersistentUtils.ReadBool(reader);
            m_persistentEmergeController.LeaveLurkState = PersistentUtils.ReadBool(reader);
            m_persistentEmergeController.m_emergePointGuid = PersistentUtils.ReadGuid(reader);
        }

        /// <summary>
        /// Caches Components on us. Manually called.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();

            m_animator = Game.AnimationController.GetPrimaryAnimator(gameObject);
            m_aiController = gameObject.GetComponent<AIController>();
            m_isValid = IsValid();
        }

        /// <summary>
        /// Called when Unity enables this component.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            if (Application.isPlaying == false)
            {
                return;
            }

            if (!LeaveLurkState)
            {
                EmergeLurk();
            }

            if (m_TriggerEmerge)
            {
                EmergeStart(true);
            }
        }

        /// <summary>
        /// Called by the Unity engine when we're going to go away.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (!Application.isPlaying)
            {
                return;
            }

            if (m_aiController != null && m_aiController.BehaviorStack != null)
            {
                m_aiController.PopAllBehaviorsOfType(AIBehaviorType.Emerge);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (Application.isPlaying == true)
            {
                // Attempt to cache off the skeleton transform for the Presentation every update
                if (m_skeleton == null)
                {
                    m_skeleton = GameUtilities.FindSkeletonTransform(this.gameObject);
                }

                if (m_skeleton != null && EmergePoint && m_animator != null)
                {
                    AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
                    AnimatorStateInfo nextStateInfo = m_animator.GetNextAnimatorStateInfo(0);

                    Vector3 newPos = gameObject.transform.InverseTransformPoint(EmergePoint.position);

                    if (stateInfo.IsTag("Emerge_Pre_Translate") || nextStateInfo.IsTag("Emerge_Pre_Translate"))
                    {
                        m_skeleton.localPosition = newPos;
                    }
                    else if (stateInfo.IsTag("Emerge_Translate"))
                    {
                        m_skeleton.localPosition = Vector3.Lerp(newPos, Vector3.zero, stateInfo.normalizedTime);
                    }
                }
            }
            else
            {
                CorrectRotation();
            }
        }

        /// <summary>
        /// Copies parameters from the encounter over to the Emerge Controller.
        /// </summary>
        public void CopyFromEncounter(EncounterData data)
		{
			EmergeIndex = data.EmergeIndex;
			EmergePoint = data.EmergePoint;
			NoOcclusionEffect = data.NoOcclusionEmerge;
            NoScanDuringLurk = data.NoScanDuringLurk;
		}

        /// <summary>
        /// Copies parameters to the encounter from the Emerge Controller.
        /// </summary>
		public void CopyToEncounter(EncounterData data)
		{
			data.EmergeIndex = EmergeIndex;
			data.EmergePoint = EmergePoint;
			data.NoOcclusionEmerge = NoOcclusionEffect;
            data.NoScanDuringLurk = NoScanDuringLurk;
		}

        /// <summary>
        /// Puts this controller into the emerge (not lurking) state. If lurkIfNecessary is true, this Controller
        /// will perform the EmergeLurk() behavior to first get into the lurking state.
        /// </summary>
		public void EmergeStart(bool lurkIfNecessary)
        {
            // Abort early if our emerge controller is unable to run due to invalid parameters
            if (!m_isValid)
            {
                UIDebug.LogOnScreenWarning("The object '" + this.name + "' has an invalid EmergeController attached to it.", this, UIDebug.Department.Animation, 10.0f);
                return;
            }

            // If hasn't lurked, do so then trigger the animation (via the update)
            if (lurkIfNecessary &&
                m_animator != null &&
                m_aiController != null &&
                m_aiController.GetBehavior(AIBehaviorType.Emerge) == null)
            {
                EmergeLurk();
            }

            OVS ovs = GetComponent<OVS>();
            if (ovs) ovs.NotifyEvent(OVSEvent.OnEmerge);

            LeaveLurkState = true;
        }

        /// <summary>
        /// Puts this controller into the lurk state.
        /// </summary>
		public void EmergeLurk()
		{
            LeaveLurkState = false;
            // Abort early if our emerge controller is unable to run due to invalid parameters
            if (!m_isValid)
            {
                UIDebug.LogOnScreenWarning("The object '" + this.name + "' has an invalid EmergeController attached to it.", this, UIDebug.Department.Animation, 10.0f);
                return;
            }

            // Grab the proper behavior
            AIBehavior behavior = AIBehaviorManager.AllocateEmergeBehavior(EmergeIndex);

            // Use the stack if possible. Otherwise, flag the emerge to be triggered when this component is enabled.
            if (m_aiController == null || m_aiController.BehaviorStack == null || !m_aiController.BehaviorStack.PushForcedBehavior(behavior))
            {
                m_TriggerEmerge = true;
            }

            CorrectRotation();
        }

        /// <summary>
        /// Matches our body's rotations with the emerge point's rotation.
        /// </summary>
		private void CorrectRotation()
        {
            if (EmergePoint)
            {
                // Set the agent's orientation to be facing away from the emerge point
                gameObject.transform.rotation = Quaternion.LookRotation(gameObject.transform.position - EmergePoint.position);
            }
        }

        public void PreSave()
        {
            if ((bool)EmergePoint)
            {
                m_emergePointGuid = Game.InstanceID.GetObjectID(EmergePoint.gameObject);
            }
        }

        public void PostLoad()
        {
            if (m_emergePointGuid != Guid.Empty)
            {
                GameObject go = Game.InstanceID.GetObjectByID(m_emergePointGuid);
                if ((bool)go)
                {
                    EmergePoint = go.transform;
                }
            }
        }

        /// <summary>
        /// Determines whether or not the current Emerge Controller is valid.
        /// </summary>
        private bool IsValid()
        {
            return true;
        }
	}
}
