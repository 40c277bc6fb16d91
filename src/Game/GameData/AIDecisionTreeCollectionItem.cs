/*
 * Reads one collection entry from JSON. Parse walks the reader's tokens, and when it meets the
 * AIDecisionTree property it builds a fresh reference and gives it the value that ParseReference
 * reads. It stops at the next end of an object.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class AIDecisionTreeCollectionItem : Onyx.GameDataStructure
    {
        public AIDecisionTreeCollectionItem() :
            base()
        {
        }

        public Onyx.AIDecisionTreeReference AIDecisionTree
        {
            get;
            private set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    // Other property names are not matched here; the loop just moves on to the
                    // next token.
                    if (name.Equals("AIDecisionTree"))
                    {
                        this.AIDecisionTree = new Onyx.AIDecisionTreeReference();
                        this.AIDecisionTree.Assign(Onyx.GameDataObject.ParseReference(jsonReader));
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
