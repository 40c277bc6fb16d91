/*
 * Holds one rule of a custom AI behavior: conditional sets that must all pass, and an ordered list
 * of action sets from which the first runnable one is picked, plus movement and cooldown settings
 * shared with those action sets. Instances come from authored game data, from defaults via Init,
 * from Duplicate, or from a binary save. All state lives in a private PersistentData object that
 * the public properties forward to. DoConditionalsPass is the gate, and GetActionToCall is the
 * selection step once the gate passes. Save and LoadVersion1 use the same field order, with a
 * version and type ID ahead of each child.
 */
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class AIConditionalActionSet : IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Returned by GetTypeID; LoadVersion1 shows how such IDs are mapped back to a class
        /// through SaveLoadManager.GetObjectTypeForIPersistentGuid.
        /// </summary>
        public static readonly Guid TypeID = Guid.Parse("fe988303-e9df-4450-8038-eec2b597908f");

        /// <summary>
        /// Neither written by Save nor read by Load; SetParentBehavior sets it again on this set
        /// and on every action set.
        /// </summary>
        public CustomAIBehavior ParentBehavior;
        /// <summary>
        /// Load accepts only this value and throws on any other, so Save and LoadVersion1 must keep
        /// the same field order.
        /// </summary>
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;

        public string Name
        {
            get { return m_persistentAIConditionalActionSet.Name; }
            set { m_persistentAIConditionalActionSet.Name = value; }
        }

        public List<AIConditionalSet> ConditionalSets
        {
            get { return m_persistentAIConditionalActionSet.ConditionalSets; }
            set { m_persistentAIConditionalActionSet.ConditionalSets = value; }
        }
        
        public List<AIActionSet> ActionSets
        {
            get { return m_persistentAIConditionalActionSet.ActionSets; }
            set { m_persistentAIConditionalActionSet.ActionSets = value; }
        }

        /// <summary>
        /// This setter changes only this object; SetAllowedMovementToTarget also pushes the value
        /// into every action set.
        /// </summary>
        public GameData.AllowedMovementToTargetType AllowedMovementToTarget
        {
            get { return m_persistentAIConditionalActionSet.AllowedMovementToTarget; }
            set { m_persistentAIConditionalActionSet.AllowedMovementToTarget = value; }
        }

        /// <summary>
        /// This setter changes only this object; SetCooldown also pushes the value into every
        /// action set.
        /// </summary>
        public float Cooldown
        {
            get { return m_persistentAIConditionalActionSet.Cooldown; }
            set { m_persistentAIConditionalActionSet.Cooldown = value; }
        }

        [HideInInspector]
        private PersistentData m_persistentAIConditionalActionSet = new PersistentData();

        /// <summary>
        /// The fields are marked NonSerialized, so attribute-based serialization skips them; they
        /// persist only through Save and Load below.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public string Name = String.Empty;
            [NonSerialized]
            public List<AIConditionalSet> ConditionalSets = new List<AIConditionalSet>();
            [NonSerialized]
            public List<AIActionSet> ActionSets = new List<AIActionSet>();
            [NonSerialized]
            public GameData.AllowedMovementToTargetType AllowedMovementToTarget;
            [NonSerialized]
            public float Cooldown = 0.0f;
        }

        public AIConditionalActionSet()
        {

        }

        /// <summary>
        /// AllowedMovementToTarget and Cooldown are assigned before the action set loop because
        /// each AIActionSet is constructed with them; if they were assigned after the loop, the
        /// action sets would receive the PersistentData defaults. Conditional sets are built
        /// without a parent, and action sets with one.
        /// </summary>
        public AIConditionalActionSet(CustomAIBehavior parentBehavior, GameData.CustomAIConditionalActionSet conditionalActionSet)
        {
            ParentBehavior = parentBehavior;
            Name = conditionalActionSet.GetDisplayString();

            AllowedMovementToTarget = conditionalActionSet.AllowedMovementToTarget;
            Cooldown = conditionalActionSet.Cooldown;

            ConditionalSets = new List<AIConditionalSet>();
            ActionSets = new List<AIActionSet>();

            for (int i = 0; i < conditionalActionSet.ConditionalSets.Length; i++)
            {
                AIConditionalSet newConditionalSet = new AIConditionalSet(conditionalActionSet.ConditionalSets[i]);
                ConditionalSets.Add(newConditionalSet);
            }

            for(int i = 0; i < conditionalActionSet.ActionSets.Length; i++)
            {
                AIActionSet newActionSet = new AIActionSet(parentBehavior, conditionalActionSet.ActionSets[i], AllowedMovementToTarget, Cooldown);
                ActionSets.Add(newActionSet);
            }
        }

        /// <summary>
        /// Only action sets hold a parent reference, so only they are updated alongside this
        /// object.
        /// </summary>
        public void SetParentBehavior(CustomAIBehavior parentBehavior)
        {
            ParentBehavior = parentBehavior;
            for(int i = 0; i < ActionSets.Count; i++)
            {
                ActionSets[i].SetParentBehavior(parentBehavior);
            }
        }

        /// <summary>
        /// Resets to an editable default: a string-table name, exactly one default conditional set,
        /// one default action set, MoveWithinRange movement and zero cooldown. Both lists are
        /// replaced, so earlier entries are dropped.
        /// </summary>
        public void Init(CustomAIBehavior parentBehavior)
        {
            ParentBehavior = parentBehavior;
            Name = GuiStringTable.GetText(3216);

            ConditionalSets = new List<AIConditionalSet>();
            ActionSets = new List<AIActionSet>();

            ConditionalSets.Add(new AIConditionalSet());
            ConditionalSets[0].InitDefault();

            ActionSets.Add(new AIActionSet());
            ActionSets[0].InitDefault(parentBehavior);

            AllowedMovementToTarget = GameData.AllowedMovementToTargetType.MoveWithinRange;
            Cooldown = 0.0f;
        }

        /// <summary>
        /// Logical AND over all conditional sets, with each result inverted first when
        /// ShouldNotConditional is set. It stops at the first failure, so later scripts are not
        /// evaluated, and an empty list passes. Example: set A's script returns true but A is
        /// negated, so pass becomes false and the method returns false without evaluating set B.
        /// </summary>
        public bool DoConditionalsPass()
        {
            for (int i = 0; i < ConditionalSets.Count; i++)
            {
                AIConditionalSet conditionalSet = ConditionalSets[i];
                bool pass = ScriptManager.EvaluateExpression(conditionalSet.ConditionalSet.ConditionalScripts);
                if (conditionalSet.ShouldNotConditional)
                {
                    pass = !pass;
                }
                if (!pass)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// List order is priority order: the first set whose CanRunAction accepts the owner wins,
        /// even if later sets could also run. Returns null when the list is empty or no set can
        /// run, so callers must handle null.
        /// </summary>
        public AIActionSet GetActionToCall(CharacterStats owner)
        {
            for (int i = 0; i < ActionSets.Count; i++)
            {
                AIActionSet actionSet = ActionSets[i];
                if (actionSet.CanRunAction(owner))
                {
                    return actionSet;
                }
            }

            return null;
        }

        public void SetAllowedMovementToTarget(GameData.AllowedMovementToTargetType allowedMovementToTarget)
        {
            AllowedMovementToTarget = allowedMovementToTarget;
            for(int i = 0; i < ActionSets.Count; i++)
            {
                ActionSets[i].AllowedMovementToTarget = AllowedMovementToTarget;
            }
        }

        /// <summary>
        /// Same as SetAllowedMovementToTarget, but for cooldown.
        /// </summary>
        public void SetCooldown(float cooldown)
        {
            Cooldown = cooldown;
            for (int i = 0; i < ActionSets.Count; i++)
            {
                ActionSets[i].Cooldown = cooldown;
            }
        }

        /// <summary>
        /// Init sets the new parent and fresh lists but also adds one default entry to each list;
        /// the Clear calls drop those entries so the copy ends with the same counts as this set.
        /// The name gets a string-table suffix after a space. Each child copies itself through its
        /// own Duplicate, and action sets receive newParentBehavior.
        /// </summary>
        public AIConditionalActionSet Duplicate(CustomAIBehavior newParentBehavior)
        {
            AIConditionalActionSet mAIConditionalActionSet = new AIConditionalActionSet();
            mAIConditionalActionSet.Init(newParentBehavior);

            mAIConditionalActionSet.Name = Name + " " + GuiStringTable.GetText(3217);
            mAIConditionalActionSet.AllowedMovementToTarget = AllowedMovementToTarget;
            mAIConditionalActionSet.Cooldown = Cooldown;

            mAIConditionalActionSet.ActionSets.Clear();
            mAIConditionalActionSet.ConditionalSets.Clear();

            for (int i = 0; i < ConditionalSets.Count; i++)
            {
                mAIConditionalActionSet.ConditionalSets.Add(ConditionalSets[i].Duplicate());
            }

            for(int i = 0; i < ActionSets.Count; i++)
            {
                mAIConditionalActionSet.ActionSets.Add(ActionSets[i].Duplicate(newParentBehavior));
            }

            return mAIConditionalActionSet;
        }

        #region save/load
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public virtual void PreSave()
        {
            // Nothing to do here.
        }

        public virtual void PostLoad()
        {
            // Nothing to do here.
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Binary layout, in order: name, conditional count, then for each conditional its save
        /// version, type ID and data; the action count followed by the same triple for each action;
        /// the movement enum; the cooldown float. LoadVersion1 reads exactly this sequence. PreSave
        /// runs on each child just before its data.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteString(writer, m_persistentAIConditionalActionSet.Name);
            PersistentUtils.WriteInt(writer, m_persistentAIConditionalActionSet.ConditionalSets.Count);
            for(int i = 0; i < m_persistentAIConditionalActionSet.ConditionalSets.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentAIConditionalActionSet.ConditionalSets[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentAIConditionalActionSet.ConditionalSets[i].GetTypeID());
                m_persistentAIConditionalActionSet.ConditionalSets[i].PreSave();
                m_persistentAIConditionalActionSet.ConditionalSets[i].Save(writer);
            }
            PersistentUtils.WriteInt(writer, m_persistentAIConditionalActionSet.ActionSets.Count);
            for (int i = 0; i < m_persistentAIConditionalActionSet.ActionSets.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentAIConditionalActionSet.ActionSets[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentAIConditionalActionSet.ActionSets[i].GetTypeID());
                m_persistentAIConditionalActionSet.ActionSets[i].PreSave();
                m_persistentAIConditionalActionSet.ActionSets[i].Save(writer);
            }
            PersistentUtils.WriteEnum(writer, m_persistentAIConditionalActionSet.AllowedMovementToTarget);
            PersistentUtils.WriteFloat(writer, m_persistentAIConditionalActionSet.Cooldown);
        }

        /// <summary>
        /// Writes members only, without enclosing braces, which the caller supplies. Unlike Save,
        /// no per-child version or type ID is written. A comma goes before every array item except
        /// the first, so the arrays stay valid JSON with zero, one or many items.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonString(writer, "Name", m_persistentAIConditionalActionSet.Name);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "ConditionalSets");
            for (int i = 0; i < m_persistentAIConditionalActionSet.ConditionalSets.Count; i++)
            {
                if(i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentAIConditionalActionSet.ConditionalSets[i].PreSave();
                m_persistentAIConditionalActionSet.ConditionalSets[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "ActionSets");
            for (int i = 0; i < m_persistentAIConditionalActionSet.ActionSets.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentAIConditionalActionSet.ActionSets[i].PreSave();
                m_persistentAIConditionalActionSet.ActionSets[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "AllowedMovementToTarget", m_persistentAIConditionalActionSet.AllowedMovementToTarget);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "Cooldown", m_persistentAIConditionalActionSet.Cooldown);
        }

        /// <summary>
        /// Registers this object with SaveLoadManager before reading any fields, then dispatches on
        /// the version. Any version other than SaveVersion throws instead of being read with the
        /// wrong layout.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into AIConditionalActionSet.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        /// <summary>
        /// The lists are cleared first, so loading into an existing object replaces its entries
        /// instead of appending to them. Each child's version and type ID are read ahead of its
        /// data; the type ID selects the concrete class to instantiate, which then loads itself
        /// with that version. ParentBehavior is not restored here.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentAIConditionalActionSet.Name = PersistentUtils.ReadString(reader);
            ConditionalSets.Clear();
            int conditionCount = PersistentUtils.ReadInt(reader);
            for(int i = 0; i < conditionCount; i++)
            {
                int saveVersion = PersistentUtils.ReadInt(reader);
                Guid typeID = PersistentUtils.ReadGuid(reader);
                Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(typeID);
                AIConditionalSet aiConditionalSet = Activator.CreateInstance(type) as AIConditionalSet;
                aiConditionalSet.Load(reader, saveVersion);
                m_persistentAIConditionalActionSet.ConditionalSets.Add(aiConditionalSet);
            }
            ActionSets.Clear();
            int actionCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < actionCount; i++)
            {
                int saveVersion = PersistentUtils.ReadInt(reader);
                Guid typeID = PersistentUtils.ReadGuid(reader);
                Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(typeID);
                AIActionSet aiActionSet = Activator.CreateInstance(type) as AIActionSet;
                aiActionSet.Load(reader, saveVersion);
                m_persistentAIConditionalActionSet.ActionSets.Add(aiActionSet);
            }
            m_persistentAIConditionalActionSet.AllowedMovementToTarget = (GameData.AllowedMovementToTargetType)PersistentUtils.ReadEnum(reader, typeof(GameData.AllowedMovementToTargetType));
            m_persistentAIConditionalActionSet.Cooldown = PersistentUtils.ReadFloat(reader);
        }
        #endregion
    }
}
