/*
 * Holds a player-editable AI behavior: a name, a description, the supported character classes and
 * an ordered list of conditional action sets, all kept in one nested PersistentData object behind
 * forwarding properties. Instances come from shipped game data (read-only), from a character class
 * or Init (editable), from Duplicate, or from Load followed by PostLoad, which turns pre-version-3
 * enum class lists into game data references. Save and SaveJson write the fields in the same order
 * that the versioned Load readers expect. GenerateDecisionTree flattens the sets into a flowchart
 * of conditional, action and targeting nodes, and GetBestActionSet picks an action set directly
 * from the same list at runtime.
 */
using UnityEngine;
using System;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.AI;
using System.Linq;
using Game.GameData;
using Onyx;
using LogicalOperator = OEIFormats.FlowCharts.LogicalOperator;

namespace Game
{
    [Serializable]
    public class CustomAIBehavior : IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Identifies this class in save data; Save shows the scheme for child sets, where the type
        /// guid is written ahead of each set's data and LoadVersion3 turns it back into a type
        /// through SaveLoadManager.
        /// </summary>
        public static readonly Guid TypeID = new Guid("15b58ead-8307-46cd-af58-81313481156f");
        public AIDecisionTreeData GeneratedDecisionTree = null;
        /// <summary>
        /// Path used only by Delete; Duplicate leaves it null on the copy, so deleting a copy never
        /// removes the source's file.
        /// </summary>
        public String FileName = null;

