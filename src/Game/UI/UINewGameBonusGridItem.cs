/*
 * Shows one tile of the new game bonus grid for a bonus group. Its cost is the sum of the group's
 * bonus costs. Clicking adds or removes the group through NewGameBonusManager, and hovering sends
 * the group to UINewGameBonusManager to show its text. After every click, all tiles in the scene
 * refresh, because the points one tile spends decide whether the others are affordable.
 */
using System.IO;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UINewGameBonusGridItem : MonoBehaviour
    {
        public GameObject BonusDetailParent;
        public UIMultiSpriteImageButton FrameButton;
        public TMPro.TextMeshPro CostLabel;
        public UISprite BonusIcon;

        private GameData.NewGameBonusGroupGameData m_bonus;
        /// <summary>
        /// Holds the sum of all bonus costs in the group; for example, costs 2 and 3 give 5.
        /// Refresh compares it with the free points.
        /// </summary>
        private int m_bonusCost;

        private bool m_hovered = false;

        private void Start()
        {
            FrameButton.onClick += OnClick;
            FrameButton.OnHoverAlways.Subscribe(OnHoverAlways);
        }

        public void SetBonusData(GameData.NewGameBonusGroupGameData bonus)
        {
            m_bonus = bonus;
            for (int i = 0; i < bonus.Bonuses.Length; i++)
            {
                m_bonusCost += bonus.Bonuses[i].Cost;
            }
            CostLabel.text = m_bonusCost.ToString();
            // The icon comes from the first bonus, so a group needs at least one entry. The path
            // is cut to its file name without extension to match a sprite name.
            BonusIcon.spriteName = Path.GetFileNameWithoutExtension(bonus.Bonuses[0].SpriteIcon);

            Refresh();
        }

        public void OnHoverAlways(GameObject go, bool over)
        {
            m_hovered = over;
            if (m_hovered)
            {
                Onyx.SingletonBehavior<UINewGameBonusManager>.Instance.HandleHover(m_bonus);
            }

            Refresh();
        }

        public void OnClick(GameObject go)
        {
            // The button's current toggle state decides whether the group is added or removed.
            bool toggleState = FrameButton.ToggleState;
            if (toggleState)
                SingletonBehavior<NewGameBonusManager>.Instance.AddBonus(m_bonus);
            else
                SingletonBehavior<NewGameBonusManager>.Instance.RemoveBonus(m_bonus);

            // This is a pretty braindead way of handling the availability checking, but it'll work
            foreach (UINewGameBonusGridItem item in GameObject.FindObjectsOfType<UINewGameBonusGridItem>())
                item.Refresh();
        }

        public void Refresh()
        {
            bool active = SingletonBehavior<NewGameBonusManager>.Instance.IsBonusSelected(m_bonus);

            // A selected group stays clickable so it can be removed. An unselected one is
            // clickable only if the free points cover its cost: 10 unlocked minus 7 spent leaves
            // 3, which disables a group costing 4.
            if (!active)
            {
                int availablePoints = SingletonBehavior<NewGameBonusManager>.Instance.GetTotalNewGameBonusPointsUnlocked() - SingletonBehavior<NewGameBonusManager>.Instance.GetTotalPointsSpent();
                if (availablePoints >= m_bonusCost)
                {
                    FrameButton.SetEnabled(true);
                }
                else
                {
                    FrameButton.SetEnabled(false);
                }
            }
            else
                FrameButton.SetEnabled(true);

            string stateSuffix = string.Empty;
            // The frame sprite is affordable, claimed or unaffordable, each with a hover variant,
            // chosen from the button's enabled flag and the selection.
            if (FrameButton.enabled)
            {
                if (!active)
                    stateSuffix = m_hovered ? "blessing_affordable_hover" : "blessing_affordable";
                else
                    stateSuffix = m_hovered ? "blessing_claimed_hover" : "blessing_claimed";
            }
            else
                stateSuffix = m_hovered ? "blessing_unaffordable_hover" : "blessing_unaffordable";

            FrameButton.GetComponentInChildren<UISprite>().spriteName = stateSuffix;
        }
    }
}
