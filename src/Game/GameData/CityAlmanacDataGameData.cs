/*
 * City almanac entry that reads its fields from CityAlmanacDataComponent and turns them into
 * display strings. GetDataString maps each DataType to one piece of text. The ruler comes from the
 * first Ruler entry whose condition script passes during play, and religions are joined with the
 * localized comma. GetRacesTotal adds up the race ratios so callers can relate each entry to the
 * whole.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class CityAlmanacDataGameData : GameDataObject
    {
        /// <summary>
        /// Lazily created shared placeholder, set up once by InitEmptyGameDataObject.
        /// </summary>
        private static CityAlmanacDataGameData s_empty = null;

        public static CityAlmanacDataGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CityAlmanacDataGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public const string DataTypeID = "44008e8d-8b01-4171-b357-ec24c0e77782";
        public const string BundleName = "worldmap";

        /// <summary>
        /// Null until AssignComponentLinks runs, after which it is either the real component or
        /// CityAlmanacDataComponent.Empty.
        /// </summary>
        public CityAlmanacDataComponent CityAlmanacDataComponent { get; private set; }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public int Name { get { return CityAlmanacDataComponent.Name; } }
        public string GetName() { return CityAlmanacDataComponent.GetName(); }
        public string GetName(Gender gender) { return CityAlmanacDataComponent.GetName(gender); }
        public int Classification { get { return CityAlmanacDataComponent.Classification; } }
        public string GetClassification() { return CityAlmanacDataComponent.GetClassification(); }
        public string GetClassification(Gender gender) { return CityAlmanacDataComponent.GetClassification(gender); }
        public int Population { get { return CityAlmanacDataComponent.Population; } }
        public int GovenmentType { get { return CityAlmanacDataComponent.GovenmentType; } }
        public string GetGovenmentType() { return CityAlmanacDataComponent.GetGovenmentType(); }
        public string GetGovenmentType(Gender gender) { return CityAlmanacDataComponent.GetGovenmentType(gender); }
        public CyclopediaDatabaseString[] Religions { get { return CityAlmanacDataComponent.Religions; } }
        public CityAlmanacRatioEntry[] Races { get { return CityAlmanacDataComponent.Races; } }
        public int Imports { get { return CityAlmanacDataComponent.Imports; } }
        public string GetImports() { return CityAlmanacDataComponent.GetImports(); }
        public string GetImports(Gender gender) { return CityAlmanacDataComponent.GetImports(gender); }
        public int Exports { get { return CityAlmanacDataComponent.Exports; } }
        public string GetExports() { return CityAlmanacDataComponent.GetExports(); }
        public string GetExports(Gender gender) { return CityAlmanacDataComponent.GetExports(gender); }
        public CityAlmanacRulerStructure[] Ruler { get { return CityAlmanacDataComponent.Ruler; } }
        //
        // END: GENERATED Component Accessor Properties
        //******

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            CityAlmanacDataComponent = GetComponent(typeof(CityAlmanacDataComponent)) as CityAlmanacDataComponent;
            if (CityAlmanacDataComponent == null)
            {
                CityAlmanacDataComponent = GameData.CityAlmanacDataComponent.Empty;
            }
        }

        /// <summary>
        /// Plain sum of every Races ratio, with no normalising. Example: entries 0.5, 0.3 and 0.2
        /// give 1.0, entries 2 and 3 give 5, and an empty array gives 0.
        /// </summary>
        public float GetRacesTotal()
        {
            float totalRatio = 0.0f;
            for (int i = 0; i < Races.Length; ++i)
            {
                totalRatio += Races[i].Ratio;
            }

            return totalRatio;
        }

        /// <summary>
        /// Each member has its own case in GetDataString; a member added here without a matching
        /// case throws there.
        /// </summary>
        public enum DataType
        {
            Name,            
            Classification,
            Population,     
            Government,   
            Imports,                       
            Exports,
            Ruler,
            Religions,
        }

        /// <summary>
        /// Any value without a case, such as a cast integer outside the enum, throws
        /// NotImplementedException.
        /// </summary>
        public string GetDataString(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Name:
                    return GetName();

                case DataType.Classification:
                    return GetClassification();

                case DataType.Population:
                    return IntUtils.ToStringObfuscate(Population, "##,#");

                case DataType.Government:
                    return GetGovenmentType();

                case DataType.Imports:
                    return GetImports();

                case DataType.Exports:
                    return GetExports();

                case DataType.Ruler:
                    return GetRuler();

                case DataType.Religions:
                    return GetReligions();

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Walks Ruler in order and returns the first entry whose Conditions evaluate true. Outside
        /// play mode conditions are not evaluated, so the first entry wins. The result is null when
        /// Ruler is empty or no condition passes. Example: the first entry fails and the second
        /// passes, so the second is returned.
        /// </summary>
        private CityAlmanacRulerStructure GetRulerData()
        {
            for (int i = 0; i < Ruler.Length; ++i)
            {
                if (!Application.isPlaying || ScriptManager.EvaluateExpression(Ruler[i].Conditions))
                {
                    return Ruler[i];
                }
            }

            return null;
        }

        public string GetRuler()
        {
            CityAlmanacRulerStructure cityAlmanacRulerStructure = GetRulerData();
            // With no matching ruler, the GuiNone text is shown instead of a name.
            return cityAlmanacRulerStructure == null ? GuiStringTable.GetText(GuiStrings.GuiNone) : cityAlmanacRulerStructure.GetRuler();
        }

        public Gender GetRulerGender()
        {
            CityAlmanacRulerStructure cityAlmanacRulerStructure = GetRulerData();
            // Neuter is the gender used when no ruler matches.
            return cityAlmanacRulerStructure == null ? Gender.Neuter : cityAlmanacRulerStructure.Gender;
        }

        public string GetReligions()
        {
            // Each religion is turned into text with its own GetString and joined using the
            // localized comma from GuiStringTable.
            return TextUtils.FuncJoin((CyclopediaDatabaseString obj) => { return obj.GetString(); }, Religions, GuiStringTable.Comma());
        }
    }
}