        /// <summary>
        /// All persisted state lives here. The fields are NonSerialized so runtime serializers skip
        /// them, and they reach save data only through Save and SaveJson.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public String Name = String.Empty;
            /// <summary>
            /// Class list in the enum form read from all save versions; Save still writes it, and
            /// PostLoad converts and empties it after loading data older than version 3.
            /// </summary>
            [NonSerialized]
            public List<CharacterClass> OldSupportedClasses = new List<CharacterClass>();
            /// <summary>
            /// After LoadVersion3, unresolvable class IDs are stored as
            /// CharacterClassGameData.Empty, so no entry read from a save is null.
            /// </summary>
            [NonSerialized]
            public List<CharacterClassGameData> SupportedClasses = new List<CharacterClassGameData>();
            /// <summary>
            /// Order matters: GetBestActionSet and GenerateDecisionTree both walk this list front
            /// to back, so earlier sets take priority.
            /// </summary>
            [NonSerialized]
            public List<AIConditionalActionSet> ConditionalActionSets = new List<AIConditionalActionSet>();
            [NonSerialized]
            public Guid Guid = new Guid("00000000-0000-0000-0000-000000000000");
            /// <summary>
            /// False for behaviors built from CustomAIDefinitionGameData; Init sets it to true, so
            /// Duplicate always yields an editable copy.
            /// </summary>
            [NonSerialized]
            public Boolean CanEdit = true;
            [NonSerialized]
            public String Description = String.Empty;
        }

        /// <summary>
        /// Highest version Load accepts; raising it needs a matching case in Load and a reader that
        /// follows Save's field order.
        /// </summary>
        public const int SaveVersion = 3;
        /// <summary>
        /// Set by Load and read by PostLoad. It stays 0 for objects built by a constructor, so
        /// PostLoad on such an object would take the pre-version-3 path and rebuild
        /// SupportedClasses from the empty enum list.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;
        [HideInInspector]
        private PersistentData m_persistentCustomAIBehavior = new PersistentData();

        /// <summary>
        /// Creates an object with empty lists and no name; Init or Load fill it in, as Duplicate
        /// does with Init.
        /// </summary>
        public CustomAIBehavior()
        {
        }

        /// <summary>
        /// Builds a read-only behavior from a shipped definition. Each game-data set is wrapped in
        /// a new AIConditionalActionSet tied to this behavior, and the class entries are copied
        /// into a fresh list, so adding classes here leaves the definition's list alone. The Guid
        /// is taken from the definition's ID.
        /// </summary>
        public CustomAIBehavior(CustomAIDefinitionGameData gameData)
        {
            this.Name = gameData.GetDisplayName();
            this.Description = gameData.GetDescription();
            this.ConditionalActionSets = new List<AIConditionalActionSet>();
            for (int i = 0; i < gameData.ConditionalActionSets.Length; i++)
            {
                CustomAIConditionalActionSet actionSet = gameData.ConditionalActionSets[i];
                AIConditionalActionSet newActionSet = new AIConditionalActionSet(this, actionSet);
                this.ConditionalActionSets.Add(newActionSet);
            }
            this.SupportedClasses = new List<CharacterClassGameData>();
            for (int i = 0; i < gameData.SupportedClasses.Count; i++)
            {
                this.SupportedClasses.Add(gameData.SupportedClasses[i]);
            }
            this.Guid = gameData.ID;
            this.CanEdit = false;
        }

        /// <summary>
        /// Editable behavior for one class: the name is formatted from the class display name, and
        /// the behavior starts with one empty action set and a new random Guid.
        /// </summary>
        public CustomAIBehavior(CharacterClassGameData characterClass)
        {
            this.GenerateDefaultName(characterClass.GetDisplayName());
            this.SupportedClasses.Add(characterClass);
            this.ConditionalActionSets.Add(new AIConditionalActionSet());
            this.Guid = Guid.NewGuid();
            this.CanEdit = true;
        }

        /// <summary>
        /// Appends rather than replaces: it adds one action set linked back to this behavior
        /// through Init(this) and assigns a fresh Guid. This is why Duplicate clears the lists
        /// after calling it.
        /// </summary>
        public void Init()
        {
            this.GenerateDefaultName(String.Empty);

            AIConditionalActionSet actionSet = new AIConditionalActionSet();
            actionSet.Init(this);
            this.ConditionalActionSets.Add(actionSet);
            this.Guid = Guid.NewGuid();
            this.CanEdit = true;
        }

        /// <summary>
        /// Must run after Load. For saves older than version 3, each enum value indexes the mapping
        /// table by its integer value; for example, an enum value of 2 takes
        /// Mappings[2].ClassGameData. Clearing first drops any classes already present, and
        /// emptying the enum list afterwards means the next save stores only game data IDs.
        /// </summary>
        public void PostLoad()
        {
            if (m_loadVersion < 3)
            {
                SupportedClasses.Clear();
                foreach (CharacterClass charClass in OldSupportedClasses)
                {
                    SupportedClasses.Add(OldCharacterClassMappingsGameData.Instance.Mappings[(int)charClass].ClassGameData);
                }
                OldSupportedClasses.Clear();
            }
        }

        public void GenerateDefaultName(String className)
        {
            // GUI string 3215 is used as a format with the class name as its argument; Init passes
            // an empty name.
            this.Name = GuiStringTable.Format(3215, className);
        }

        /// <summary>
        /// Records the ability's class as supported. Null or empty abilities and classes are
        /// ignored, and Contains prevents repeats, so two abilities of the same class add one
        /// entry.
        /// </summary>
        public void AddSupportedClassForAbility(GenericAbilityGameData ability)
        {
            if (DataObject.IsNullOrEmpty(ability))
            {
                return;
            }
            CharacterClassGameData classGameData = ability.AbilityClass;
            if (!DataObject.IsNullOrEmpty(classGameData) &&
                !this.SupportedClasses.Contains(classGameData))
            {
                this.SupportedClasses.Add(classGameData);
            }
        }

        public override String ToString()
        {
            if (this == null)
            {
                return String.Empty;
            }
            return this.Name;
        }

        /// <summary>
        /// Produces an editable copy with the new Guid from Init. The default set that Init adds is
        /// cleared, each action set is duplicated with the copy as its parent, and class entries
        /// share the same game data objects. The name gets a space and GUI text 3217 appended.
        /// </summary>
        public CustomAIBehavior Duplicate()
        {
            CustomAIBehavior newBehavior = new CustomAIBehavior();
            newBehavior.Init();
            newBehavior.Name = Name + " " + GuiStringTable.GetText(3217);
            newBehavior.ConditionalActionSets.Clear();
            newBehavior.SupportedClasses.Clear();
            for (int i = 0; i < ConditionalActionSets.Count; ++i)
            {
                newBehavior.ConditionalActionSets.Add(ConditionalActionSets[i].Duplicate(newBehavior));
            }
            for (int i = 0; i < SupportedClasses.Count; ++i)
            {
                newBehavior.SupportedClasses.Add(SupportedClasses[i]);
            }
            return newBehavior;
        }

        public void Delete()
        {
            // File.Exists returns false for a null or missing path, so this does nothing while
            // FileName is unset.
            if(File.Exists(FileName))
            {
                File.Delete(FileName);
            }
        }

        /// <summary>
        /// Nothing to prepare at this level; Save calls PreSave on each child action set itself.
        /// </summary>
        public virtual void PreSave()
        {
        }

        /// <summary>
        /// Always true, so every instance is saved.
        /// </summary>
        public virtual Boolean ShouldSave()
        {
            return true;
        }
        /// <summary>
        /// Binary layout, in order: Name, enum class count and values, game data class count and
        /// guids, and action set count. Each action set is followed by its version, type guid and
        /// data, then come Guid, CanEdit and Description. LoadVersion3 reads exactly this order, so
        /// any change here needs a new save version.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteString(writer, this.m_persistentCustomAIBehavior.Name);
            PersistentUtils.WriteInt(writer, this.m_persistentCustomAIBehavior.OldSupportedClasses.Count);
            for (int i = 0; i < this.m_persistentCustomAIBehavior.OldSupportedClasses.Count; ++i)
            {
                PersistentUtils.WriteEnum(writer, this.m_persistentCustomAIBehavior.OldSupportedClasses[i]);
            }
            PersistentUtils.WriteInt(writer, this.m_persistentCustomAIBehavior.SupportedClasses.Count);
            for (int i = 0; i < this.m_persistentCustomAIBehavior.SupportedClasses.Count; ++i)
            {
                PersistentUtils.WriteGuid(writer, this.m_persistentCustomAIBehavior.SupportedClasses[i].ID);
            }
            PersistentUtils.WriteInt(writer, this.m_persistentCustomAIBehavior.ConditionalActionSets.Count);
            for (int i = 0; i < this.m_persistentCustomAIBehavior.ConditionalActionSets.Count; ++i)
            {
                // Version and type guid precede each set so that LoadVersion3 can create the right
                // subclass and pick its reader; PreSave runs just before that set's own Save.
                PersistentUtils.WriteInt(writer, this.m_persistentCustomAIBehavior.ConditionalActionSets[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, this.m_persistentCustomAIBehavior.ConditionalActionSets[i].GetTypeID());
                this.m_persistentCustomAIBehavior.ConditionalActionSets[i].PreSave();
                this.m_persistentCustomAIBehavior.ConditionalActionSets[i].Save(writer);
            }
            PersistentUtils.WriteGuid(writer, this.m_persistentCustomAIBehavior.Guid);
            PersistentUtils.WriteBool(writer, this.m_persistentCustomAIBehavior.CanEdit);
            PersistentUtils.WriteString(writer, this.m_persistentCustomAIBehavior.Description);
        }
        /// <summary>
        /// Writes the same fields as Save as the body of a JSON object, with the caller supplying
        /// the braces as this method does for each action set. Commas go only between items and
        /// fields, never after the last one. Enum classes are written by name, and action sets
        /// carry no version or type guid here.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonString(writer, "Name", this.m_persistentCustomAIBehavior.Name);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "OldSupportedClasses");
            for (int i = 0; i < this.m_persistentCustomAIBehavior.OldSupportedClasses.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentCustomAIBehavior.OldSupportedClasses[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "SupportedClasses");
            for (int i = 0; i < this.m_persistentCustomAIBehavior.SupportedClasses.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentCustomAIBehavior.SupportedClasses[i].ID.ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "ConditionalActionSets");
            for (int i = 0; i < this.m_persistentCustomAIBehavior.ConditionalActionSets.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                this.m_persistentCustomAIBehavior.ConditionalActionSets[i].PreSave();
                this.m_persistentCustomAIBehavior.ConditionalActionSets[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "Guid", this.m_persistentCustomAIBehavior.Guid);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "CanEdit", this.m_persistentCustomAIBehavior.CanEdit);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonString(writer, "Description", this.m_persistentCustomAIBehavior.Description);
        }
        /// <summary>
        /// Records the version for PostLoad, then picks the reader for that layout; any version
        /// outside 1 to 3 throws, so data newer than SaveVersion is rejected.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case 3:
                    LoadVersion3(reader);
                    break;
                case 2:
                    LoadVersion2(reader);
                    break;
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version.ToString() + " passed into CustomAIBehavior.");
            }
        }
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Reads the layout Save writes. The Clear calls go through the forwarding properties, so
        /// they empty the same lists filled here; this keeps index i in step with the entry just
        /// added.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            this.m_persistentCustomAIBehavior.Name = PersistentUtils.ReadString(reader);
            this.OldSupportedClasses.Clear();
            int sizeSupportedClasses = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < sizeSupportedClasses; ++i)
            {
                this.m_persistentCustomAIBehavior.OldSupportedClasses.Add((CharacterClass)PersistentUtils.ReadEnum(reader, typeof(CharacterClass)));
            }
            SupportedClasses.Clear();
            int sizeNewSupportedClasses = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < sizeNewSupportedClasses; ++i)
            {
                // An ID that no longer resolves becomes CharacterClassGameData.Empty, so the count
                // read above is preserved and no null entry is kept.
                this.m_persistentCustomAIBehavior.SupportedClasses.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CharacterClassGameData);
                if (this.m_persistentCustomAIBehavior.SupportedClasses[i] == null)
                {
                    this.m_persistentCustomAIBehavior.SupportedClasses[i] = CharacterClassGameData.Empty;
                }
            }
            this.ConditionalActionSets.Clear();
            int countActionSets = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < countActionSets; ++i)
            {
                int actionSetSaveVersion = PersistentUtils.ReadInt(reader);
                Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                // The guid must map to a type with a parameterless constructor that derives from
                // AIConditionalActionSet; otherwise the as cast yields null and the Load call
                // below throws.
                AIConditionalActionSet actionSet = Activator.CreateInstance(type) as AIConditionalActionSet;
                actionSet.Load(reader, actionSetSaveVersion);
                this.m_persistentCustomAIBehavior.ConditionalActionSets.Add(actionSet);
            }
            this.m_persistentCustomAIBehavior.Guid = PersistentUtils.ReadGuid(reader);
            this.m_persistentCustomAIBehavior.CanEdit = PersistentUtils.ReadBool(reader);
            this.m_persistentCustomAIBehavior.Description = PersistentUtils.ReadString(reader);
        }
        /// <summary>
        /// Version 2 layout: like version 3 but without the game data class list, so
        /// SupportedClasses is left as constructed and PostLoad fills it from the enum list.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            this.m_persistentCustomAIBehavior.Name = PersistentUtils.ReadString(reader);
            this.OldSupportedClasses.Clear();
            int sizeSupportedClasses = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < sizeSupportedClasses; ++i)
            {
                this.m_persistentCustomAIBehavior.OldSupportedClasses.Add((CharacterClass)PersistentUtils.ReadEnum(reader, typeof(CharacterClass)));
            }
            this.ConditionalActionSets.Clear();
            int countActionSets = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < countActionSets; ++i)
            {
                int actionSetSaveVersion = PersistentUtils.ReadInt(reader);
                Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                AIConditionalActionSet actionSet = Activator.CreateInstance(type) as AIConditionalActionSet;
                actionSet.Load(reader, actionSetSaveVersion);
                this.m_persistentCustomAIBehavior.ConditionalActionSets.Add(actionSet);
            }
            this.m_persistentCustomAIBehavior.Guid = PersistentUtils.ReadGuid(reader);
            this.m_persistentCustomAIBehavior.CanEdit = PersistentUtils.ReadBool(reader);
            this.m_persistentCustomAIBehavior.Description = PersistentUtils.ReadString(reader);
        }
        /// <summary>
        /// Version 1 layout: as version 2 but ends after CanEdit, so Description keeps its default
        /// empty string.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            this.m_persistentCustomAIBehavior.Name = PersistentUtils.ReadString(reader);
            this.OldSupportedClasses.Clear();
            int sizeSupportedClasses = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < sizeSupportedClasses; ++i)
            {
                this.m_persistentCustomAIBehavior.OldSupportedClasses.Add((CharacterClass)PersistentUtils.ReadEnum(reader, typeof(CharacterClass)));
            }
            this.ConditionalActionSets.Clear();
            int countActionSets = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < countActionSets; ++i)
            {
                int actionSetSaveVersion = PersistentUtils.ReadInt(reader);
                Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                AIConditionalActionSet actionSet = Activator.CreateInstance(type) as AIConditionalActionSet;
                actionSet.Load(reader, actionSetSaveVersion);
                this.m_persistentCustomAIBehavior.ConditionalActionSets.Add(actionSet);
            }
            this.m_persistentCustomAIBehavior.Guid = PersistentUtils.ReadGuid(reader);
            this.m_persistentCustomAIBehavior.CanEdit = PersistentUtils.ReadBool(reader);
        }

        public String Name
        {
            get { return this.m_persistentCustomAIBehavior.Name; }
            set { this.m_persistentCustomAIBehavior.Name = value; }
        }

        /// <summary>
        /// Private: only the load readers and PostLoad reach the enum list through this property,
        /// and Save reads the backing field directly.
        /// </summary>
        private List<CharacterClass> OldSupportedClasses
        {
            get { return this.m_persistentCustomAIBehavior.OldSupportedClasses; }
            set { this.m_persistentCustomAIBehavior.OldSupportedClasses = value; }
        }

        /// <summary>
        /// Setters replace the stored list, so a reference taken earlier no longer matches what
        /// Save writes.
        /// </summary>
        public List<CharacterClassGameData> SupportedClasses
        {
            get { return this.m_persistentCustomAIBehavior.SupportedClasses; }
            set { this.m_persistentCustomAIBehavior.SupportedClasses = value; }
        }

        public List<AIConditionalActionSet> ConditionalActionSets
        {
            get { return this.m_persistentCustomAIBehavior.ConditionalActionSets; }
            set { this.m_persistentCustomAIBehavior.ConditionalActionSets = value; }
        }

        /// <summary>
        /// Also becomes the ID of the tree built by GenerateDecisionTree.
        /// </summary>
        public Guid Guid
        {
            get { return this.m_persistentCustomAIBehavior.Guid; }
            set { this.m_persistentCustomAIBehavior.Guid = value; }
        }

        public Boolean CanEdit
        {
            get { return this.m_persistentCustomAIBehavior.CanEdit; }
            set { this.m_persistentCustomAIBehavior.CanEdit = value; }
        }

        public String Description
        {
            get { return this.m_persistentCustomAIBehavior.Description; }
            set { this.m_persistentCustomAIBehavior.Description = value; }
        }

        #region Decision Tree Construction
        /// <summary>
        /// Splits conditional sets between node kinds: sets of Targeting type go on the targeting
        /// node under each action, and all others go on the set's conditional node.
        /// </summary>
        private Boolean IsTargetingConditionalSet(CustomAIConditionalScriptSetGameData conditionalScriptSet)
        {
            // do it here so we can simply change this for whatever we need to handle targeting conditionals
            return conditionalScriptSet.AIConditionalType == CustomAIConditionalScriptType.Targeting;
        }

        /// <summary>
        /// Must be called on an empty list: NodeID 0 equals the root's index, following the rule
        /// that every node's ID is its position in aiNodes.
        /// </summary>
        private AIConditionalNode CreateRootNode(List<FlowChartNode> aiNodes)
        {
            AIConditionalNode rootNode = new AIConditionalNode();
            rootNode.NodeID = 0;
            rootNode.PlayType = DecisionTreePlayType.First;
            rootNode.ContainerNodeID = -1;
            rootNode.Links = new List<FlowChartLink>();
            aiNodes.Add(rootNode);

            return rootNode;
        }

        /// <summary>
        /// Creates the node for one conditional action set, links it under the root and adds each
        /// non-targeting expression to its Conditionals. Its NodeID is aiNodes.Count taken before
        /// it is added; for example, the first set's node gets 1 after the root.
        /// </summary>
        private AIConditionalNode CreateDecisionTreeConditionalNode(AIConditionalActionSet conditionalActionSet, AIConditionalNode rootNode, List<FlowChartNode> aiNodes)
        {
            AIConditionalNode conditionalNode = new AIConditionalNode();
            conditionalNode.NodeID = aiNodes.Count;
            conditionalNode.PlayType = DecisionTreePlayType.First;
            conditionalNode.ContainerNodeID = -1;
            conditionalNode.Links = new List<FlowChartLink>();
            LinkNodes(rootNode, conditionalNode);
            aiNodes.Add(conditionalNode);
            
            for (int conditionalSetCounter = 0; conditionalSetCounter < conditionalActionSet.ConditionalSets.Count; ++conditionalSetCounter)
            {
                CustomAIConditionalScriptSetGameData conditionalScriptSet = conditionalActionSet.ConditionalSets[conditionalSetCounter].ConditionalSet;

                // Only add in the conditionals if they're not targeting conditionals
                if (!IsTargetingConditionalSet(conditionalScriptSet))
                {
                    // Without negation, the game-data expression object itself is added to the
                    // node.
                    ConditionalExpression expression = conditionalScriptSet.ConditionalScripts;

                    // if this conditional should be "NotConditional"
                    if (conditionalActionSet.ConditionalSets[conditionalSetCounter].ShouldNotConditional)
                    {
                        // clone the expression where every component gets a "not" and if originally it's an or it will become an and, or if an "and" will become "or"
                        expression = conditionalScriptSet.ConditionalScripts.Clone() as ConditionalExpression;
                        // Each component must be a ConditionalCall, or the as cast gives null and
                        // this throws. For example, components A with And and B with And become
                        // not A with Or and not B with Or.
                        for (int i = 0; i < expression.Components.Count; ++i)
                        {
                            (expression.Components[i] as ConditionalCall).Not = !(expression.Components[i] as ConditionalCall).Not;
                            (expression.Components[i] as ConditionalCall).Operator = (expression.Components[i] as ConditionalCall).Operator == LogicalOperator.And ? LogicalOperator.Or : LogicalOperator.And;
                        }
                    }
                    conditionalNode.Conditionals.Components.Add(expression);
                }

                // if there's a cool down indicated in the conditionalActionSet then add the "AreDecisionTreeConditionalNodeChildrenOffCooldown" method
                if (conditionalActionSet.Cooldown > 0)
                {
                    // This check sits inside the conditional-set loop, so a set with Cooldown
                    // above 0 gets one cooldown call per conditional set. Three conditional sets
                    // give three identical calls, and a set with none gets no call.
                    ConditionalCall cooldownCall = new ConditionalCall();
                    cooldownCall.Data.FullName = "Boolean AreDecisionTreeConditionalNodeChildrenOffCooldown(Guid, Int32)";
                    // Parameters are passed as strings: a fixed guid string and this node's own
                    // ID, such as "1" for the first set's node.
                    cooldownCall.Data.Parameters = new List<String> { "7d150000-0000-0000-0000-000000000000", conditionalNode.NodeID.ToString() };
                    conditionalNode.Conditionals.Components.Add(cooldownCall);
                }
            }
            return conditionalNode;
        }


        /// <summary>
        /// One action node per ability: its ID comes from aiNodes.Count, its component gets the
        /// ability, cooldown and movement rule, and it is linked under the conditional node. The
        /// two overloads below follow the same steps for a consumable or a bare action type.
        /// </summary>
        private AIActionData CreateDecisionTreeActionDataNode(GenericAbilityGameData ability, float cooldown, AllowedMovementToTargetType movementTargetType, AIConditionalNode conditionalNodeParent, List<FlowChartNode> aiNodes)
        {
            AIActionData actionData = new AIActionData();
            actionData.NodeID = aiNodes.Count;
            actionData.ContainerNodeID = -1;
            AIActionComponent actionComponent = new AIActionComponent();
            actionData.Component = actionComponent;
            actionData.Links = new List<FlowChartLink>();

            actionComponent.OverrideSetAbility(ability);
            actionComponent.OverrideSetCooldown(cooldown);
            actionComponent.OverrideSetAllowedMovementType(movementTargetType);

            LinkNodes(conditionalNodeParent, actionData);
            aiNodes.Add(actionData);

            return actionData;
        }

        private AIActionData CreateDecisionTreeActionDataNode(ConsumableGameData consumable, float cooldown, AllowedMovementToTargetType movementTargetType, AIConditionalNode conditionalNodeParent, List<FlowChartNode> aiNodes)
        {
            AIActionData actionData = new AIActionData();
            actionData.NodeID = aiNodes.Count;
            actionData.ContainerNodeID = -1;
            AIActionComponent actionComponent = new AIActionComponent();
            actionData.Component = actionComponent;
            actionData.Links = new List<FlowChartLink>();

            actionComponent.OverrideSetConsumable(consumable);
            actionComponent.OverrideSetCooldown(cooldown);
            actionComponent.OverrideSetAllowedMovementType(movementTargetType);

            LinkNodes(conditionalNodeParent, actionData);
            aiNodes.Add(actionData);

            return actionData;
        }

        /// <summary>
        /// Only the four swap types set a WeaponSetSwitchType; Attack and any unlisted type get
        /// just the cooldown and movement rule.
        /// </summary>
        private AIActionData CreateDecisionTreeActionDataNode(CustomAIActionType actionType, float cooldown, AllowedMovementToTargetType movementTargetType, AIConditionalNode conditionalNodeParent, List<FlowChartNode> aiNodes)
        {
            AIActionData actionData = new AIActionData();
            actionData.NodeID = aiNodes.Count;
            actionData.ContainerNodeID = -1;
            AIActionComponent actionComponent = new AIActionComponent();
            actionData.Component = actionComponent;
            actionData.Links = new List<FlowChartLink>();

            switch (actionType)
            {
                case CustomAIActionType.Attack:
                    break;
                case CustomAIActionType.SwapToWeaponSetOne:
                    actionComponent.OverrideSetWeaponSwitchType(WeaponSetSwitchType.One);
                    break;
                case CustomAIActionType.SwapToWeaponSetTwo:
                    actionComponent.OverrideSetWeaponSwitchType(WeaponSetSwitchType.Two);
                    break;
                case CustomAIActionType.SwapToWeaponSetThree:
                    actionComponent.OverrideSetWeaponSwitchType(WeaponSetSwitchType.Three);
                    break;
                case CustomAIActionType.SwapToWeaponSetFour:
                    actionComponent.OverrideSetWeaponSwitchType(WeaponSetSwitchType.Four);
                    break;
            }

            actionComponent.OverrideSetCooldown(cooldown);
            actionComponent.OverrideSetAllowedMovementType(movementTargetType);

            LinkNodes(conditionalNodeParent, actionData);
            aiNodes.Add(actionData);

            return actionData;
        }

        /// <summary>
        /// Each action node gets exactly one targeting child. It carries the action set's filter
        /// and preference plus the set's targeting-type conditionals, negated the same way as in
        /// CreateDecisionTreeConditionalNode.
        /// </summary>
        private AITargetingData CreateDecisionTreeAITargetingDataNode(AIConditionalActionSet conditionalActionSet, AIActionSet actionSet, AIActionData parentActionNode, List<FlowChartNode> aiNodes)
        {
            AITargetingData actionData = new AITargetingData();
            actionData.NodeID = aiNodes.Count;
            actionData.ContainerNodeID = -1;
            AITargetingComponent component = new AITargetingComponent();
            component.OverrideSetTargetingFilter(actionSet.TargetingFilter.TargetingFilter);
            actionData.Component = component;
            actionData.TargetingPreferences = actionSet.TargetingPreference.TargetingPreference;

            // add all targeting conditionals to the Targeting component
            for (int conditionalSetCounter = 0; conditionalSetCounter < conditionalActionSet.ConditionalSets.Count; ++conditionalSetCounter)
            {
                CustomAIConditionalScriptSetGameData conditionalScriptSet = conditionalActionSet.ConditionalSets[conditionalSetCounter].ConditionalSet;
                if (IsTargetingConditionalSet(conditionalScriptSet))
                {
                    ConditionalExpression expression = conditionalScriptSet.ConditionalScripts;

                    // if this conditional expression should be negated, clone it
                    if (conditionalActionSet.ConditionalSets[conditionalSetCounter].ShouldNotConditional)
                    {
                        // create the not expression where every component gets a "not" and if originally it's an or it will become an and, or if an "and" will become "or"
                        expression = conditionalScriptSet.ConditionalScripts.Clone() as ConditionalExpression;
                        for (int i = 0; i < expression.Components.Count; ++i)
                        {
                            (expression.Components[i] as ConditionalCall).Not = !(expression.Components[i] as ConditionalCall).Not;
                            (expression.Components[i] as ConditionalCall).Operator = (expression.Components[i] as ConditionalCall).Operator == LogicalOperator.And ? LogicalOperator.Or : LogicalOperator.And;
                        }
                    }

                    actionData.Conditionals.Components.Add(expression);
                }
            }

            LinkNodes(parentActionNode, actionData);
            aiNodes.Add(actionData);

            return actionData;
        }

        /// <summary>
        /// Links by NodeID, so the child's NodeID must already be set; the child does not need to
        /// be in aiNodes yet.
        /// </summary>
        private void LinkNodes(FlowChartNode parent, FlowChartNode child)
        {
            parent.Links.Add(new AIDecisionTreeLink(parent.NodeID, child.NodeID));
        }

        /// <summary>
        /// Walks the sets in order. Each set gets a conditional node under the root, and each
        /// action set gets an action node with one targeting child. For example, a set whose
        /// ability action comes before a two-ability package action gives root 0, conditional 1,
        /// ability 2 with targeting 3, then package abilities 4 and 6 with targeting 5 and 7.
        /// </summary>
        public AIDecisionTreeData GenerateDecisionTree()
        {
            AIDecisionTreeData aiDecisionData = new AIDecisionTreeData();
            AIDecisionTreeDataComponent aiComponent = new AIDecisionTreeDataComponent();
            aiDecisionData.Component = aiComponent;
            List<FlowChartNode> aiNodes = new List<FlowChartNode>();

            // make the root node
            AIConditionalNode rootNode = CreateRootNode(aiNodes);

            // for each conditional action set
            for (int conditionalActionSetCounter = 0; conditionalActionSetCounter < ConditionalActionSets.Count; ++conditionalActionSetCounter)
            {
                AIConditionalActionSet conditionalActionSet = ConditionalActionSets[conditionalActionSetCounter];
                AIConditionalNode conditionalNode = CreateDecisionTreeConditionalNode(conditionalActionSet, rootNode, aiNodes);

                // for each action set
                for (int actionCounter = 0; actionCounter < conditionalActionSet.ActionSets.Count; ++actionCounter)
                {
                    AIActionSet actionSet = conditionalActionSet.ActionSets[actionCounter];
                    
                    // Package
                    if (!DataObject.IsNullOrEmpty(actionSet.AbilityPackageReference))
                    {
                        for (int packageCounter = 0; packageCounter < actionSet.AbilityPackageReference.Abilities.Count; ++packageCounter)
                        {
                            // Each ability in the package becomes its own action node with its own
                            // targeting child, all sharing the set's cooldown and movement rule.
                            AIActionData actionData = CreateDecisionTreeActionDataNode(actionSet.AbilityPackageReference.Abilities[packageCounter], actionSet.Cooldown, actionSet.AllowedMovementToTarget, conditionalNode, aiNodes);
                            CreateDecisionTreeAITargetingDataNode(conditionalActionSet, actionSet, actionData, aiNodes);
                        }
                    }
                    // Ability
                    else if (!DataObject.IsNullOrEmpty(actionSet.AbilityReference))
                    {
                        AIActionData abilityActionData = CreateDecisionTreeActionDataNode(actionSet.AbilityReference, actionSet.Cooldown, actionSet.AllowedMovementToTarget, conditionalNode, aiNodes);
                        CreateDecisionTreeAITargetingDataNode(conditionalActionSet, actionSet, abilityActionData, aiNodes);
                    }
                    // Item
                    else if (!DataObject.IsNullOrEmpty(actionSet.ConsumableReference))
                    {
                        AIActionData consumableActionData = CreateDecisionTreeActionDataNode(actionSet.ConsumableReference, actionSet.Cooldown, actionSet.AllowedMovementToTarget, conditionalNode, aiNodes);
                        CreateDecisionTreeAITargetingDataNode(conditionalActionSet, actionSet, consumableActionData, aiNodes);
                    }
                    // We currently handle the following action types differently: Attack and the weapon set swaps
                    // these should stay as actions with no target or ability
                    else if (actionSet.ActionType == CustomAIActionType.SwapToWeaponSetOne ||
                        actionSet.ActionType == CustomAIActionType.SwapToWeaponSetTwo ||
                        actionSet.ActionType == CustomAIActionType.SwapToWeaponSetThree ||
                        actionSet.ActionType == CustomAIActionType.SwapToWeaponSetFour ||
                        actionSet.ActionType == CustomAIActionType.Attack)
                    {
                        AIActionData actionData = CreateDecisionTreeActionDataNode(actionSet.ActionType, actionSet.Cooldown, actionSet.AllowedMovementToTarget, conditionalNode, aiNodes);
                        CreateDecisionTreeAITargetingDataNode(conditionalActionSet, actionSet, actionData, aiNodes);
                    }
                }
            }

            aiDecisionData.Nodes = aiNodes;
            aiDecisionData.ID = Guid;
            return aiDecisionData;
        }

        #endregion

        /// <summary>
        /// Removes entries that can't produce actions and links each remaining set to this
        /// behavior. Loops run backwards so that RemoveAt never shifts an index still to be
        /// visited.
        /// </summary>
        public void ValidateBehavior()
        {
            Boolean changed = false;

            for (Int32 index = ConditionalActionSets.Count - 1; index >= 0; index--)
            {
                AIConditionalActionSet conditionalActionSet = ConditionalActionSets[index];
                conditionalActionSet.SetParentBehavior(this);
                for (Int32 setIndex = conditionalActionSet.ConditionalSets.Count - 1; setIndex >= 0; setIndex--)
                {
                    AIConditionalSet conditionalSet = conditionalActionSet.ConditionalSets[setIndex];
                    // A conditional set with no game data is removed. If that leaves none, the
                    // whole action set is removed and changed is set.
                    if (DataObject.IsNullOrEmpty(conditionalSet.ConditionalSet))
                    {
                        conditionalActionSet.ConditionalSets.RemoveAt(setIndex);
                        if (conditionalActionSet.ConditionalSets.Count == 0)
                        {
                            ConditionalActionSets.RemoveAt(index);
                            changed = true;
                            // The list is empty here, so setIndex was 0 and continue ends the
                            // inner loop.
                            continue;
                        }
                    }
                    for (Int32 setActionIndex = conditionalActionSet.ActionSets.Count - 1; setActionIndex >= 0; setActionIndex--)
                    {
                        AIActionSet actionSet = conditionalActionSet.ActionSets[setActionIndex];
                        // Only UseAbility and UseItem need a reference; Attack and weapon swaps
                        // without one are kept. Removals in this loop do not set changed, so they
                        // are not logged.
                        if (DataObject.IsNullOrEmpty(actionSet.AbilityReference) &&
                            DataObject.IsNullOrEmpty(actionSet.AbilityPackageReference) &&
                            DataObject.IsNullOrEmpty(actionSet.ConsumableReference))
                        {
                            if (actionSet.ActionType == CustomAIActionType.UseAbility ||
                                actionSet.ActionType == CustomAIActionType.UseItem)
                            {
                                conditionalActionSet.ActionSets.RemoveAt(setActionIndex);
                                if (conditionalActionSet.ActionSets.Count == 0)
                                {
                                    ConditionalActionSets.RemoveAt(index);
                                    // Setting setIndex to 0 makes this the last pass over the
                                    // conditional sets of the removed action set.
                                    setIndex = 0;
                                }
                            }
                        }
                    }
                }
            }

            if(changed)
            {
                // Logs once per call with the behavior's name, however many sets were removed.
                UnityEngine.Debug.LogError("Custom AI Behavior found with invalid nodes: " + Name);
            }
        }

        /// <summary>
        /// The first match in list order wins. A set whose conditionals pass but whose
        /// GetActionToCall returns null is skipped, and null is returned if no set yields an
        /// action. For example, if A fails, B passes with no action and C passes with action X, the
        /// result is X.
        /// </summary>
        public AIActionSet GetBestActionSet(AIController aiController)
        {
            // GetComponent returns null if the controller's object has no CharacterStats, and that
            // null is passed on to GetActionToCall.
            CharacterStats characterStats = aiController.GetComponent<CharacterStats>();
            for (int i = 0; i < ConditionalActionSets.Count; ++i)
            {
                AIConditionalActionSet conditionalActionSet = ConditionalActionSets[i];
                Boolean passesConditionals = conditionalActionSet.DoConditionalsPass();
                if (passesConditionals)
                {
                    AIActionSet actionSet = conditionalActionSet.GetActionToCall(characterStats);
                    if (actionSet != null)
                    {
                        return actionSet;
                    }
                }
            }
            return null;
        }

        #region IPersistentData implementation

        /// <summary>
        /// An owner can use these two calls the way Save uses them for each action set, writing the
        /// version and type guid ahead of the data.
        /// </summary>
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        /// <summary>
        /// The value written here is the version that Load later receives and checks against its
        /// three cases.
        /// </summary>
        public virtual int GetSaveVersion()
        {
            return CustomAIBehavior.SaveVersion;
        }
        #endregion
    }
}
