/*
 * Holds the data for one item modification: a string-table display name, a cost, flags, durability
 * damage, and lists of status effects, ability mods and abilities that apply on equip, launch or
 * attack. Parse fills the scalar fields and the Guid ID lists from one JSON object.
 * UpdateReferences then turns each ID list into a list of resolved game data objects, so the
 * object lists mean something only after both calls, in that order. Empty supplies a shared
 * placeholder whose object lists are empty and whose display name is -1.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
	public class ItemModComponent : GameDataComponent
	{
		private static ItemModComponent s_empty;
		public static ItemModComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ItemModComponent();
					// InitEmptyComponent runs before the instance is first returned, so callers of
					// Empty never see its object lists as null.
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public int DisplayName { get; private set; }
		public StringTableType DisplayNameStringTable { get { return StringTableType.ItemMods; } }
		/// <summary>
		/// Looks up DisplayName in the ItemMods table, the same table that DisplayNameStringTable
		/// reports; the gender overload passes the gender on to the same lookup.
		/// </summary>
		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.ItemMods, DisplayName);
		}
		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.ItemMods, DisplayName, gender);
		}
		public bool HideFromUI { get; private set; }
		public EnchantCategory EnchantCategory { get; private set; }
		public int Cost { get; private set; }
		public bool CursesItem { get; private set; }
		public float DurabilityDamage { get; private set; }
		/// <summary>
		/// Each object list is paired with an ID list of the same name plus "IDs"; Parse fills only
		/// the ID list, and UpdateReferences rebuilds the object list from it.
		/// </summary>
		public List<StatusEffectGameData> StatusEffectsOnEquip { get; private set; }
		public List<Guid> StatusEffectsOnEquipIDs { get; private set; }
		public List<StatusEffectGameData> StatusEffectsOnLaunch { get; private set; }
		public List<Guid> StatusEffectsOnLaunchIDs { get; private set; }
		public List<StatusEffectGameData> StatusEffectsOnAttack { get; private set; }
		public List<Guid> StatusEffectsOnAttackIDs { get; private set; }
		public List<AbilityModGameData> AbilityModsOnEquip { get; private set; }
		public List<Guid> AbilityModsOnEquipIDs { get; private set; }
		/// <summary>
		/// OnEquipVisualEffects and DamageProcs are not touched by UpdateReferences or
		/// InitEmptyComponent, so within this class only Parse assigns them.
		/// </summary>
		public ItemVisualEffect[] OnEquipVisualEffects { get; set; }
		public DamageProc[] DamageProcs { get; set; }
		public List<GenericAbilityGameData> AbilitiesOnEquip { get; private set; }
		public List<Guid> AbilitiesOnEquipIDs { get; private set; }
		/// <summary>
		/// Each resolved list is recreated from scratch, so repeated calls do not add entries
		/// twice. Every ID yields exactly one entry, which keeps indexes aligned with the ID list:
		/// for IDs [A, Guid.Empty, C], where A resolves and C does not, StatusEffectsOnEquip
		/// becomes [A's object, StatusEffectGameData.Empty, StatusEffectGameData.Empty]. A null ID
		/// list gives an empty list rather than null.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			StatusEffectsOnEquip = new List<StatusEffectGameData>();
			if (StatusEffectsOnEquipIDs != null)
			{
				for (int i = 0; i < StatusEffectsOnEquipIDs.Count; i++)
				{
					if (StatusEffectsOnEquipIDs[i] != Guid.Empty)
					{
						// The as cast yields null both when the provider returns null and when the
						// ID names an object of another type; both cases fall through to the Empty
						// placeholder.
						StatusEffectGameData getItem0 = gameDataManager.GetGameDataObject(StatusEffectsOnEquipIDs[i]) as StatusEffectGameData;
						if (getItem0 != null)
						{
							StatusEffectsOnEquip.Add(getItem0);
						}
						else
						{
							StatusEffectsOnEquip.Add(StatusEffectGameData.Empty);
						}
					}
					else
					{
						StatusEffectsOnEquip.Add(StatusEffectGameData.Empty);
					}
				}
			}
			StatusEffectsOnLaunch = new List<StatusEffectGameData>();
			if (StatusEffectsOnLaunchIDs != null)
			{
				for (int i2 = 0; i2 < StatusEffectsOnLaunchIDs.Count; i2++)
				{
					if (StatusEffectsOnLaunchIDs[i2] != Guid.Empty)
					{
						StatusEffectGameData getItem1 = gameDataManager.GetGameDataObject(StatusEffectsOnLaunchIDs[i2]) as StatusEffectGameData;
						if (getItem1 != null)
						{
							StatusEffectsOnLaunch.Add(getItem1);
						}
						else
						{
							StatusEffectsOnLaunch.Add(StatusEffectGameData.Empty);
						}
					}
					else
					{
						StatusEffectsOnLaunch.Add(StatusEffectGameData.Empty);
					}
				}
			}
			StatusEffectsOnAttack = new List<StatusEffectGameData>();
			if (StatusEffectsOnAttackIDs != null)
			{
				for (int i3 = 0; i3 < StatusEffectsOnAttackIDs.Count; i3++)
				{
					if (StatusEffectsOnAttackIDs[i3] != Guid.Empty)
					{
						StatusEffectGameData getItem2 = gameDataManager.GetGameDataObject(StatusEffectsOnAttackIDs[i3]) as StatusEffectGameData;
						if (getItem2 != null)
						{
							StatusEffectsOnAttack.Add(getItem2);
						}
						else
						{
							StatusEffectsOnAttack.Add(StatusEffectGameData.Empty);
						}
					}
					else
					{
						StatusEffectsOnAttack.Add(StatusEffectGameData.Empty);
					}
				}
			}
			AbilityModsOnEquip = new List<AbilityModGameData>();
			if (AbilityModsOnEquipIDs != null)
			{
				for (int i4 = 0; i4 < AbilityModsOnEquipIDs.Count; i4++)
				{
					if (AbilityModsOnEquipIDs[i4] != Guid.Empty)
					{
						AbilityModGameData getItem3 = gameDataManager.GetGameDataObject(AbilityModsOnEquipIDs[i4]) as AbilityModGameData;
						if (getItem3 != null)
						{
							AbilityModsOnEquip.Add(getItem3);
						}
						else
						{
							AbilityModsOnEquip.Add(AbilityModGameData.Empty);
						}
					}
					else
					{
						AbilityModsOnEquip.Add(AbilityModGameData.Empty);
					}
				}
			}
			AbilitiesOnEquip = new List<GenericAbilityGameData>();
			if (AbilitiesOnEquipIDs != null)
			{
				for (int i5 = 0; i5 < AbilitiesOnEquipIDs.Count; i5++)
				{
					if (AbilitiesOnEquipIDs[i5] != Guid.Empty)
					{
						GenericAbilityGameData getItem4 = gameDataManager.GetGameDataObject(AbilitiesOnEquipIDs[i5]) as GenericAbilityGameData;
						if (getItem4 != null)
						{
							AbilitiesOnEquip.Add(getItem4);
						}
						else
						{
							AbilitiesOnEquip.Add(GenericAbilityGameData.Empty);
						}
					}
					else
					{
						AbilitiesOnEquip.Add(GenericAbilityGameData.Empty);
					}
				}
			}
		}
		/// <summary>
		/// Prepares only the shared Empty instance: the five object lists become empty lists and
		/// the ID lists stay null, so calling UpdateReferences on it would also produce empty
		/// lists.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			StatusEffectsOnEquip = new List<StatusEffectGameData>();
			StatusEffectsOnLaunch = new List<StatusEffectGameData>();
			StatusEffectsOnAttack = new List<StatusEffectGameData>();
			AbilityModsOnEquip = new List<AbilityModGameData>();
			AbilitiesOnEquip = new List<GenericAbilityGameData>();
			// Set to -1 rather than the int default 0, so the placeholder's index differs from a
			// parsed index of 0.
			DisplayName = -1;
		}
		/// <summary>
		/// Reads tokens from the current position and returns at the first EndObject token.
		/// Property names not listed here are passed over, and a field whose property is absent
		/// keeps its previous value.
		/// </summary>
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("DisplayName"))
					{
						// ReadAsInt32 gives null for a JSON null, and .Value then throws
						// InvalidOperationException; the same holds for Cost and DurabilityDamage.
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("HideFromUI"))
					{
						// Boolean.Parse accepts only "true" or "false", in any case, and throws
						// FormatException for any other text.
						HideFromUI = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("EnchantCategory"))
					{
						// Enum.Parse matches member names case-sensitively and throws
						// ArgumentException for a name that EnchantCategory does not define.
						EnchantCategory = (EnchantCategory)Enum.Parse(typeof(EnchantCategory), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Cost"))
					{
						Cost = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("CursesItem"))
					{
						CursesItem = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("DurabilityDamage"))
					{
						// The value is read as decimal and narrowed to float, so values with many
						// significant digits are rounded to the nearest float.
						DurabilityDamage = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("StatusEffectsOnEquipIDs"))
					{
						StatusEffectsOnEquipIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("StatusEffectsOnLaunchIDs"))
					{
						StatusEffectsOnLaunchIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("StatusEffectsOnAttackIDs"))
					{
						StatusEffectsOnAttackIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("AbilityModsOnEquipIDs"))
					{
						AbilityModsOnEquipIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("OnEquipVisualEffects"))
					{
						OnEquipVisualEffects = GameDataObject.ParseArray<ItemVisualEffect>(jsonReader);
					}
					else if (propertyName.Equals("DamageProcs"))
					{
						DamageProcs = GameDataObject.ParseArray<DamageProc>(jsonReader);
					}
					else if (propertyName.Equals("AbilitiesOnEquipIDs"))
					{
						AbilitiesOnEquipIDs = GameDataObject.ParseGuidArray(jsonReader);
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
