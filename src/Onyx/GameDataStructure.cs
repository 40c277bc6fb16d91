/*
 * A structured value inside a game data component (a list entry, a group of settings): it reads
 * its own JSON object in Parse and turns IDs into game data objects in UpdateReferences. The
 * Parse* helpers read the shared value formats, as GameDataObject defines them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using UnityEngine;

namespace Onyx
{
	[Serializable]
	public abstract class GameDataStructure
	{
		/// <summary>
		/// Reads this value's properties; called with the reader on the StartObject, returns with
		/// it on the matching EndObject. The base skips the object.
		/// </summary>
		public virtual void Parse(JsonTextReader jsonReader)
		{
			int depth = 1;
			while (depth > 0 && jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartObject)
				{
					++depth;
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					--depth;
				}
			}
		}

		/// <summary>
		/// Reads a property's object value into the given structure; the reader is on the
		/// property name. A null value leaves the structure as it is.
		/// </summary>
		public static void Parse(JsonTextReader jsonReader, GameDataStructure structure)
		{
			jsonReader.Read();
			if (jsonReader.TokenType == JsonToken.StartObject)
			{
				structure.Parse(jsonReader);
			}
		}

		public virtual void UpdateReferences(IGameDataProvider gameDataManager)
		{
		}

		/// <summary>
		/// Sets the references of an "Empty" stand-in to the Empty objects of their types.
		/// </summary>
		protected virtual void InitEmptyComponent()
		{
		}

		#region Parsing helpers

		protected static T[] ParseArray<T>(JsonTextReader jsonReader) where T : GameDataStructure, new()
		{
			return GameDataObject.ParseArray<T>(jsonReader);
		}

		protected static List<Guid> ParseGuidArray(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseGuidArray(jsonReader);
		}

		protected static List<int> ParseIntArray(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseIntArray(jsonReader);
		}

		protected static List<float> ParseFloatArray(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseFloatArray(jsonReader);
		}

		protected static List<OEIFormats.OEIColor> ParseColorArray(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseColorArray(jsonReader);
		}

		protected static OEIFormats.OEIColor ParseColor(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseColor(jsonReader);
		}

		protected static Vector2 ParseVector2(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseVector2(jsonReader);
		}

		protected static Guid ParseReference(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseReference(jsonReader);
		}

		protected static ConditionalExpression ParseConditional(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseConditional(jsonReader);
		}

		protected static Game.ConditionalScript ParseConditionalScript(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseConditionalScript(jsonReader);
		}

		protected static List<ScriptCall> ParseScript(JsonTextReader jsonReader)
		{
			return GameDataObject.ParseScript(jsonReader);
		}

		#endregion
	}
}
