/*
 * Text label that shows one ship supply value, optionally with its maximum, for the ship picked by
 * an optional parent selector or else for the player's current ship and inventory. UpdateText
 * reads the value and max through GetCurrentSupply and GetMaxSupply and writes them either to the
 * label or to a UIManualTickerNumber on the same object. Redraws come from events subscribed on
 * enable for the chosen supply kind, from selection changes for Supply, and from a per-frame check
 * in OnyxUpdate against the last value shown.
 */
using System;
using Game.GameData;
using UnityEngine;
using UnityEngine.Serialization;
using Onyx;
using TMPro;

namespace Game.UI
{
    [RequireComponent(typeof(TextMeshPro))]
    public class UIShipSupplyGetter : UIParentSelectorListener<ShipConfiguration>
    {
        private TextMeshPro m_label;
        private UIManualTickerNumber m_tickerNumber;

        /// <summary>
        /// FormerlySerializedAs makes data serialized under the name SupplyType load into this
        /// field.
        /// </summary>
        [Tooltip("The supply type to display.")]
        [SerializeField]
        [FormerlySerializedAs("SupplyType")]
        private AbstractedShipSupplyType m_supplyType;

        /// <summary>
        /// Read only when m_supplyType is Supply; it picks which ship supply is counted and filters
        /// OnShipSupplyChanged.
        /// </summary>
        [Tooltip("The supply type to display, if SupplyType is Supply.")]
        public ShipSupplyType ShipSupplyType;

        /// <summary>
        /// Has no effect for Food, Drink and Wages, whose maximum is infinite and never shown.
        /// </summary>
        [Tooltip("Include the maximum value?")]
        public bool IncludeMax = true;
        [Tooltip("Color the maximum value darker?")]
        public bool DarkenMax = true;
        [Tooltip("Set to true if there should be a line break between the current and max supply.")]
        public bool LineBreak;

        /// <summary>
        /// Value written by the last UpdateText, compared against each frame in OnyxUpdate.
        /// </summary>
        private OnyxInt m_lastSupply;

