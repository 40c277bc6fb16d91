/*
 * Holds two equippable items, a primary prop and a secondary prop. Parse reads their Guid IDs.
 * UpdateReferences resolves each ID through the provider and substitutes EquippableGameData.Empty
 * when the lookup fails or returns another type. The shared Empty instance starts with both props
 * set to the empty item.
 */
using Onyx;
using System;

namespace Game.GameData
{
    public class PropInfoComponent : GameDataComponent
    {
        /// <summary>
        /// Backing field for Empty, created on first access.
        /// </summary>
        static PropInfoComponent s_empty;

        public PropInfoComponent()
        {
        }

        public static PropInfoComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new PropInfoComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public EquippableGameData PrimaryProp { get; private set; }
        public Guid PrimaryPropID { get; private set; }
        public EquippableGameData SecondaryProp { get; private set; }
        public Guid SecondaryPropID { get; private set; }
        /// <summary>
        /// If SecondaryPropID names an object that exists but is not EquippableGameData, the cast
        /// gives null. SecondaryProp then becomes EquippableGameData.Empty, exactly as it does for
        /// an unknown ID.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            PrimaryProp = gameDataManager.GetGameDataObject(this.PrimaryPropID) as EquippableGameData;
            if (PrimaryProp == null) PrimaryProp = EquippableGameData.Empty;
            SecondaryProp = gameDataManager.GetGameDataObject(this.SecondaryPropID) as EquippableGameData;
            if (SecondaryProp == null) SecondaryProp = EquippableGameData.Empty;
        }
        /// <summary>
        /// Only the resolved items are set here; both IDs keep their default Guid value.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            PrimaryProp = EquippableGameData.Empty;
            SecondaryProp = EquippableGameData.Empty;
        }
        /// <summary>
        /// Reads until this object's EndObject. Names are matched case-sensitively, and the Guid
        /// constructor throws on null or malformed text.
        /// </summary>
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("PrimaryPropID", StringComparison.Ordinal))
                        this.PrimaryPropID = new Guid(jsonReader.ReadAsString());
                    else if (name.Equals("SecondaryPropID", StringComparison.Ordinal))
                        this.SecondaryPropID = new Guid(jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
            }
        }
    }
}
