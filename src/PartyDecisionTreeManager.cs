using Game;
using Game.GameData;
using System.Collections.Generic;

/// <summary>
/// A Singleton that can be used to get decision trees by class
/// </summary>
public class PartyDecisionTreeManager
{
    //Class decision trees by class
    private Dictionary<CharacterClassGameData, List<Onyx.AIDecisionTreeData>> m_decisionTreeLookup;

    private static PartyDecisionTreeManager s_decisionTreeManager;
    private PartyDecisionTreeManager()
    {
        //Setup decision tree lookup
        var characterClasses = CustomGameDataLookup.GetAllClasses();
        m_decisionTreeLookup = new Dictionary<CharacterClassGameData, List<Onyx.AIDecisionTreeData>>(characterClasses.Count);
        foreach (var characterClass in characterClasses)
        {
            m_decisionTreeLookup.Add(characterClass, new List<Onyx.AIDecisionTreeData>());
        }
    }

    /// <summary>
    /// Get the list of decision trees associated with a party member
    /// </summary>
    /// <param name="buffer">The list that decision trees should be added to</param>
    /// <param name="characterClass">The subject character's class</param>
    public void GetClassDecisionTrees(List<Onyx.AIDecisionTreeData> buffer, CharacterClassGameData characterClass)
    {
        List<Onyx.AIDecisionTreeData> decisionTreesForClass;
        bool doesClassHaveDecisionTrees = m_decisionTreeLookup.TryGetValue(characterClass, out decisionTreesForClass);
        if (doesClassHaveDecisionTrees)
        {
            buffer.AddRange(decisionTreesForClass);
        }
    }


    /// <summary>
    /// Occurs when any Decision Tree is modified in the Battle Editor. Adds decision trees to our lookup dictionary.
    /// </summary>
    /// <param name="decisionTree">Decision tree.</param>
    public void OnDecisionTreeModified(Onyx.AIDecisionTreeData decisionTree)
    {
        //Set for class
        var component = decisionTree.Component as Game.GameData.AIDecisionTreeDataComponent;
        if (component != null)
        {
            var characterClass = component.CharacterClass;
            if (!m_decisionTreeLookup.ContainsKey(characterClass))
            {
                m_decisionTreeLookup.Add(characterClass, new List<Onyx.AIDecisionTreeData> { decisionTree });
            }
            else
            {
                List<Onyx.AIDecisionTreeData> dtreesForClass;
                m_decisionTreeLookup.TryGetValue(component.CharacterClass, out dtreesForClass);
                if (!dtreesForClass.Contains(decisionTree))
                {
                    dtreesForClass.Add(decisionTree);
                }
            }
        }
    }

    public static PartyDecisionTreeManager Instance
    {
        get
        {
            if (s_decisionTreeManager == null)
            {
                s_decisionTreeManager = new PartyDecisionTreeManager();
            }
            return s_decisionTreeManager;
        }
    }

}
