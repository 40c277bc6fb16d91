/*
 * What the save and load menus show of a saved game without loading it: its file and user names,
 * the game's ID, the save format version, the packages it was played with, whether the game
 * was finished and the map it was saved on. It is written beside the save's other files as metadata.sav and read back from
 * the folder a save is extracted to.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	public class SaveGameMetadata : IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("5d8b2a4e-7c1f-4e36-9a0b-3f6e2d9c1b74");
		public const string MetadataFileName = "metadata.sav";
		/// <summary>The save format this build writes; loading accepts 1 to 7.</summary>
		public const int CurrentSaveGameVersion = 7;

		/// <summary>How much of a save the menus read: everything, or the text only.</summary>
		public enum SizeStyle
		{
			Full,
			TextOnly,
		}

		public string FileName = string.Empty;
		public string UserSaveName = string.Empty;
		public Guid SaveGameID;
		public int SaveGameVersion = CurrentSaveGameVersion;
		public ProductPackage ProductPackage = ProductPackage.BaseGame;
		public bool GameComplete;
		public DateTime RealTimestamp;
		public string SceneName = string.Empty;

		public static SaveGameMetadata CreateSaveGameMetadata(string fileName, string userSaveName, string folder)
		{
			var metadata = new SaveGameMetadata
			{
				FileName = fileName,
				UserSaveName = userSaveName ?? string.Empty,
				SaveGameID = GameState.PlayerCharacter != null ? GameState.PlayerCharacter.SessionID : Guid.NewGuid(),
				ProductPackage = ProductConfiguration.ActivePackage,
				GameComplete = GameState.GameComplete,
				RealTimestamp = DateTime.Now,
				SceneName = GameState.Instance && GameState.Instance.CurrentMap != null ? GameState.Instance.CurrentMap.SceneName : string.Empty,
			};
			SaveLoadManager.SaveAllPersistentDataForStructure(metadata, FileUtility.CombinePath(folder, MetadataFileName));
			return metadata;
		}

		public static SaveGameMetadata ReadSaveGameMetadata(string folder, SizeStyle sizeStyle)
		{
			return SaveLoadManager.LoadPersistentStructureFromFile(FileUtility.CombinePath(folder, MetadataFileName)) as SaveGameMetadata;
		}

		/// <summary>A save can be loaded only where every package it was played with is active.</summary>
		public bool IsSaveValidForPackage(ProductPackage activePackages)
		{
			return (ProductPackage & ~activePackages) == 0;
		}

		public bool IsSaveValidForCurrentPackage() { return IsSaveValidForPackage(ProductConfiguration.ActivePackage); }

		/// <summary>Frees what the menus loaded for this save.</summary>
		public void Cleanup() { }

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { }

		public void Save(BinaryWriter writer)
		{
			writer.Write(UserSaveName);
			writer.WriteGuid(SaveGameID);
			writer.WriteInt(SaveGameVersion);
			writer.WriteInt((int)ProductPackage);
			writer.WriteBool(GameComplete);
			writer.Write(RealTimestamp.ToBinary());
			writer.Write(SceneName);
		}

		public void Load(BinaryReader reader, int version)
		{
			UserSaveName = reader.ReadString();
			SaveGameID = reader.ReadGuid();
			SaveGameVersion = reader.ReadInt();
			ProductPackage = (ProductPackage)reader.ReadInt();
			GameComplete = reader.ReadBool();
			RealTimestamp = DateTime.FromBinary(reader.ReadInt64());
			SceneName = reader.ReadString();
		}

		public void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonString(writer, "UserSaveName", UserSaveName);
			writer.WriteJsonComma();
			writer.WriteJsonGuid("SaveGameID", SaveGameID);
			writer.WriteJsonComma();
			writer.WriteJsonInt("SaveGameVersion", SaveGameVersion);
			writer.WriteJsonComma();
			writer.WriteJsonInt("ProductPackage", (int)ProductPackage);
			writer.WriteJsonComma();
			writer.WriteJsonBool("GameComplete", GameComplete);
			writer.WriteJsonComma();
			PersistentUtils.WriteJsonString(writer, "SceneName", SceneName);
		}

		public void LoadJson(JsonTextReader reader)
		{
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
			{
				if (reader.TokenType != JsonToken.PropertyName) continue;
				switch ((string)reader.Value)
				{
					case "UserSaveName": UserSaveName = reader.ReadAsString(); break;
					case "SaveGameID": SaveGameID = new Guid(reader.ReadAsString()); break;
					case "SaveGameVersion": SaveGameVersion = reader.ReadAsInt32() ?? 0; break;
					case "ProductPackage": ProductPackage = (ProductPackage)(reader.ReadAsInt32() ?? 1); break;
					case "GameComplete": GameComplete = reader.ReadAsBoolean() ?? false; break;
					case "SceneName": SceneName = reader.ReadAsString(); break;
				}
			}
		}
	}
}
