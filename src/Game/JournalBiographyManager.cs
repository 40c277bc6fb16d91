/*
 * Which entries of the journal's biography the player has unlocked, saved with the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	/// <summary>
	/// Holds a single AllUnlocked flag, which UnlockAll sets and nothing here clears, and carries
	/// it through saves in both binary and JSON form. The save hooks before and after do nothing,
	/// and ShouldSave always asks to be saved.
	/// </summary>
	public class JournalBiographyManager : SingletonBehavior<JournalBiographyManager>, IPersistentData, IPersistentDataJson
	{
		/// <summary>
		/// GetTypeID returns this value to identify this data.
		/// </summary>
		public static readonly Guid TypeID = new Guid("b5d0e8a1-7c24-4f6b-9e3a-1f8c2d6b4a70");

		public bool AllUnlocked { get; private set; }

		/// <summary>Unlocks every biography entry (a debug command).</summary>
		public void UnlockAll() { AllUnlocked = true; }

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { }
		public void Save(BinaryWriter writer) { writer.WriteBool(AllUnlocked); }
		public void Load(BinaryReader reader, int version) { AllUnlocked = reader.ReadBool(); }
		public void SaveJson(StringBuilder writer) { writer.WriteJsonBool("AllUnlocked", AllUnlocked); }

		public void LoadJson(JsonTextReader reader)
		{
			// Reads tokens until the current object ends. Only the AllUnlocked property is taken,
			// and a null value reads as false.
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
				if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "AllUnlocked") AllUnlocked = reader.ReadAsBoolean() ?? false;
		}
	}
}
