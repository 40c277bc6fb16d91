/*
 * Holds item repair settings for weapons, shields and armor. Each category has a list of item
 * mods, a float destroy threshold and one item that stands for its broken form. Parse reads the
 * thresholds, the ID lists and the three broken-item IDs from one JSON object. UpdateReferences
 * then resolves every ID, substituting ItemGameData.Empty or ItemModGameData.Empty wherever a
 * lookup fails. Empty gives a shared placeholder with empty mod lists and the empty item in all
 * three broken-item slots.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
	public class ItemRepairSettingsComponent : GameDataComponent
	{
		/// <summary>
		/// Created on the first read of Empty and shared by every later caller.
		/// </summary>
		private static ItemRepairSettingsComponent s_empty;
		public static ItemRepairSettingsComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ItemRepairSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public List<ItemModGameData> WeaponDamageMods { get; private set; }
		public List<Guid> WeaponDamageModsIDs { get; private set; }
		public float WeaponDestroyThreshold { get; private set; }
		public List<ItemModGameData> ShieldDamageMods { get; private set; }
		public List<Guid> ShieldDamageModsIDs { get; private set; }
		public float ShieldDestroyThreshold { get; private set; }
		public List<ItemModGameData> ArmorDamageMods { get; private set; }
		public List<Guid> ArmorDamageModsIDs { get; private set; }
		public float ArmorDestroyThreshold { get; private set; }
		/// <summary>
		/// Each resolved property sits above the Guid it comes from; Parse sets only the Guid, and
		/// UpdateReferences sets the object.
		/// </summary>
		public ItemGameData BrokenWeaponItem { get; private set; }
		public Guid BrokenWeaponItemID { get; private set; }
		public ItemGameData BrokenShieldItem { get; private set; }
		public Guid BrokenShieldItemID { get; private set; }
		public ItemGameData BrokenArmorItem { get; private set; }
		public Guid BrokenArmorItemID { get; private set; }
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// Unlike the list entries below, these single IDs reach the provider even when they
			// are Guid.Empty, which is what they hold if Parse never saw the property. A null
			// result or an object of another type falls back to ItemGameData.Empty, so all three
			// properties are non-null after this call.
			BrokenWeaponItem = gameDataManager.GetGameDataObject(BrokenWeaponItemID) as ItemGameData;
			if (BrokenWeaponItem == null)
			{
				BrokenWeaponItem = ItemGameData.Empty;
			}
			BrokenShieldItem = gameDataManager.GetGameDataObject(BrokenShieldItemID) as ItemGameData;
			if (BrokenShieldItem == null)
			{
				BrokenShieldItem = ItemGameData.Empty;
			}
			BrokenArmorItem = gameDataManager.GetGameDataObject(BrokenArmorItemID) as ItemGameData;
			if (BrokenArmorItem == null)
			{
				BrokenArmorItem = ItemGameData.Empty;
			}
			// Each ID adds one entry at the same index, so WeaponDamageMods.Count equals
			// WeaponDamageModsIDs.Count. For example, IDs [X, Guid.Empty] with X resolving give
			// [X's mod, ItemModGameData.Empty]. A null ID list leaves an empty list.
			WeaponDamageMods = new List<ItemModGameData>();
			if (WeaponDamageModsIDs != null)
			{
				for (int i = 0; i < WeaponDamageModsIDs.Count; i++)
				{
					if (WeaponDamageModsIDs[i] != Guid.Empty)
					{
						ItemModGameData getItem0 = gameDataManager.GetGameDataObject(WeaponDamageModsIDs[i]) as ItemModGameData;
						if (getItem0 != null)
						{
							WeaponDamageMods.Add(getItem0);
						}
						else
						{
							WeaponDamageMods.Add(ItemModGameData.Empty);
						}
					}
					else
					{
						WeaponDamageMods.Add(ItemModGameData.Empty);
					}
				}
			}
			ShieldDamageMods = new List<ItemModGameData>();
			if (ShieldDamageModsIDs != null)
			{
				for (int i2 = 0; i2 < ShieldDamageModsIDs.Count; i2++)
				{
					if (ShieldDamageModsIDs[i2] != Guid.Empty)
					{
						ItemModGameData getItem1 = gameDataManager.GetGameDataObject(ShieldDamageModsIDs[i2]) as ItemModGameData;
						if (getItem1 != null)
						{
							ShieldDamageMods.Add(getItem1);
						}
						else
						{
							ShieldDamageMods.Add(ItemModGameData.Empty);
						}
					}
					else
					{
						ShieldDamageMods.Add(ItemModGameData.Empty);
					}
				}
			}
			ArmorDamageMods = new List<ItemModGameData>();
			if (ArmorDamageModsIDs != null)
			{
				for (int i3 = 0; i3 < ArmorDamageModsIDs.Count; i3++)
				{
					if (ArmorDamageModsIDs[i3] != Guid.Empty)
					{
						ItemModGameData getItem2 = gameDataManager.GetGameDataObject(ArmorDamageModsIDs[i3]) as ItemModGameData;
						if (getItem2 != null)
						{
							ArmorDamageMods.Add(getItem2);
						}
						else
						{
							ArmorDamageMods.Add(ItemModGameData.Empty);
						}
					}
					else
					{
						ArmorDamageMods.Add(ItemModGameData.Empty);
					}
				}
			}
		}
		/// <summary>
		/// Sets up only the Empty placeholder; its Guid fields keep their default value and its ID
		/// lists stay null.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			BrokenWeaponItem = ItemGameData.Empty;
			BrokenShieldItem = ItemGameData.Empty;
			BrokenArmorItem = ItemGameData.Empty;
			WeaponDamageMods = new List<ItemModGameData>();
			ShieldDamageMods = new List<ItemModGameData>();
			ArmorDamageMods = new List<ItemModGameData>();
		}
		/// <summary>
		/// Consumes tokens until the first EndObject, keeping the properties named below and
		/// passing over the rest. A property that is absent leaves its field at its prior value.
		/// </summary>
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("WeaponDamageModsIDs"))
					{
						WeaponDamageModsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("WeaponDestroyThreshold"))
					{
						// Thresholds are read as decimal and narrowed to float; a JSON null makes
						// .Value throw InvalidOperationException.
						WeaponDestroyThreshold = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("ShieldDamageModsIDs"))
					{
						ShieldDamageModsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("ShieldDestroyThreshold"))
					{
						ShieldDestroyThreshold = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("ArmorDamageModsIDs"))
					{
						ArmorDamageModsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("ArmorDestroyThreshold"))
					{
						ArmorDestroyThreshold = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("BrokenWeaponItemID"))
					{
						// new Guid throws FormatException when the text is not a recognised Guid
						// format, and ArgumentNullException when ReadAsString returns null.
						BrokenWeaponItemID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("BrokenShieldItemID"))
					{
						BrokenShieldItemID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("BrokenArmorItemID"))
					{
						BrokenArmorItemID = new Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
