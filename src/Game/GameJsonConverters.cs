/*
 * Two Newtonsoft.Json converters store game data objects by their Guid ID and rebuild them on read
 * by looking that ID up in ResourceManager. The first handles a single object as one ID value. The
 * second handles a List<T> as a JSON array of ID strings. CanConvert accepts T or its subclasses,
 * or List<T> and types it can be assigned to.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Game
{
    public class GameDataObjectConverter<T> : JsonConverter
        where T : Onyx.GameDataObject
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Onyx.DataObject)value).ID);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // reader.Value must be a Guid string; a malformed string makes the Guid constructor
            // throw FormatException, and a null token throws ArgumentNullException.
            Guid id = new Guid((string)reader.Value);
            return ResourceManager.GetGameDataObject(id);
        }
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }
    }

    public class GameDataObjectListConverter<T> : JsonConverter
        where T : Onyx.GameDataObject
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();

            var list = (List<T>)value;
            foreach(var data in list)
            {
                writer.WriteValue(data.ID);
            }

            writer.WriteEndArray();
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var val = new List<T>();

            // The reader starts on StartArray. Each Read moves to the next ID string, and the loop
            // stops on EndArray, which leaves the reader on the array's closing token.
            while(reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                Guid id = new Guid((string)reader.Value);
                val.Add(ResourceManager.GetGameDataObject<T>(id));
            }

            return val;
        }
        public override bool CanConvert(Type objectType)
        {
            return typeof(List<T>).IsAssignableFrom(objectType);
        }
    }
}
