/*
 * Keeps the AI data the game loaded (behaviours and decision trees, by ID) and makes the running
 * pieces from it: a behaviour for a behaviour's data (its parameters are made by whoever listens
 * to OnBehaviorCreated), and a state for a chart node, of the state class registered for the
 * node's component type. Made states carry an ID above 0 so that the resource manager hands them
 * back when they are left.
 */
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    public class AIManager
    {
        public static event Action<AIBehavior> OnBehaviorCreated;
        public static event Action<AIDecisionTreeData> OnDecisionTreeModified;

        private readonly Dictionary<Guid, AIBehaviorData> m_behaviors = new Dictionary<Guid, AIBehaviorData>();
        private readonly Dictionary<Guid, AIDecisionTreeData> m_decisionTrees = new Dictionary<Guid, AIDecisionTreeData>();
        private readonly Dictionary<Type, Type> m_stateTypes = new Dictionary<Type, Type>();
        private int m_nextStateID = 1;

        public void RegisterAIStateType(Type componentType, Type stateType) { m_stateTypes[componentType] = stateType; }

        public void AddAIBehaviorData(List<AIBehaviorData> behaviors)
        {
            foreach (AIBehaviorData data in behaviors) if (data != null) m_behaviors[data.ID] = data;
        }

        public void AddAIDecisionTreeData(List<AIDecisionTreeData> trees)
        {
            foreach (AIDecisionTreeData data in trees) if (data != null) m_decisionTrees[data.ID] = data;
        }

        public void ClearAIBehaviorData() { m_behaviors.Clear(); }
        public void ClearAIDecisionTreeData() { m_decisionTrees.Clear(); }

        public AIBehaviorData GetAIBehaviorData(Guid id)
        {
            AIBehaviorData data;
            return m_behaviors.TryGetValue(id, out data) ? data : null;
        }

        public AIDecisionTreeData GetAIDecisionTreeData(Guid id)
        {
            AIDecisionTreeData data;
            return m_decisionTrees.TryGetValue(id, out data) ? data : null;
        }

        public IEnumerable<AIBehaviorData> GetAllAIBehaviorData() { return m_behaviors.Values; }


        public AIBehavior AllocateAIBehavior(AIBehaviorData data)
        {
            AIBehavior behavior = new AIBehavior(data);
            if (OnBehaviorCreated != null) OnBehaviorCreated(behavior);
            return behavior;
        }

        public void FreeAIBehavior(AIBehavior behavior)
        {
            if (behavior != null) behavior.Reset();
        }

        public AIState AllocateAIState(AIStateData stateData)
        {
            Type stateType;
            if (stateData == null || stateData.Component == null || !m_stateTypes.TryGetValue(stateData.Component.GetType(), out stateType)) return null;
            AIState state = (AIState)Activator.CreateInstance(stateType);
            state.SetID(m_nextStateID++);
            return state;
        }

        public void FreeAIState(AIState state)
        {
            if (state == null) return;
            state.Reset();
            state.SetID(0);
        }
    }
}
