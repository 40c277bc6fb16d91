/*
 * Holds one affliction type's data read from JSON: a string-table id for its name, an icon string,
 * and Guid links to an associated attribute, a countering affliction type and a list of
 * afflictions. Parse stores only the plain values and the Guids. UpdateReferences must run
 * afterwards to turn those Guids into objects through the data provider. Any link that cannot be
 * resolved becomes the target type's Empty object, so after UpdateReferences or InitEmptyComponent
 * the resolved properties hold Empty objects rather than null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AfflictionTypeComponent : GameDataComponent
    {
        private static AfflictionTypeComponent s_empty;
        public AfflictionTypeComponent() { }

        /// <summary>
        /// Built on first access, which runs InitEmptyComponent once; every later access returns
        /// that same shared object.
        /// </summary>
        public static AfflictionTypeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AfflictionTypeComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public int DisplayName { get; private set;}

        public StringTableType DisplayNameStringTable { get { return StringTableType.Afflictions; } }

        public string GetDisplayName() { return StringTableManager.GetText(StringTableType.Afflictions, DisplayName); }
        public string GetDisplayName(Gender gender) { return StringTableManager.GetText(StringTableType.Afflictions, DisplayName, gender); }

        public string Icon{ get; private set; }

        public AttributeGameData AssociatedAttribute { get; private set; }
        public Guid AssociatedAttributeID { get; private set; }

        public AfflictionTypeGameData HardCountersType { get; private set; }
        public Guid HardCountersTypeID { get; private set; }

        public List<AfflictionGameData> Afflictions { get; private set; }
        public List<Guid> AfflictionsIDs { get; private set; }

        /// <summary>
        /// A missing or wrong-typed object makes the as cast yield null, which is swapped for
        /// Empty. The two single links are looked up even when their Guid is Guid.Empty, which is
        /// where Parse leaves them when the key is absent.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            AssociatedAttribute = gameDataManager.GetGameDataObject(AssociatedAttributeID) as AttributeGameData;
            if (AssociatedAttribute == null)
            {
                AssociatedAttribute = AttributeGameData.Empty;
            }
            HardCountersType = gameDataManager.GetGameDataObject(HardCountersTypeID) as AfflictionTypeGameData;
            if (HardCountersType == null)
            {
                HardCountersType = AfflictionTypeGameData.Empty;
            }
            // Rebuilt on each call with one entry per ID, so indexes line up with AfflictionsIDs.
            // For example, IDs [A, Guid.Empty, unknown] give [objectA, Empty, Empty]. A null ID
            // list leaves it empty.
            Afflictions = new List<AfflictionGameData>();
            if (AfflictionsIDs != null)
            {
                for (int i = 0; i < AfflictionsIDs.Count; ++i)
                {
                    if (AfflictionsIDs[i] != Guid.Empty)
                    {
                        AfflictionGameData obj = gameDataManager.GetGameDataObject(AfflictionsIDs[i]) as AfflictionGameData;
                        if (obj != null)
                        {
                            Afflictions.Add(obj);
                        }
                        else
                        {
                            Afflictions.Add(AfflictionGameData.Empty);
                        }
                    }
                    else
                    {
                        Afflictions.Add(AfflictionGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            AssociatedAttribute = AttributeGameData.Empty;
            HardCountersType = AfflictionTypeGameData.Empty;
            Afflictions = new List<AfflictionGameData>();
            
            // Empty uses -1 rather than the default 0 as its string id; Icon and the ID properties
            // keep their defaults.
            DisplayName = -1;
        }

        /// <summary>
        /// Reads tokens until the first EndObject, so the reader must already be inside this
        /// object. A listed name reads its value with the next Read call; any other name is passed
        /// over. A null DisplayName makes .Value throw, and a malformed Guid string makes the Guid
        /// constructor throw.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName == "DisplayName")
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    else if (propName == "Icon")
                        Icon = jsonReader.ReadAsString();
                    else if (propName == "AssociatedAttributeID")
                        AssociatedAttributeID = new Guid(jsonReader.ReadAsString());
                    else if (propName == "HardCountersTypeID")
                        HardCountersTypeID = new Guid(jsonReader.ReadAsString());
                    else if (propName == "AfflictionsIDs")
                        AfflictionsIDs = ParseGuidArray(jsonReader);
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
