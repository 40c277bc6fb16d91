/*
 * Describes a ship upgrade item: its upgrade type, visual data, flag icons, stat bonuses and its
 * own name and description text, all read from the ShipUpgradeComponent set in
 * AssignComponentLinks. GetName and GetFlavorText prefer the upgrade's own text and fall back to
 * the item text from ItemGameData. GetStatBonuses builds a text block from an optional cannon
 * component and the non-zero stat bonuses. GetStatBlockHelper appends that block after the base
 * item stat block.
 */
using System;
using Onyx;

using System.Text;

using UnityEngine;

namespace Game.GameData
{
	public class ShipUpgradeGameData : ItemGameData
	{
		public const string DataTypeID = "0a63dcac-2062-4f67-b342-7bc3a4039bc0";
		public const string BundleName = "ships";

		private static ShipUpgradeGameData s_empty = null;
		public static ShipUpgradeGameData Empty
		{
			get
			{
				if (null == s_empty)
				{
					s_empty = new ShipUpgradeGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Null until AssignComponentLinks runs; every forwarding property here dereferences it
		/// directly.
		/// </summary>
		public ShipUpgradeComponent ShipUpgradeComponent { get; private set; }
		public ShipUpgradeType UpgradeType
		{
			get
			{
				return this.ShipUpgradeComponent.UpgradeType;
			}
		}
		public ShipUpgradeVisualData[] VisualData
		{
			get
			{
				return this.ShipUpgradeComponent.VisualData;
			}
		}
		public ShipUpgradeVisualData[] WorldMapVisualData
		{
			get
			{
				return this.ShipUpgradeComponent.WorldMapVisualData;
			}
		}
		public ShipAttributeStat[] StatBonuses
		{
			get
			{
				return this.ShipUpgradeComponent.StatBonuses;
			}
		}
		public string FlagIcon
		{
			get
			{
				return this.ShipUpgradeComponent.FlagIcon;
			}
		}
		public string FlagIconSmall
		{
			get
			{
				return this.ShipUpgradeComponent.FlagIconSmall;
			}
		}
		public string FlagIconCombat
		{
			get
			{
				return this.ShipUpgradeComponent.FlagIconCombat;
			}
		}
		public int UpgradeDisplayName
		{
			get
			{
				return this.ShipUpgradeComponent.UpgradeDisplayName;
			}
		}

		public string GetUpgradeDisplayName()
		{
			return this.ShipUpgradeComponent.GetUpgradeDisplayName();
		}

		public string GetUpgradeDisplayName(Gender gender)
		{
			return this.ShipUpgradeComponent.GetUpgradeDisplayName(gender);
		}
		public int UpgradeDescriptionText
		{
			get
			{
				return this.ShipUpgradeComponent.UpgradeDescriptionText;
			}
		}

		public string GetUpgradeDescriptionText()
		{
			return this.ShipUpgradeComponent.GetUpgradeDescriptionText();
		}

		public string GetUpgradeDescriptionText(Gender gender)
		{
			return this.ShipUpgradeComponent.GetUpgradeDescriptionText(gender);
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShipUpgradeComponent = this.GetComponent(typeof(ShipUpgradeComponent)) as ShipUpgradeComponent;
			// A missing upgrade component is replaced by the component type's Empty so later reads
			// do not hit null.
			if (null == this.ShipUpgradeComponent)
			{
				this.ShipUpgradeComponent = GameData.ShipUpgradeComponent.Empty;
			}
		}

		public override string GetName(Gender gender)
		{
			// A non-negative UpgradeDisplayName selects the upgrade's own name; a negative value
			// such as -1 falls back to the item name from the base class.
			if (this.UpgradeDisplayName >= 0)
			{
				return this.GetUpgradeDisplayName(gender);
			}
			return base.GetName(gender);
		}

		public override string GetFlavorText()
		{
			// Same rule for the description: a non-negative UpgradeDescriptionText wins, otherwise
			// the base flavor text is used; the genderless overload is called here.
			if (this.UpgradeDescriptionText >= 0)
			{
				return this.GetUpgradeDescriptionText();
			}
			return base.GetFlavorText();
		}


		public string GetStatBonuses()
		{
			// Each part is added with AppendLine, and the final Trim drops the trailing line
			// break; with no cannon and only zero bonuses the result has no text.
			StringBuilder stats = new StringBuilder();

			// Cannon lines come first, and only for upgrades that carry a
			// ShipUpgradeCannonComponent: ideal range, reload time and damage range, each
			// formatted as a labelled property.
			ShipUpgradeCannonComponent cannonComp = this.GetComponent<ShipUpgradeCannonComponent>();
			if (null != cannonComp)
			{
				stats.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3795), StatBlockUtils.StringKeyColors.Default, GuiStringTable.Format(445, TextUtils.FormatDistance(cannonComp.IdealRangeMin), TextUtils.FormatDistance(cannonComp.IdealRangeMax))));
				// The reload time value chooses between two string keys, so the wording follows
				// its plural form.
				int reloadTimeKey = TextUtils.SwitchPlural<int>(4472, 1900, cannonComp.ReloadTime);
				stats.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3796), StatBlockUtils.StringKeyColors.Default, GuiStringTable.Format(reloadTimeKey, IntUtils.ToStringObfuscate(cannonComp.ReloadTime))));
				ShipDamageData damage = cannonComp.Damage;
				string damageRangeString = TextUtils.FormatRange(damage.DamageMin, damage.DamageMax, "#0");
				stats.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(428), StatBlockUtils.StringKeyColors.Default, damageRangeString));
			}

			for (int i = 0; i < this.StatBonuses.Length; ++i)
			{
				// Zero bonuses are skipped entirely and produce no line.
				if (this.StatBonuses[i].StatValue != 0)
				{	
					string valueStr;
					if (this.StatBonuses[i].ShipAttributeType == ShipAttributeType.TravelSpeed)
					{
						// Travel speed is stored as a percent and turned into a multiplier first,
						// so a StatValue of 20 becomes 1.2 before formatting.
						valueStr = TextUtils.MultiplierAsPercentBonus(1f + this.StatBonuses[i].StatValue / 100f);
					}
					else if (this.StatBonuses[i].ShipAttributeType == ShipAttributeType.ShipSensors)
					{
						// Sensor bonuses are shown as a distance; every other attribute uses a
						// plain number bonus.
						valueStr = TextUtils.FormatDistanceBonus(StatBonuses[i].StatValue);
					}
					else
					{
						valueStr = TextUtils.NumberBonus(this.StatBonuses[i].StatValue);
					}

					// Each line is the formatted value, a space, and the attribute's display name
					// looked up by its type.
					stats.AppendLine(valueStr + " " + CustomGameDataLookup.GetShipAttributeGameDataObject(this.StatBonuses[i].ShipAttributeType).GetDisplayName());
				}
			}

			return stats.ToString().Trim();
		}

		public override string GetStatBlockHelper(Item instance, GameObject owner, StatusEffectFormatMode formatMode, bool advancedMode, StatBlockUtils.StringKeyColors color)
		{
			// The base item stat block comes first, then the upgrade's bonus lines, joined with a
			// line break.
			return TextUtils.Join("\n",
							base.GetStatBlockHelper(instance, owner, formatMode, advancedMode, color),
							GetStatBonuses());
		}
	}
}
