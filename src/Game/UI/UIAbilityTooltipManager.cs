/*
 * Keeps one shared set of ability tooltips, each a clone from the UIPopulator base, picked by
 * index. Callers get the UIAbilityTooltip on the clone that ActivateClone returns for that index
 * and pass it the anchor, the content and a pivot. The Show overloads all end in one
 * UIAbilityTooltip.Show call; the short ones fill in no owner and a BottomLeft pivot. The static
 * Instance is the usual entry point, and all tooltips are hidden when a level unloads so none
 * stays on screen into the next map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
    public class UIAbilityTooltipManager : UIPopulator
    {
        /// <summary>
        /// Set in OnyxAwake. OnyxDestroy clears it only while it still points at this manager, so
        /// destroying an older copy doesn't null out a newer one.
        /// </summary>
        public static UIAbilityTooltipManager Instance { get; private set; }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            Instance = this;
            // Paired with the unsubscribe in OnyxDestroy; without that, the static event would
            // keep calling a destroyed manager.
            GameState.OnLevelUnload += this.OnLevelUnload;
        }

        private void OnLevelUnload(GameData.MapGameData nextMap)
        {
            this.HideAll();
        }

        protected override void OnyxDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            GameState.OnLevelUnload -= this.OnLevelUnload;
            base.OnyxDestroy();
        }

        public UIWidget GetBg(int index)
        {
            // Only the upper bound is checked: an index at or past the clone count gives null
            // rather than an out-of-range error.
            if (this.m_clones.Count > index)
            {
                return this.m_clones[index].GetComponent<Game.UI.UIAbilityTooltip>().Background;
            }

            return null;
        }

        public Game.UI.UIAbilityTooltip Show(int index, IUIWidget element, IEnumerable<IAbilityTooltipContent> data)
        {
            return this.Show(index, element, null, IUIWidgetPivot.BottomLeft, data);
        }

        public Game.UI.UIAbilityTooltip Show(int index, IUIWidget element, GameObject owner, IEnumerable<IAbilityTooltipContent> data)
        {
            return this.Show(index, element, owner, IUIWidgetPivot.BottomLeft, data);
        }

        public Game.UI.UIAbilityTooltip Show(int index, IUIWidget element, GameObject owner, IUIWidgetPivot pivot, IEnumerable<IAbilityTooltipContent> data)
        {
            // Only the IEnumerable overload with a pivot returns null for empty content. The
            // params overloads below show the tooltip even when the array is empty.
            if (!data.Any())
            {
                return null;
            }

            UIAbilityTooltip tooltip = this.ActivateClone(index).GetComponent<UIAbilityTooltip>();
            tooltip.Show(element, data, pivot, owner);
            return tooltip;
        }

        public Game.UI.UIAbilityTooltip Show(int index, IUIWidget element, params IAbilityTooltipContent[] data)
        {
            return this.Show(index, element, null, IUIWidgetPivot.BottomLeft, data);
        }

        public Game.UI.UIAbilityTooltip Show(int index, IUIWidget element, GameObject owner, params IAbilityTooltipContent[] data)
        {
            return this.Show(index, element, owner, IUIWidgetPivot.BottomLeft, data);
        }

        public Game.UI.UIAbilityTooltip Show(int index, IUIWidget element, GameObject owner, IUIWidgetPivot prefer, params IAbilityTooltipContent[] data)
        {
            UIAbilityTooltip tooltip = this.ActivateClone(index).GetComponent<UIAbilityTooltip>();
            tooltip.Show(element, data, prefer, owner);
            return tooltip;
        }

        /// <summary>
        /// The iconSize argument goes to the tooltip instead of an owner; the pivot is fixed at
        /// BottomLeft.
        /// </summary>
        public Game.UI.UIAbilityTooltip Show(int index, IUIWidget element, int iconSize, params IAbilityTooltipContent[] data)
        {
            UIAbilityTooltip tooltip = this.ActivateClone(index).GetComponent<UIAbilityTooltip>();
            tooltip.Show(element, data, IUIWidgetPivot.BottomLeft, iconSize);
            return tooltip;
        }

        public UIAbilityTooltip Show(int index, Rect world, GameObject owner, IUIWidgetPivot prefer, params IAbilityTooltipContent[] data)
        {
            UIAbilityTooltip tooltip = this.ActivateClone(index).GetComponent<UIAbilityTooltip>();
            tooltip.Show(world, data, prefer, owner);
            return tooltip;
        }

        public Game.UI.UIAbilityTooltip Show(int index, GameObject anchorObject, GameObject owner, IUIWidgetPivot prefer, params IAbilityTooltipContent[] data)
        {
			UIAbilityTooltip tooltip = this.ActivateClone(index).GetComponent<UIAbilityTooltip>();
			tooltip.Show(anchorObject, data, prefer, owner);
			return tooltip;
        }

        public void Hide(int index)
        {
            // Uses the same ActivateClone(index) lookup as Show, so it reaches the tooltip that
            // Show returned for that index.
            UIAbilityTooltip tooltip = this.ActivateClone(index).GetComponent<UIAbilityTooltip>();
            tooltip.Hide();
        }

        public void HideAll()
        {
            if (this.m_clones != null)
            {
                foreach (GameObject clone in this.m_clones)
                {
                    // Unity's overloaded bool test skips clones that were destroyed but are still
                    // listed.
                    if (clone)
                    {
                        clone.GetComponent<UIAbilityTooltip>().Hide();
                    }
                }
            }
        }
    }
}