        protected override bool IsParentRequired
        {
            get
            {
                // Without a parent, GetCurrentSupply and GetMaxSupply fall back to the player's
                // active ship and global counts.
                return false;
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            UpdateText();

            // Each kind subscribes to the events that report its value; Supply needs both the
            // active-ship and supply events, while Wages subscribes to none and relies on the
            // per-frame check.
            if (this.m_supplyType == AbstractedShipSupplyType.Supply)
            {
                ShipManager.OnActiveShipChanged.Subscribe(this.OnActiveShipChanged);
                ShipManager.OnShipSupplyChanged.Subscribe(this.OnShipSupplyChanged);
            }
            else if (this.m_supplyType == AbstractedShipSupplyType.Food)
            {
                // Food and Drink listen only when a player character exists; otherwise they rely
                // on the per-frame check.
                if (GameState.PlayerCharacter)
                {
                    GameState.PlayerCharacter.Inventory.ShipFoodInventory.OnChanged.Subscribe(this.OnInventoryChanged);
                }
            }
            else if (this.m_supplyType == AbstractedShipSupplyType.Drink)
            {
                if (GameState.PlayerCharacter)
                {
                    GameState.PlayerCharacter.Inventory.ShipDrinkInventory.OnChanged.Subscribe(this.OnInventoryChanged);
                }
            }
            else if (this.m_supplyType == AbstractedShipSupplyType.Morale)
            {
				ShipCrewManager.OnShipMoraleChanged.Subscribe(this.OnMoraleChanged);
            }
            else if (this.m_supplyType == AbstractedShipSupplyType.Wages)
            {
            }
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            // Unsubscribe from the managers providing the text.
			OnyxEventUtility.UnsubscribeSafe(ShipCrewManager.OnShipMoraleChanged, this.OnMoraleChanged);
            // Removes every handler whatever m_supplyType is, including ones OnyxEnable never
            // added for this kind.
            ShipManager.OnActiveShipChanged.Unsubscribe(this.OnActiveShipChanged);
            ShipManager.OnShipSupplyChanged.Unsubscribe(this.OnShipSupplyChanged);

            // The inventory events are reachable only through the player character, so they are
            // skipped when none exists.
            if (GameState.PlayerCharacter)
            {
                OnyxEventUtility.UnsubscribeSafe(GameState.PlayerCharacter.Inventory.ShipFoodInventory.OnChanged, this.OnInventoryChanged);
                OnyxEventUtility.UnsubscribeSafe(GameState.PlayerCharacter.Inventory.ShipDrinkInventory.OnChanged, this.OnInventoryChanged);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Polling covers value changes no subscribed event reports, such as money for Wages or
            // a new selection for Food.
            OnyxInt currentValue = GetCurrentSupply(this.m_supplyType, this.ShipSupplyType);

            // Only a differing value triggers a redraw, so an unchanged supply costs one lookup
            // per frame.
            if (this.m_lastSupply != currentValue)
            {
                UpdateText();
            }
        }

        private void OnMoraleChanged()
        {
            this.UpdateText();
        }

        private void OnShipSupplyChanged(ShipSupplyType supplyType)
        {
            // The event reports every ship supply kind; only the one this label shows causes a
            // redraw.
            if (this.ShipSupplyType == supplyType)
            {
                this.UpdateText();
            }
        }

        private void OnActiveShipChanged(ShipGameData shipData)
        {
            this.UpdateText();
        }

        private void OnInventoryChanged(BaseInventory sender)
        {
            this.UpdateText();
        }

        protected override void NotifySelectionChanged(ShipConfiguration selection)
        {
            base.NotifySelectionChanged(selection);

            // Only Supply redraws here; other kinds pick up a new selection through the per-frame
            // check.
            if (this.m_supplyType == AbstractedShipSupplyType.Supply)
            {
                this.UpdateText();
            }
        }

        private void UpdateText()
        {
            // The label and optional ticker are fetched on first draw, which can come from
            // OnyxEnable before any event.
            if (this.m_label == null)
            {
                this.m_label = GetComponent<TextMeshPro>();
                this.m_tickerNumber = GetComponent<UIManualTickerNumber>();
            }

            OnyxInt currentValue = GetCurrentSupply(this.m_supplyType, this.ShipSupplyType);
            OnyxInt maxSupply = GetMaxSupply(this.m_supplyType, this.ShipSupplyType);

            // Stored before formatting so OnyxUpdate compares against exactly what was drawn.
            this.m_lastSupply = currentValue;

            // An infinite maximum, as returned for Food, Drink and Wages, shows the value alone
            // even when IncludeMax is set.
            if (this.IncludeMax && !maxSupply.IsPositiveInfinity)
            {
                string maxString = maxSupply.ToStringObfuscate("#0");
                if (this.DarkenMax)
                {
                    float h, s, v;
                    Color.RGBToHSV(m_label.color, out h, out s, out v);
                    // Keeps hue and saturation and cuts brightness to 60%; a label value of 1.0
                    // gives 0.6 for the max.
                    v = v * 0.6f;
                    Color darkenedColor = Color.HSVToRGB(h ,s ,v);
                    maxString = TextTagging.ColorizeText(maxString, darkenedColor);
                }
                if (m_tickerNumber)
                {
                    this.m_tickerNumber.SetCurrentValue(currentValue);
                    // The literal {0} is passed as the current-value argument so the built format
                    // string still has a slot for the ticker's own value, while the max is baked
                    // in.
                    this.m_tickerNumber.SetFormatString(
                        GuiStringTable.Format(
                        451,
                        new object[2]
                        {
                            "{0}",
                            (LineBreak ? "\n" : string.Empty) + maxString
                        }),
                        "#0");
                }
                else
                {
                    // Without a ticker the value is formatted straight into the label with the
                    // same string-table entry.
                    this.m_label.text = GuiStringTable.Format(
                        451,
                        new object[2]
                        {
                        currentValue.ToStringObfuscate("#0"),
                        (LineBreak ? "\n" : string.Empty) + maxString
                        });
                }
            }
            else
            {
                // With no max shown, the ticker is given the value alone.
                if (m_tickerNumber)
                {
                    this.m_tickerNumber.SetCurrentValue(currentValue);
                }
                else
                {
                    this.m_label.text = currentValue.ToStringObfuscate("#0");
                }
            }
        }

        /// <summary>
        /// Returns the current amount, or 0 when a needed manager or the player character is
        /// missing. A selected non-player ship yields 0 for everything except Supply of Ammunition
        /// during a duel, which comes from the duel opponent. Otherwise Supply counts the selected
        /// ship or the global count, Morale comes from the crew manager, Food and Drink are
        /// inventory item counts, and Wages is the player's money.
        /// </summary>
        public OnyxInt GetCurrentSupply(AbstractedShipSupplyType supplyType, ShipSupplyType shipSupplyType)
        {
            ShipManager shipManager = SingletonBehavior<ShipManager>.Instance;

            if (this.ParentSelector != null && this.ParentSelector.SelectedObject != null && !this.ParentSelector.SelectedObject.IsPlayerShip)
            {
                if (supplyType == AbstractedShipSupplyType.Supply && shipSupplyType == ShipSupplyType.Ammunition)
                {
                    if (SingletonBehavior<ShipDuelManager>.Instance != null &&
                        SingletonBehavior<ShipDuelManager>.Instance.CurrentState != null)
                    {
                        return SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Opponent.Ammunition;
                    }
                }

                return 0;
            }

            switch (supplyType)
            {
                case AbstractedShipSupplyType.Supply:
                    if (this.ParentSelector != null && this.ParentSelector.SelectedObject != null)
                    {
                        return shipManager ? shipManager.GetCurrentSupplyCountForShip(this.ParentSelector.SelectedObject.ShipData, shipSupplyType) : 0;
                    }
                    else
                    {
                        return shipManager ? shipManager.GetCurrentSupplyCount(shipSupplyType) : 0;
                    }
                case AbstractedShipSupplyType.Morale:
                {
                    ShipCrewManager crewManager = SingletonBehavior<ShipCrewManager>.Instance;
                    return crewManager ? crewManager.Morale : 0;
                }
                case AbstractedShipSupplyType.Food:
                {
                    return GameState.PlayerCharacter ? GameState.PlayerCharacter.Inventory.ShipFoodInventory.GetItemCount() : (OnyxInt)(0);
                }
                case AbstractedShipSupplyType.Drink:
                {
                    return GameState.PlayerCharacter ? GameState.PlayerCharacter.Inventory.ShipDrinkInventory.GetItemCount() : (OnyxInt)(0);
                }
                case AbstractedShipSupplyType.Wages:
                {
                    return GameState.PlayerCharacter ? GameState.PlayerCharacter.Money : (OnyxInt)(0);
                }
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the displayed maximum: the selected ship's capacity, or the active player ship's
        /// when nothing is selected, 0 if neither exists, a fixed 100 for Morale, and positive
        /// infinity for Food, Drink and Wages so UpdateText omits it.
        /// </summary>
        public OnyxInt GetMaxSupply(AbstractedShipSupplyType supplyType, ShipSupplyType shipSupplyType)
        {
            switch (supplyType)
            {
                case AbstractedShipSupplyType.Supply:
                    if (this.ParentSelector != null && this.ParentSelector.SelectedObject != null)
                    {
                        return this.ParentSelector.SelectedObject == null ? 0 : this.ParentSelector.SelectedObject.ShipData.GetMaxSupply(shipSupplyType);
                    }
                    else
                    {
                        if (SingletonBehavior<ShipManager>.Instance != null && SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip() != null)
                        {
                            return (SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().ShipData.GetMaxSupply(shipSupplyType));
                        }

                        return 0;
                    }
                case AbstractedShipSupplyType.Morale:
                {
                    return 100;
                }
                case AbstractedShipSupplyType.Food:
                case AbstractedShipSupplyType.Drink:
                case AbstractedShipSupplyType.Wages:
                {
                    return OnyxInt.PositiveInfinity;
                }
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
