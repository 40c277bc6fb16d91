/*
 * A vendor: the store keeper whose data names it and its store's icon, the rates it buys and sells
 * at (the first of its conditional rates whose condition holds now), and the money it has to buy
 * with. Stores, inns and recruiters sit beside it and ask it for these.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Vendor : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName
    {
        public static readonly Guid TypeID = new Guid("b8d4f2a6-1e3c-4759-a0b8-6c2e9f4d1a37");
        public const int SaveVersion = 1;

        public VendorGameDataReference Data = new VendorGameDataReference();

        /// <summary>The money the vendor has to buy the party's goods with.</summary>
        public OnyxInt Money = 0;

        public VendorGameData GameData { get { return Data.Data; } }

        public string GetName() { return GameData != null ? GameData.GetVendorName() : name; }

        public string GetName(Gender gender) { return GameData != null ? GameData.GetVendorName(gender) : name; }

        public string GetLockedDescriptionText() { return GameData != null ? GameData.GetLockedDescriptionString() : string.Empty; }

        public VendorRatesGameData GetRates()
        {
            if (GameData != null && GameData.ConditionalRates != null)
                foreach (ConditionalizedVendorRates rates in GameData.ConditionalRates)
                    if (rates != null && ScriptManager.EvaluateExpression(rates.Condition, gameObject)) return rates.Rates;
            return VendorRatesGameData.Empty;
        }

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return true; }
        public void Save(BinaryWriter writer) { PersistentUtils.WriteInt(writer, Money); }
        public void SaveJson(StringBuilder writer) { PersistentUtils.WriteJsonInt(writer, "Money", Money); }

        public void Load(BinaryReader reader, int version)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            Money = PersistentUtils.ReadInt(reader);
        }

        public void LoadJson(JsonTextReader jsonReader) { SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion); }
    }
}
