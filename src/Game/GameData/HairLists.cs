/*
 * Holds two lists of appearance pieces, one for hair and one for facial hair, each filled from a
 * JSON array by GameDataObject.ParseArray.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class HairLists : GameDataStructure
    {
        public HairLists()
            : base()
        {
        }

        /// <summary>
        /// The setters are public, so code outside Parse can replace either list; a list missing
        /// from the JSON stays null rather than empty.
        /// </summary>
        public AppearancePiece[] HairAppearancePieces { get; set; }
        public AppearancePiece[] FacialHairAppearancePieces { get; set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("HairAppearancePieces"))
                        HairAppearancePieces = GameDataObject.ParseArray<AppearancePiece>(jsonReader);
                    else if (propertyName.Equals("FacialHairAppearancePieces"))
                        FacialHairAppearancePieces = GameDataObject.ParseArray<AppearancePiece>(jsonReader);
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
