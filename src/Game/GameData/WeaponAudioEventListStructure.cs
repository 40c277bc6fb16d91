/*
 * Pairs a WeaponType with a weapon audio event list. Parse stores the weapon type and the list's
 * GUID, and UpdateReferences, which must run afterwards, resolves that GUID into
 * WeaponAudioEventListData. It uses WeaponAudioEventListGameData.Empty when it finds no matching
 * object.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    /// <example>
    /// Example File Format:
    /// {
    ///     "$type": "Game.GameData.WeaponAudioEventListStructure, Game",
    ///     "WeaponType": "AntiMagicEntropyLance",
    ///     "WeaponAudioEventListDataID": "30c06301-f634-4349-8020-0b93b098c3ef"
    /// }
    /// </example>
    public class WeaponAudioEventListStructure : GameDataStructure
    {
        public WeaponAudioEventListStructure()
        {
        }

        #region Properties
        /// <summary>
        /// Read from the "WeaponType" name text, such as "AntiMagicEntropyLance" in the sample.
        /// </summary>
        public WeaponType WeaponType { get; private set; }
        public WeaponAudioEventListGameData WeaponAudioEventListData { get; private set; }
        public Guid WeaponAudioEventListDataID { get; private set; }
        #endregion


        public override void UpdateReferences (IGameDataProvider gameDataManager)
        {
            // The as cast gives null for a missing ID or for an object of another type, and both
            // cases end up as Empty.
            WeaponAudioEventListData = gameDataManager.GetGameDataObject(WeaponAudioEventListDataID) as WeaponAudioEventListGameData;
            if (WeaponAudioEventListData == null) 
            {
                WeaponAudioEventListData = WeaponAudioEventListGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // Callers reading a blank instance get Empty rather than null.
            WeaponAudioEventListData = WeaponAudioEventListGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("WeaponType"))
                    {
                        // The name must match a WeaponType member exactly, or Enum.Parse throws.
                        WeaponType = (WeaponType) Enum.Parse(typeof(WeaponType), jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("WeaponAudioEventListDataID"))
                    {
                        // new Guid throws FormatException on a malformed string and
                        // ArgumentNullException on a JSON null.
                        WeaponAudioEventListDataID = new Guid(jsonReader.ReadAsString());
                    }
                }
                else if (JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
    }
}
