/*
 * A bundle file of AI behaviours (design/ai/... *.aibehaviorbundle), read as JSON.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    public class AIBehaviorBundle : DataBundle<AIBehaviorData>
    {
        private List<AIBehaviorData> AIBehaviors = new List<AIBehaviorData>();

        public static new AIBehaviorBundle LoadJson(string filename)
        {
            return LoadJson<AIBehaviorBundle>(filename);
        }

        public override List<AIBehaviorData> DataObjects { get { return AIBehaviors; } }
    }
}
