// Stands in for the maker's OEIFormats core: data-object contract, colour, design-tool entries and the shared JSON loader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace OEIFormats
{
	/// <summary>Anything kept in a data bundle and found by its Guid.</summary>
	public interface IDataObject
	{
		Guid ID { get; }
	}

	public class OEIColor
	{
		public float R;
		public float G;
		public float B;
		public float A;

		public OEIColor()
		{
		}

		public OEIColor(float a, float r, float g, float b)
		{
			A = a;
			R = r;
			G = g;
			B = b;
		}
	}

	/// <summary>Reads one JSON file into a format class, as the bundle readers do ($type names where the declared type differs).</summary>
	public static class FormatJson
	{
		static JsonSerializer s_serializer;

		public static JsonSerializer Serializer
		{
			get
			{
				if (s_serializer == null)
				{
					s_serializer = new JsonSerializer();
					s_serializer.TypeNameHandling = TypeNameHandling.Auto;
#pragma warning disable 618
					s_serializer.ContractResolver = new DefaultContractResolver { DefaultMembersSearchFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance };
#pragma warning restore 618
				}
				return s_serializer;
			}
		}

		/// <summary>The file's object, or null when the file is missing.</summary>
		public static T Load<T>(string filename) where T : class
		{
			if (!File.Exists(filename))
				return null;
			using (StreamReader reader = new StreamReader(filename))
			using (JsonTextReader jsonReader = new JsonTextReader(reader))
				return Serializer.Deserialize<T>(jsonReader);
		}

		public static void Save(object value, string filename)
		{
			string folder = Path.GetDirectoryName(filename);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			using (StreamWriter writer = new StreamWriter(filename))
			using (JsonTextWriter jsonWriter = new JsonTextWriter(writer) { Formatting = Formatting.Indented })
				Serializer.Serialize(jsonWriter, value);
		}
	}
}

namespace OEIFormats.Tools
{
	/// <summary>One design-source file known to the editor's lookup cache.</summary>
	public class GameDataEntry
	{
		public Guid ID { get; set; }
		public string DisplayName { get; set; }
		public Guid DataType { get; set; }
		public uint Package { get; set; }
		public string Filename { get; set; }
		public DateTime LastWriteTime { get; set; }

		public GameDataEntry()
		{
		}

		public GameDataEntry(Guid id, string displayName, Guid dataType, uint package, string filename, DateTime lastWriteTime)
		{
			ID = id;
			DisplayName = displayName;
			DataType = dataType;
			Package = package;
			Filename = filename;
			LastWriteTime = lastWriteTime;
		}
	}

	/// <summary>A manifest: which bundle file holds each flow chart.</summary>
	public class ManifestData
	{
		public class Entry
		{
			public Guid ID { get; set; }
			public string Filename { get; set; }
		}

		public List<Entry> Entries { get; set; } = new List<Entry>();

		public static ManifestData LoadJson(string filename)
		{
			return FormatJson.Load<ManifestData>(filename) ?? new ManifestData();
		}
	}
}

namespace OEIFormats.Localization
{
	/// <summary>The editor's lookup cache file: every known design-source entry.</summary>
	public class GameDataEntryLookup
	{
		public List<OEIFormats.Tools.GameDataEntry> Entries { get; set; } = new List<OEIFormats.Tools.GameDataEntry>();

		public static GameDataEntryLookup Load(string filename)
		{
			return FormatJson.Load<GameDataEntryLookup>(filename) ?? new GameDataEntryLookup();
		}

		public static void Save(GameDataEntryLookup lookup, string filename)
		{
			FormatJson.Save(lookup, filename);
		}
	}
}

namespace OEIFormats.GameData
{
	/// <summary>The header of one design-source game data file (.gamedata): its ID, name, type and package.</summary>
	public class GameData
	{
		public Guid ID { get; set; }
		public string DebugName { get; set; }
		public Guid DataType { get; set; }
		public uint Package { get; set; }
		[JsonIgnore]
		public string DisplayName { get; set; }

		public static GameData Load(string filename)
		{
			GameData data = FormatJson.Load<GameData>(filename);
			if (data != null)
				data.DisplayName = string.IsNullOrEmpty(data.DebugName) ? Path.GetFileNameWithoutExtension(filename) : data.DebugName;
			return data;
		}
	}
}
