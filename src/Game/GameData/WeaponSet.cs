/*
 * Holds a primary and a secondary weapon. Parse reads their GUIDs, and UpdateReferences, run after
 * it, resolves each one to EquippableGameData. When the lookup gives nothing of that type it uses
 * EquippableGameData.Empty rather than null.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    public class WeaponSet : GameDataStructure
    {
        public WeaponSet()
        {
        }

        #region Properties
        public EquippableGameData PrimaryWeapon { get; private set; }
        /// <summary>
        /// Keeps Guid.Empty when the JSON has no "PrimaryWeaponID", since Parse then never assigns
        /// it; SecondaryWeaponID behaves the same way.
        /// </summary>
        public Guid PrimaryWeaponID { get; private set; }
        public EquippableGameData SecondaryWeapon { get; private set; }
        public Guid SecondaryWeaponID { get; private set; }
        #endregion

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            PrimaryWeapon = gameDataManager.GetGameDataObject(PrimaryWeaponID) as EquippableGameData;
            if (PrimaryWeapon == null)
            {
                PrimaryWeapon = EquippableGameData.Empty;
            }

            // Resolved independently of the primary weapon, so one slot can be Empty while the
            // other holds a weapon.
            SecondaryWeapon = gameDataManager.GetGameDataObject(SecondaryWeaponID) as EquippableGameData;
            if (SecondaryWeapon == null)
            {
                SecondaryWeapon = EquippableGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // A blank instance starts with both slots at Empty.
            PrimaryWeapon = EquippableGameData.Empty;
            SecondaryWeapon = EquippableGameData.Empty;
        }

        /// <summary>
        /// Parses the content of the json reader into owned data members.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("PrimaryWeaponID"))
                    {
                        // new Guid throws on a malformed or null string, so any ID that is present
                        // must be a valid GUID string.
                        PrimaryWeaponID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("SecondaryWeaponID"))
                    {
                        SecondaryWeaponID = new Guid(jsonReader.ReadAsString());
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
