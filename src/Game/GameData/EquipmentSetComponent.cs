/*
 * Describes a complete equipment loadout: eleven single-item slots from head to pet, weapon sets
 * and a list of props. Parse stores only Guids and the raw weapon set array. UpdateReferences must
 * run next: it resolves each slot into EquippableGameData with EquippableGameData.Empty for
 * missing ones, updates every weapon set and rebuilds Props in ID order. GetItemInSlot maps an
 * EquipmentSlot to its property. CalculateArmorRating and IsImmuneToDamageType walk the slots
 * numerically through GetItemInSlot and ask each item's ArmorComponent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using UnityEngine;


namespace Game.GameData
{
    public class EquipmentSetComponent : Onyx.GameDataComponent
    {
        /// <summary>
        /// Exclusive upper bound on the numeric EquipmentSlot values the armor loops visit. Every
        /// enum value from Head up to 10 must be one that GetItemInSlot accepts, since the weapon
        /// and prop slots throw.
        /// </summary>
        private const int ArmorSlotCount = 11;

        private static EquipmentSetComponent s_empty;


        public EquipmentSetComponent()
            : base()
        {
        }

        #region properties
        public static EquipmentSetComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new EquipmentSetComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Each item property is paired with a Guid property; the item stays null until
        /// UpdateReferences or InitEmptyComponent sets it.
        /// </summary>
        public EquippableGameData Head { get; private set; }
        public Guid HeadID { get; private set; }
        public EquippableGameData Neck { get; private set; }
        public Guid NeckID { get; private set; }
        public EquippableGameData Cape { get; private set; }
        public Guid CapeID { get; private set; }
        public EquippableGameData Chest { get; private set; }
        public Guid ChestID { get; private set; }
        public EquippableGameData Hands { get; private set; }
        public Guid HandsID { get; private set; }
        public EquippableGameData RightHandRing { get; private set; }
        public Guid RightHandRingID { get; private set; }
        public EquippableGameData LeftHandRing { get; private set; }
        public Guid LeftHandRingID { get; private set; }
        public EquippableGameData Feet { get; private set; }
        public Guid FeetID { get; private set; }
        public EquippableGameData Waist { get; private set; }
        public Guid WaistID { get; private set; }
        public EquippableGameData GrimoireOrTrinket { get; private set; }
        public Guid GrimoireOrTrinketID { get; private set; }
        public EquippableGameData Pet { get; private set; }
        public Guid PetID { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter; UpdateReferences replaces
        /// null with an empty array.
        /// </summary>
        public WeaponSet[] WeaponSets { get; set; }
        public List<PropInfoGameData> Props { get; private set; }
        public List<Guid> PropsIDs { get; private set; }

        #endregion // properties

        /// <summary>
        /// Every slot falls back to EquippableGameData.Empty when its ID is missing from the
        /// provider or names an object of another type, so no slot property is null after this
        /// call.
        /// </summary>
        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            Head = gameDataManager.GetGameDataObject(HeadID) as EquippableGameData;
            if (Head == null)
            {
                Head = EquippableGameData.Empty;
            }
            Neck = gameDataManager.GetGameDataObject(NeckID) as EquippableGameData;
            if (Neck == null)
            {
                Neck = EquippableGameData.Empty;
            }
            Cape = gameDataManager.GetGameDataObject(CapeID) as EquippableGameData;
            if (Cape == null)
            {
                Cape = EquippableGameData.Empty;
            }
            Chest = gameDataManager.GetGameDataObject(ChestID) as EquippableGameData;
            if (Chest == null)
            {
                Chest = EquippableGameData.Empty;
            }
            Hands = gameDataManager.GetGameDataObject(HandsID) as EquippableGameData;
            if (Hands == null)
            {
                Hands = EquippableGameData.Empty;
            }
            RightHandRing = gameDataManager.GetGameDataObject(RightHandRingID) as EquippableGameData;
            if (RightHandRing == null)
            {
                RightHandRing = EquippableGameData.Empty;
            }
            LeftHandRing = gameDataManager.GetGameDataObject(LeftHandRingID) as EquippableGameData;
            if (LeftHandRing == null)
            {
                LeftHandRing = EquippableGameData.Empty;
            }
            Feet = gameDataManager.GetGameDataObject(FeetID) as EquippableGameData;
            if (Feet == null)
            {
                Feet = EquippableGameData.Empty;
            }
            Waist = gameDataManager.GetGameDataObject(WaistID) as EquippableGameData;
            if (Waist == null)
            {
                Waist = EquippableGameData.Empty;
            }
            GrimoireOrTrinket = gameDataManager.GetGameDataObject(GrimoireOrTrinketID) as EquippableGameData;
            if (GrimoireOrTrinket == null)
            {
                GrimoireOrTrinket = EquippableGameData.Empty;
            }
            Pet = gameDataManager.GetGameDataObject(PetID) as EquippableGameData;
            if (Pet == null)
            {
                Pet = EquippableGameData.Empty;
            }
            // Replacing null first lets the loop below run for a loadout whose JSON had no
            // WeaponSets.
            if (WeaponSets == null)
            {
                WeaponSets = new WeaponSet[0];
            }
	        // Each WeaponSet resolves its own references with the same provider.
	        for (int i = 0; i < WeaponSets.Length; i++)
	        {
		        WeaponSets[i].UpdateReferences(gameDataManager);
	        }
            // Rebuilt on each call with one entry per ID, with Empty standing in for Guid.Empty or
            // unresolved IDs. For example, IDs [P, Guid.Empty] give two entries: P's data and
            // Empty. A null PropsIDs leaves Props empty.
            Props = new List<PropInfoGameData>();
            if (PropsIDs != null)
            {
                for (int i = 0; i < PropsIDs.Count; ++i)
                {
                    if (PropsIDs[i] != Guid.Empty)
                    {
                        PropInfoGameData data = gameDataManager.GetGameDataObject(PropsIDs[i]) as PropInfoGameData;
                        if (data != null)
                        {
                            Props.Add(data);
                        }
                        else
                        {
                            Props.Add(PropInfoGameData.Empty);
                        }
                    }
                    else
                    {
                        Props.Add(PropInfoGameData.Empty);
                    }
                }
            }
        }

        #region Init Empty Component
        /// <summary>
        /// Gives the shared Empty instance non-null slots, an empty WeaponSets array and an empty
        /// Props list, matching what UpdateReferences guarantees.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            Head = EquippableGameData.Empty;
            Neck = EquippableGameData.Empty;
            Cape = EquippableGameData.Empty;
            Chest = EquippableGameData.Empty;
            Hands = EquippableGameData.Empty;
            RightHandRing = EquippableGameData.Empty;
            LeftHandRing = EquippableGameData.Empty;
            Feet = EquippableGameData.Empty;
            Waist = EquippableGameData.Empty;
            GrimoireOrTrinket = EquippableGameData.Empty;
            Pet = EquippableGameData.Empty;
            WeaponSets = new WeaponSet[0];
            Props = new List<PropInfoGameData>();
        }
        #endregion // Init Empty Component

        #region Serialization and Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string val = jsonReader.Value as string;
                // Each ID property is stored only as a Guid; resolution to items happens in
                // UpdateReferences.
                if (val.Equals("HeadID"))
                    {
                        HeadID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("NeckID"))
                    {
                        NeckID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("CapeID"))
                    {
                        CapeID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("ChestID"))
                    {
                        ChestID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("HandsID"))
                    {
                        HandsID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("RightHandRingID"))
                    {
                        RightHandRingID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("LeftHandRingID"))
                    {
                        LeftHandRingID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("FeetID"))
                    {
                        FeetID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("WaistID"))
                    {
                        WaistID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("GrimoireOrTrinketID"))
                    {
                        GrimoireOrTrinketID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("PetID"))
                    {
                        PetID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("WeaponSets"))
                    {
                        // ParseArray builds the WeaponSet array from the JSON array value.
                        WeaponSets = Onyx.GameDataObject.ParseArray<WeaponSet>(jsonReader);
                    }
                    else if (val.Equals("PropsIDs"))
                    {
                        PropsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
        #endregion // Serialization and Parsing

        #region helper functions
        /// <summary>
        /// Maps a slot to its single-item property. EquipmentSlot.Armor reads Chest, and the two
        /// ring slots read RightHandRing and LeftHandRing.
        /// </summary>
        public EquippableGameData GetItemInSlot(EquipmentSlot slot)
        {
            switch (slot)
            {
                case EquipmentSlot.Armor:
                    return Chest;
                case EquipmentSlot.Feet:
                    return Feet;
                case EquipmentSlot.GrimoireOrTrinket:
                    return GrimoireOrTrinket;
                case EquipmentSlot.Hands:
                    return Hands;
                case EquipmentSlot.Head:
                    return Head;
                case EquipmentSlot.LeftRing:
                    return LeftHandRing;
                case EquipmentSlot.Neck:
                    return Neck;
                case EquipmentSlot.Cape:
                    return Cape;
                case EquipmentSlot.Pet:
                    return Pet;
                case EquipmentSlot.RightRing:
                    return RightHandRing;
                case EquipmentSlot.Waist:
                    return Waist;
                case EquipmentSlot.PrimaryWeapon:
                case EquipmentSlot.SecondaryWeapon:
                case EquipmentSlot.PrimaryWeapon2:
                case EquipmentSlot.SecondaryWeapon2:
                case EquipmentSlot.PrimaryProp:
                case EquipmentSlot.SecondaryProp:
                    // Weapon and prop slots have no single item in this component, so asking for
                    // them raises NotSupportedException instead of returning null.
                    throw new NotSupportedException("Unsupported slot '" + slot.ToString() + "'.");
            }

            // Reached only for EquipmentSlot values not listed in the switch.
            return null;
        }

        /// <summary>
        /// Returns the highest armor rating among the equipped items for the damage type, not a
        /// sum. For example, Head 2, Chest 8 and Cape 3 give 8, and only Chest's 8 goes into the
        /// breakdown. Items without an ArmorComponent are skipped; if there are none at all, the
        /// result is 0 and nothing is added.
        /// </summary>
        public float CalculateArmorRating(DamageType dmgType, GameObject wearer, StatBreakdown breakdown = null)
        {
            float maxArmor = 0;
            EquippableGameData maxArmorItem = null;
            // The loop variable is the enum itself, incremented through its numeric values
            // starting at Head.
            for (EquipmentSlot i = EquipmentSlot.Head; (int)i < ArmorSlotCount; ++i )
            {
                EquippableGameData equippable = GetItemInSlot(i);
                if (!Onyx.DataObject.IsNullOrEmpty(equippable))
                {
                    ArmorComponent armorComponent = equippable.GetComponent<ArmorComponent>();
                    if (armorComponent != null)
                    {
                        // Passing a null breakdown keeps per-item ratings out of the caller's
                        // breakdown; only the winning item is added, after the loop.
                        float newArmorRating = armorComponent.GetArmorRating(dmgType, wearer, null);
                        // The first armored item is recorded even if its rating is 0. The strict
                        // comparison keeps the earlier slot on ties, so Head 5 and Chest 5 credit
                        // Head.
                        if (maxArmorItem == null || newArmorRating > maxArmor)
                        {
                            maxArmorItem = equippable;
                        }
                        // Because maxArmor starts at 0, a result below 0 is never returned.
                        maxArmor = Mathf.Max(maxArmor, newArmorRating);
                    }
                }
            }
            
            // breakdown may be null here; it is passed through to the static helper unchanged.
            if (maxArmorItem != null)
            {
                StatBreakdown.AddAdditiveBonus(breakdown, maxArmor, maxArmorItem);
            }

            return maxArmor;
        }

        /// <summary>
        /// Returns true as soon as any slot in the armor range has an ArmorComponent that reports
        /// immunity to the type. Empty slots and items without an ArmorComponent are skipped, and
        /// false means no item reported immunity.
        /// </summary>
        public bool IsImmuneToDamageType(DamageType dmgType)
        {
            for (EquipmentSlot i = EquipmentSlot.Head; (int)i < ArmorSlotCount; ++i)
            {
                EquippableGameData equippable = GetItemInSlot(i);
                if (!Onyx.DataObject.IsNullOrEmpty(equippable))
                {
                    ArmorComponent armorComponent = equippable.GetComponent<ArmorComponent>();
                    if (armorComponent != null && armorComponent.IsImmune(dmgType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion // helper functions
    }
}
