/*
 * A bundle of data definitions read from one JSON file: the subclass names its list field after
 * the file's top-level property ("Quests", "ChatterFiles", "AIDecisionTrees") and returns it as
 * DataObjects. The serializer resolves "$type" names, fills non-public members, and reads game
 * data components with their own Parse, as in the game data bundles. LookupTable maps IDs to
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OEIFormats;
using UnityEngine;

using Game;

namespace Onyx
{
	public abstract class DataBundle<DataType> : IDataBundle<DataType> where DataType : class, IDataObject
	{
		private static JsonSerializer s_jsonSerializer = null;

		private Dictionary<Guid, DataType> m_lookupTable = new Dictionary<Guid, DataType>();

		public abstract List<DataType> DataObjects { get; }

		public Dictionary<Guid, DataType> LookupTable
		{
			get { return m_lookupTable; }
		}

		public void RebuildLookupTable()
		{
			IDataBundleUtilities.RebuildLookupTable<DataType>(this);
		}

		public static BundleType LoadJson<BundleType>(string filename) where BundleType : DataBundle<DataType>, new()
		{
			if (File.Exists(filename))
			{
				using (StreamReader streamReader = new StreamReader(filename))
				{
					using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
					{
						try
						{
							BundleType bundle = Serializer.Deserialize<BundleType>(jsonReader);
							if (bundle != null)
							{
								bundle.RebuildLookupTable();
								return bundle;
							}
						}
						catch (Exception e)
						{
							Debug.LogException(e);
							UIDebug.LogOnScreenWarning("Failed to load data bundle '" + filename + "'.",
								UIDebug.Department.None, 30.0f);
						}
					}
				}
			}

			return new BundleType(); // If non-existent file or error reading
		}

		internal static JsonSerializer Serializer
		{
			get
			{
				if (s_jsonSerializer == null)
				{
					s_jsonSerializer = new JsonSerializer();
					s_jsonSerializer.TypeNameHandling = TypeNameHandling.Auto;
#pragma warning disable 618
					s_jsonSerializer.ContractResolver = new DefaultContractResolver()
						{ DefaultMembersSearchFlags = System.Reflection.BindingFlags.NonPublic |
							System.Reflection.BindingFlags.Public |
							System.Reflection.BindingFlags.Instance };
#pragma warning restore 618
					s_jsonSerializer.Converters.Add(new GameDataObjectConverter());
					s_jsonSerializer.Converters.Add(new GameDataComponentConverter());
				}
				return s_jsonSerializer;
			}
		}

		/// <summary>
		/// Reads a game data object: "$type" first, then its debug name and ID, then its
		/// "Components" array, which the object's own Parse reads up to the object's end.
		/// </summary>
		private class GameDataObjectConverter : JsonConverter
		{
			public override bool CanWrite
			{
				get { return false; }
			}

			public override bool CanConvert(Type objectType)
			{
				return typeof(GameDataObject).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}
				JsonTextReader jsonReader = (JsonTextReader)reader;
				GameDataObject gameDataObject = null;
				while (jsonReader.Read() && jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = (string)jsonReader.Value;
					if (gameDataObject == null)
					{
						string typeName = "$type".Equals(propertyName) ? jsonReader.ReadAsString() : null;
						Type type = typeName == null ? null : Type.GetType(typeName);
						gameDataObject = type == null ? null : Activator.CreateInstance(type, true) as GameDataObject;
						if (gameDataObject == null)
						{
							throw new GameDataBundleLoadException("The first property on a game data object must be the '$type' of a game data object, not '" + (typeName ?? propertyName) + "'.");
						}
					}
					else if (GameDataObject.DebugNameTag.Equals(propertyName))
					{
						gameDataObject.DebugName = jsonReader.ReadAsString();
					}
					else if (GameDataObject.IDTag.Equals(propertyName))
					{
						gameDataObject.ID = new Guid(jsonReader.ReadAsString());
					}
					else if (GameDataObject.ComponentsTag.Equals(propertyName))
					{
						gameDataObject.Parse(jsonReader, false);
						break;
					}
					else
					{
						jsonReader.Skip();
					}
				}
				return gameDataObject;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Reads a component written as in a game data object's "Components" array: "$type"
		/// first, then the properties its Parse reads.
		/// </summary>
		private class GameDataComponentConverter : JsonConverter
		{
			public override bool CanWrite
			{
				get { return false; }
			}

			public override bool CanConvert(Type objectType)
			{
				return typeof(GameDataComponent).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}
				JsonTextReader jsonReader = (JsonTextReader)reader;
				jsonReader.Read();
				if (jsonReader.TokenType != JsonToken.PropertyName || !"$type".Equals(jsonReader.Value as string))
				{
					throw new GameDataBundleLoadException("The first property on a component must be '$type'.");
				}
				string typeName = jsonReader.ReadAsString();
				Type type = Type.GetType(typeName);
				GameDataComponent component = type == null ? null : Activator.CreateInstance(type) as GameDataComponent;
				if (component == null)
				{
					throw new GameDataBundleLoadException("Component of unknown type '" + typeName + "'.");
				}
				component.Parse(jsonReader);
				return component;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
