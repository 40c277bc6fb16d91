/*
 * The player's disposition: the points earned on each axis of character (each DispositionGameData).
 * An axis's rank is how many of its rank thresholds (DispositionGameData.Ranks, ascending) its points
 * have reached. Saved as the count of axes, then each axis's ID and points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    [Serializable]
    public class Disposition : IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Load compares the version it is given with this value and throws on any other.
        /// </summary>
        public const int SaveVersion = 1;
        public static readonly Guid TypeID = new Guid("571344c4-10fe-4fc5-acce-370b78475132");

        public enum Rank
        {
            None,
            Low,
            Medium,
            High,
        }

        /// <summary>The points of each axis.</summary>
        public Dictionary<DispositionGameData, int> Dispositions { get; private set; } = new Dictionary<DispositionGameData, int>();

        /// <summary>Gives every disposition axis in the game data an entry, at zero points when new.</summary>
        public void Init()
        {
            // Existing entries keep their points, so calling this after a load only adds the axes
            // that the save did not contain.
            List<DispositionGameData> all = new List<DispositionGameData>();
            ResourceManager.GetGameDataObjects(all);
            foreach (DispositionGameData disposition in all)
            {
                if (!Dispositions.ContainsKey(disposition))
                {
                    Dispositions.Add(disposition, 0);
                }
            }
        }

        public int GetRank(DispositionGameData disposition)
        {
            int points;
            // A null axis, an axis with no entry here, or an axis without thresholds all give 0,
            // which is Rank.None.
            if (disposition == null || !Dispositions.TryGetValue(disposition, out points) || disposition.Ranks == null)
            {
                return (int)Rank.None;
            }
            // The rank counts thresholds in order and stops at the first one not reached. For
            // example, with Ranks [10, 25, 50] and 30 points, 10 and 25 are reached and 50 is not,
            // so the rank is 2. With three thresholds the result runs from None to High.
            int rank = 0;
            while (rank < disposition.Ranks.Count && points >= disposition.Ranks[rank])
            {
                rank++;
            }
            return rank;
        }

        #region Persistence
        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return true; }

        public void Save(BinaryWriter writer)
        {
            // The count comes first so that Load knows how many ID and points pairs follow.
            PersistentUtils.WriteInt(writer, Dispositions.Count);
            foreach (KeyValuePair<DispositionGameData, int> pair in Dispositions)
            {
                // The axis is stored by its game-data ID, and Load resolves that ID back to the
                // object.
                PersistentUtils.WriteGuid(writer, pair.Key.ID);
                PersistentUtils.WriteInt(writer, pair.Value);
            }
        }

        public void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, "Dispositions");
            bool first = true;
            foreach (KeyValuePair<DispositionGameData, int> pair in Dispositions)
            {
                // A comma goes before every object except the first.
                if (!first)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                first = false;
                PersistentUtils.WriteJsonObjectBegin(writer);
                PersistentUtils.WriteJsonGuid(writer, "ID", pair.Key.ID);
                // This comma separates ID from Points inside one object.
                PersistentUtils.WriteJsonComma(writer);
                PersistentUtils.WriteJsonInt(writer, "Points", pair.Value);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
        }

        public void Load(BinaryReader reader, int version)
        {
            // Registration happens before the version check, so a save with the wrong version is
            // registered and then throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            if (version != SaveVersion)
            {
                throw new Exception("Invalid version number " + version + " passed into Disposition.");
            }
            // Clearing first makes the loaded values replace the current ones instead of merging
            // with them.
            Dispositions.Clear();
            int count = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < count; i++)
            {
                DispositionGameData disposition = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as DispositionGameData;
                // The points are read even when the ID does not resolve, which keeps the reader on
                // the next pair. Pairs whose axis is not found are dropped.
                int points = PersistentUtils.ReadInt(reader);
                if (disposition != null)
                {
                    Dispositions[disposition] = points;
                }
            }
            // Axes that are in the game data but missing from the save get an entry at zero
            // points.
            Init();
        }

        /// <summary>Reads the array that SaveJson writes: one object with ID and Points for each axis.</summary>
        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
            Dispositions.Clear();
            DispositionGameData disposition = null;
            // Start and end object tokens are skipped by the property-name check, so reading only
            // stops at the end of the array.
            while (jsonReader.Read() && jsonReader.TokenType != JsonToken.EndArray)
            {
                if (jsonReader.TokenType != JsonToken.PropertyName) continue;
                string property = (string)jsonReader.Value;
                // The resolved axis is kept until its Points property arrives, so this relies on
                // ID coming before Points, as SaveJson writes them.
                if (property == "ID") disposition = ResourceManager.GetGameDataObject(new Guid(jsonReader.ReadAsString())) as DispositionGameData;
                else if (property == "Points")
                {
                    int points = int.Parse(jsonReader.ReadAsString());
                    if (disposition != null) Dispositions[disposition] = points;
                }
            }
            Init();
        }
        #endregion
    }
}
