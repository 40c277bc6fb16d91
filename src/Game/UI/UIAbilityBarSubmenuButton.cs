/*
 * Drives one action-bar button that opens a submenu row beneath it when hovered or clicked, fills
 * that row according to the button's action type, and closes it when the cursor leaves. Each
 * update checks three things: the hover state, whether another button has taken the row, and a
 * short countdown that keeps an open row alive while the mouse travels toward it. ShowSubrow
 * claims a row from the shared UIAbilityBar and records it in Subrow. HideSubrow asks the bar to
 * close that row, and NotifySubrowHidden clears the local reference and highlight. The button also
 * listens to the selected character's ability activations so that modal group buttons show the
 * chosen mode.
 */
using Game.GameData;
using Onyx;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
    public class UIAbilityBarSubmenuButton : UIAbilityBarButton
    {
        public UIAbilityBarRow Subrow { get; private set; }

        public UISprite ExpandGrooveSprite;
        public UISprite PointerSprite;
        public UISprite ActiveFrame;

        /// <summary>
        /// Number of updates during which hover-driven opening and closing are held back. It is
        /// refilled to 4 while the mouse heads toward an active subrow and decremented every
        /// update, so it can go negative.
        /// </summary>
        private int m_movingToSubrowCountdown;
        /// <summary>
        /// Character whose OnActivateAbility event currently has this button's handler, kept so the
        /// handler can be removed when the selection changes.
        /// </summary>
        private CharacterStats m_subscribedTo;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // The highlight and pointer stay hidden until a subrow is shown.
            if (ActiveFrame)
            {
                ActiveFrame.alpha = 0;
            }
            if (PointerSprite)
            {
                PointerSprite.alpha = 0;
            }
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);

            // Moves the subscription from the previous selection to the new one, so only the
            // current character's activations reach this button; a null selection leaves no
            // subscription.
            if (m_subscribedTo)
            {
                m_subscribedTo.OnActivateAbility -= OnActivateAbility;
            }
            m_subscribedTo = selection;
            if (m_subscribedTo)
            {
                m_subscribedTo.OnActivateAbility += OnActivateAbility;
            }
        }

        void OnActivateAbility(GenericAbility ability, CombatEventArgs args)
        {
            // Only modal group buttons react. When the character activates a modal ability
            // belonging to this button's group, the button's visuals switch to that ability with
            // no glow.
            if (m_Action == AbilityBarButtonType.SubmenuModalGroup && ability.GenericAbilityData.IsModal &&
                ability.GenericAbilityData.ModalGroup.Equals((ModalGroupGameData)m_target))
            {
                SetVisuals(ability, UIInventoryBaseGridItem.GlowType.None);
            }
        }

        protected override void OnyxUpdate()
        {
            // Another button has taken over the row, so this button drops its reference and
            // highlight without closing the row.
            if (Subrow != null && Subrow.SubrowOwner != this)
            {
                NotifySubrowHidden();
            }

            m_movingToSubrowCountdown--;
            // The mouse counts as heading toward the subrow when its vertical movement exceeds 0.3
            // of the horizontal movement and it is below the owning row's ScreenPos.y plus one
            // cell height. For example, a delta of (10, 4) passes because 4 > 3, while (20, 4)
            // fails because 4 > 6 is false.
            bool movingInDirectionOfSubrow = GameInput.MouseDelta.y > Mathf.Abs(GameInput.MouseDelta.x) * 0.3f 
                && GameInput.MousePosition.y < Owner.Owner.ScreenPos.y + Owner.Owner.ParentGrid.cellHeight;
            if (movingInDirectionOfSubrow && Owner.Owner.IsSubrowActive())
            {
                // Refilled on every such frame. Because the decrement runs first, hover-driven
                // opening and closing stay blocked for four updates after the movement stops.
                m_movingToSubrowCountdown = 4;
            }

            if (Subrow == null && Hovered && m_button.enabled && IsActionSubmenu())
            {
                // With no row open anywhere there is nothing to travel toward, so the row opens on
                // hover at once.
                if (!Owner.Owner.IsSubrowActive())
                {
                    m_movingToSubrowCountdown = 0;
                }
                if (m_movingToSubrowCountdown <= 0)
                {
                    ShowSubrow(false);
                }
            }
            else if (Subrow != null && !Hovered && !Subrow.Locked && m_movingToSubrowCountdown <= 0)
            {
                // Keeps the row open while the cursor is over any UI object inside the subrow's
                // transform hierarchy.
                if (!GameCursor.UiObjectUnderCursor || !GameCursor.UiObjectUnderCursor.transform.HasParent(Subrow.transform))
                {
                    HideSubrow();
                }
            }
            base.OnyxUpdate();
        }

        /// <summary>
        /// Highlights the button and fills a row from UIAbilityBar according to m_Action. Passing
        /// locked marks the row as pinned, so losing hover in OnyxUpdate does not close it.
        /// </summary>
        public void ShowSubrow(bool locked)
        {
            if (ActiveFrame)
            {
                ActiveFrame.alpha = 1;
            }
            if (PointerSprite)
            {
                PointerSprite.alpha = 1;
            }

            if (m_Action == AbilityBarButtonType.SubmenuWeaponSets)
            {
                CharacterStats selectedStats = ParentSelector.SelectedObject;
                Equipment equipment = ComponentUtils.GetComponent<Equipment>(selectedStats);
                // Weapon sets open only when the selected character has Equipment that is not
                // locked; otherwise any row this button owns is closed.
                if (equipment && !(selectedStats && selectedStats.IsEquipmentLocked))
                {
                    Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                    Subrow.Locked = locked;
                    Subrow.SetIdentification(GuiStringTable.GetText(221));
                    Subrow.AddWeaponSetSets();
                }
                else
                {
                    HideSubrow();
                }
            }
            else if (m_Action == AbilityBarButtonType.SubmenuItems)
            {
                Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                Subrow.Locked = locked;
                Subrow.SetIdentification(GuiStringTable.GetText(1020));
                Subrow.AddItemSets();
            }
            else if (m_Action == AbilityBarButtonType.SubmenuSpells)
            {
                Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                Subrow.Locked = locked;
                // AddClassSpellSets supplies the title through IDTitle, which is then formatted
                // with the ordinal of TargetIndex.
                string IDTitle = string.Empty;
                Subrow.AddClassSpellSets(TargetIndex, out IDTitle);
                Subrow.SetIdentification(IDTitle.Format(GuiStringTable.Format(410, Ordinal.Get(TargetIndex))));
            }
            else if (m_Action == AbilityBarButtonType.SubmenuClassPoolAbilities)
            {
                Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                Subrow.Locked = locked;
                Subrow.SetIdentification(GuiStringTable.Format(2651, ((CharacterClassGameData)m_target).GetDisplayName()));
                Subrow.AddClassPoolAbilitySets((CharacterClassGameData)m_target, false);
            }
            else if (m_Action == AbilityBarButtonType.SubmenuChants)
            {
                Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                Subrow.Locked = locked;
                Subrow.SetIdentification(GuiStringTable.GetText(454));
                Subrow.AddChantsSet();
            }
            else if (m_Action == AbilityBarButtonType.SubmenuHotkeys)
            {
                Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                Subrow.Locked = locked;
                Subrow.SetIdentification(GuiStringTable.GetText(1662));
                Subrow.AddHotkeySet();
            }
            else if (m_Action == AbilityBarButtonType.SubmenuModalGroup)
            {
                Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                Subrow.Locked = locked;
                Subrow.SetIdentification(((ModalGroupGameData)m_target).GetDisplayName());
                Subrow.AddModalSet((ModalGroupGameData)m_target);
            }
            else if (m_Action == AbilityBarButtonType.SubmenuAIState)
            {
                Subrow = UIAbilityBar.Instance.ShowSubrowIfNew(this);
                Subrow.Locked = locked;
                Subrow.SetIdentification(GuiStringTable.GetText(2154));
                Subrow.AddAIToggleSet();
            }
            else
            {
                // Action types without a submenu close any row this button holds.
                HideSubrow();
            }
        }

        public void HideSubrow()
        {
            // The bar closes rows by sub level, and the local state is cleared even when there is
            // no bar or no row.
            if (UIAbilityBar.Instance && Subrow != null)
            {
                UIAbilityBar.Instance.HideSubrow(Subrow.SubLevel);
            }
            NotifySubrowHidden();
        }

        public void NotifySubrowHidden()
        {
            if (Subrow != null && Subrow.SubrowOwner == this)
            {
                // Clears the row's back-reference to this button before the local reference is
                // dropped.
                Subrow.SubrowOwner = null;
            }
            Subrow = null;
            if (ActiveFrame)
            {
                ActiveFrame.alpha = 0;
            }
            if (PointerSprite)
            {
                PointerSprite.alpha = 0;
            }
        }

        protected override void SetActionHelper()
        {
            // The expand groove is visible only for submenu action types.
            ExpandGrooveSprite.alpha = IsActionSubmenu() ? 1f : 0f;
            base.SetActionHelper();
        }

        public override void Trigger()
        {
            switch (m_Action)
            {
                // For these types a click toggles the lock of an open row, pinning or unpinning
                // it, or opens a new row that is already locked.
                case AbilityBarButtonType.SubmenuSpells:
                case AbilityBarButtonType.SubmenuHotkeys:
                case AbilityBarButtonType.SubmenuItems:
                    if (Subrow != null)
                    {
                        Subrow.Locked = !Subrow.Locked;
                    }
                    else
                    {
                        ShowSubrow(true);
                    }
                    break;
                case AbilityBarButtonType.SubmenuWeaponSets:
                    // A click switches directly to the next weapon set instead of opening the row,
                    // then closes any open row.
                    Equipment equipment = ComponentUtils.GetComponent<Equipment>(ParentSelector.SelectedObject);
                    if (equipment)
                    {
                        equipment.SelectNextWeaponSet();
                    }
                    HideSubrow();
                    break;
                case AbilityBarButtonType.SubmenuAIState:
                    // Cycles the auto-attack state for all multiselected characters at once.
                    AutoAttackSettings.CycleEnabledState(
                        ParentMultiselector.MultiselectedCharacters.Select(cs => cs.gameObject));
                    break;
                default:
                    // Other types close the row and show the tooltip instead.
                    HideSubrow();
                    OnTooltip(true);
                    break;
            }
        }
    }
}
