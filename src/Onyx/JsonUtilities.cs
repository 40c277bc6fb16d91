/*
 * Skips one JSON value by reading tokens and tracking array and object nesting separately. It
 * returns on the first token after which both depths are back to zero. For example, from just
 * before a StartObject it reads StartObject (depth 1), the contents, then EndObject (depth 0), and
 * stops with the reader on EndObject.
 */
using System;
using Newtonsoft.Json;

namespace Onyx
{
    public static class JsonUtilities
    {
        /// <summary>
        /// The reader will not have moved assuming EndObject/EndArray retreived correctly
        /// Assumes reader just read the StartObject/StartArray token
        /// </summary>
        public static void DiscardNextBlock(JsonTextReader jsonReader)
        {
            int bracketCount = jsonReader.TokenType == JsonToken.StartArray ? 1 : 0;
            int curlyBracketCount = jsonReader.TokenType == JsonToken.StartObject ? 1 : 0;
            while (jsonReader.Read())
            {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.StartArray:
                        ++bracketCount;
                        break;
                    case JsonToken.StartObject:
                        ++curlyBracketCount;
                        break;
                    case JsonToken.EndArray:
                        --bracketCount;
                        break;
                    case JsonToken.EndObject:
                        --curlyBracketCount;
                        break;
                }

                // A closing token before its matching opening token makes a depth negative, and
                // that is reported as FormatException. If the input simply runs out, the loop ends
                // without an error.
                if (curlyBracketCount < 0)
                {
                    throw new FormatException("Mismatched StartObject/EndObject tokens.");
                }
                if (bracketCount < 0)
                {
                    throw new FormatException("Mismatched StartArray/EndArray tokens.");
                }
                if (curlyBracketCount == 0 && bracketCount == 0)
                {
                    return;
                }
            }
        }
    }
}
