/*
 * Reads a rectangle from a JSON object as two Vector2 values, TopLeft and Size, and converts
 * implicitly to a Unity Rect. It has no references to resolve, so Parse is its only setup step.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using UnityEngine;

    public class RectData : GameDataStructure
    {
        public RectData()
        {
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    // A property token whose value is not a string is skipped.
                    if (str == null)
                    {
                        continue;
                    }
                    // Through the negated test, every name except TopLeft either fills Size or
                    // goes back to the loop; only TopLeft reaches the assignment after this block.
                    if (!(str == "TopLeft"))
                    {
                        if (str == "Size")
                        {
                            this.Size = GameDataObject.ParseVector2(jsonReader);
                        }
                        continue;
                    }
                    this.TopLeft = GameDataObject.ParseVector2(jsonReader);
                    continue;
                }
                if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Rect(position, size) makes TopLeft the x/y origin and Size the width/height. For
        /// example, TopLeft (10, 20) with Size (100, 50) gives xMax 110 and yMax 70. A null
        /// rectData throws NullReferenceException.
        /// </summary>
        public static implicit operator Rect(RectData rectData)
        {
            return new Rect(rectData.TopLeft, rectData.Size);
        }

        public Vector2 TopLeft { get; private set; }

        public Vector2 Size { get; private set; }
    }
}
