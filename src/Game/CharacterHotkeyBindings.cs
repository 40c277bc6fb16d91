/*
 * The abilities a character has bound to hotkeys (key to ability ID), saved with the character.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// ShouldSave returns false when no keys are bound, so a character with an empty AbilityHotkeys
	/// map writes no block for this type.
	/// </summary>
	public class CharacterHotkeyBindings : MonoBehaviour, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("4e7b2c9d-0a58-4f13-8d6e-b3c1f5a7e902");

		public Dictionary<KeyControl, Guid> AbilityHotkeys = new Dictionary<KeyControl, Guid>();

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return AbilityHotkeys.Count > 0; }
		public void PostLoad() { }

		/// <summary>
		/// Writes an int count, then for each binding the key's serial string followed by the
		/// ability Guid; Load reads the same fields in the same order.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.WriteInt(AbilityHotkeys.Count);
			foreach (KeyValuePair<KeyControl, Guid> pair in AbilityHotkeys)
			{
				writer.Write(pair.Key.GetSerialString());
				writer.WriteGuid(pair.Value);
			}
		}

		public void Load(BinaryReader reader, int version)
		{
			// Clearing first makes a load replace the current bindings; a serial string that
			// repeats in the stream overwrites the earlier entry through the indexer.
			AbilityHotkeys.Clear();
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i) AbilityHotkeys[new KeyControl(reader.ReadString())] = reader.ReadGuid();
		}

		public void SaveJson(StringBuilder writer)
		{
			// Writes comma-separated name/value entries, the key's serial string as the name and
			// the Guid as the value; the first flag keeps a comma from going before the first
			// entry.
			bool first = true;
			foreach (KeyValuePair<KeyControl, Guid> pair in AbilityHotkeys)
			{
				if (!first) writer.WriteJsonComma();
				writer.WriteJsonGuid(pair.Key.GetSerialString(), pair.Value);
				first = false;
			}
		}

		public void LoadJson(JsonTextReader reader)
		{
			AbilityHotkeys.Clear();
			// Reads tokens until the object closes; each property name becomes a KeyControl, and
			// the next token is read as a string and parsed as the Guid.
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
				if (reader.TokenType == JsonToken.PropertyName)
				{
					var key = new KeyControl((string)reader.Value);
					AbilityHotkeys[key] = new Guid(reader.ReadAsString());
				}
		}
	}
}
