/*
 * The game's global variables: named integers that scripts, conversations and quests set and
 * test. Their names and starting values come from the global variables bundles of the design
 * data; a name that was never declared reads as -1 (or throws in Rethrow mode). The values are
 * saved with the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using OEIFormats.GlobalVariables;
using Onyx;
using UnityEngine;

namespace Game
{
	public class GlobalVariables : SingletonBehavior<GlobalVariables>, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("9a3c6e1d-2b47-4f58-8c0e-71d4a5b3e9f2");
		public const int InvalidValue = -1;

		/// <summary>Each declared variable's starting value, by name.</summary>
		static Dictionary<string, int> s_metadata;

		readonly Dictionary<string, int> m_values = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		public static Dictionary<string, int> Metadata
		{
			get
			{
				if (s_metadata == null) LoadMetadata();
				return s_metadata;
			}
		}

		static void LoadMetadata()
		{
			s_metadata = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			string folder = FileUtility.CombinePath(Application.dataPath, "exported/design/globalvariables");
			if (!Directory.Exists(folder)) return;
			foreach (string file in Directory.GetFiles(folder))
				foreach (GlobalVariablesData data in GlobalVariablesBundle.LoadJson(file).DataObjects)
					foreach (GlobalVariablesData.GlobalVariable variable in data.GlobalVariables)
						s_metadata[variable.Tag] = variable.InitialValue;
		}

		/// <summary>The designers' notes on a variable; the bundles carry none, so this is empty.</summary>
		public static string GetComments(string name) { return string.Empty; }

		/// <summary>True for variables that the previous game's history sets (those its default history holds).</summary>
		public static bool IsPillars1Variable(string name)
		{
			LegacyGameHistory history = LegacyGameHistoryManager.DefaultHistory;
			return name != null && history != null && history.LegacyValues.ContainsKey(name);
		}

		public int GetVariable(string name) { return GetVariable(name, ExceptionMode.Catch); }

		public int GetVariable(string name, ExceptionMode exceptionMode)
		{
			int value;
			if (name != null && (m_values.TryGetValue(name, out value) || Metadata.TryGetValue(name, out value))) return value;
			if (exceptionMode == ExceptionMode.Rethrow || exceptionMode == ExceptionMode.RethrowExceptFinal)
				throw new KeyNotFoundException("Global variable '" + name + "' does not exist.");
			return InvalidValue;
		}

		public void SetVariable(string name, int value)
		{
			if (!string.IsNullOrEmpty(name)) m_values[name] = value;
		}

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { }

		public void Save(BinaryWriter writer)
		{
			writer.WriteInt(m_values.Count);
			foreach (KeyValuePair<string, int> pair in m_values)
			{
				writer.Write(pair.Key);
				writer.WriteInt(pair.Value);
			}
		}

		public void Load(BinaryReader reader, int version)
		{
			m_values.Clear();
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i) m_values[reader.ReadString()] = reader.ReadInt();
		}

		public void SaveJson(StringBuilder writer)
		{
			writer.WriteJsonArrayBegin("Values");
			bool first = true;
			foreach (KeyValuePair<string, int> pair in m_values)
			{
				if (!first) writer.WriteJsonComma();
				writer.WriteJsonObjectBegin();
				PersistentUtils.WriteJsonString(writer, "Name", pair.Key);
				writer.WriteJsonComma();
				writer.WriteJsonInt("Value", pair.Value);
				writer.WriteJsonObjectEnd();
				first = false;
			}
			writer.WriteJsonArrayEnd();
		}

		public void LoadJson(JsonTextReader reader)
		{
			m_values.Clear();
			string name = null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Name") name = reader.ReadAsString();
				else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Value" && name != null) m_values[name] = reader.ReadAsInt32() ?? 0;
				else if (reader.TokenType == JsonToken.EndArray) break;
			}
		}
	}
}
