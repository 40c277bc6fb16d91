/*
 * Adapts a store item for display: tooltips, names and icons come from the item, and the tooltip
 * is prefixed with a price line. UICameraReferenceUpdater, in the same file, keeps UI container
 * layouts pointed at the current UICamera.mainCamera and records every live instance in a static
 * list.
 */
using Game;
using Game.GameData;
using UnityEngine;

namespace Game
{
    public class StoreItemWrapper : IAbilityTooltipContent, IDisplayName, IIcon
    {
        private Item Item;
        private Store Store;
        private bool Buy;

        /// <summary>
        /// Must run before any other member, since they all read Item. When buy is true the buying
        /// price is shown; otherwise the selling price is shown.
        /// </summary>
        public void Set(Item baseItem, Store store, bool buy)
        {
            this.Item = baseItem;
            this.Store = store;
            this.Buy = buy;
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // A quest item offered for sale shows a fixed string-table line above the item's own
            // tooltip instead of a price.
            if ((Buy == false) && (Item.ItemData.IsQuestItem))
            {
                return (GuiStringTable.GetText(4803) + "\n" +
                        Item.GetTooltipContent(owner, advancedMode)
                       );
            }
            return (GuiStringTable.Format(466, 
                        ((Buy == false) ?
                            (Item.GetSingleItemSellValue(Store)) :
                            (Item.GetSingleItemBuyValue(Store))
                        ).ToStringObfuscate()) + "\n" +
                    Item.GetTooltipContent(owner, advancedMode)
                   );
        }

        public string GetName(Gender gender)
        {
            return Item.GetName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            return Item.GetSpriteIcon();
        }
    }
}
namespace Game.UI
{
    using System.Collections.Generic;
    using Onyx;
    using UnityEngine;

    public class UICameraReferenceUpdater : OnyxBehavior
    {
        /// <summary>
        /// Every updater that is awake and not yet destroyed; entries are added in OnyxAwake and
        /// removed in OnyxDestroy.
        /// </summary>
        private static List<UICameraReferenceUpdater> m_instances = new List<UICameraReferenceUpdater>();
        public static List<UICameraReferenceUpdater> Instances
        {
            get { return UICameraReferenceUpdater.m_instances; }
        }

        private UIContainerLayout[] m_containers;
        public UIContainerLayout[] Containers { get { return m_containers; } }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            CacheComponents();

            if (!UICameraReferenceUpdater.m_instances.Contains(this))
            {
                UICameraReferenceUpdater.m_instances.Add(this);
            }
        }

        protected override void OnyxDestroy()
        {
            UICameraReferenceUpdater.m_instances.Remove(this);

            base.OnyxDestroy();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            CacheComponents();
            UpdateCameras();
        }

        /// <summary>
        /// Runs again in late update, so a main camera swapped during Update is picked up in the
        /// same frame.
        /// </summary>
        protected override void OnyxLateUpdate()
        {
            base.OnyxLateUpdate();
            UpdateCameras();
        }

        /// <summary>
        /// Filled only on the first call, including inactive children, so the call from OnyxUpdate
        /// each frame costs only a null check.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();
            if (m_containers == null)
            {
                m_containers = GetComponentsInChildren<UIContainerLayout>(true);
            }
        }

        private void UpdateCameras()
        {
            if (UICamera.mainCamera != null && this.m_containers != null && this.m_containers.Length > 0)
            {
                for (int i = 0; i < this.m_containers.Length; i++)
                {
                    // Containers with no camera are left alone. A container pointing at another
                    // camera is switched and given a UIMainMenuMasterUICameraListener if it lacks
                    // one.
                    if (this.m_containers[i].uiCamera != null && this.m_containers[i].uiCamera != UICamera.mainCamera)
                    {
                        this.m_containers[i].UpdateCameraReference(UICamera.mainCamera);
                        ResourceManager.GetOrAddComponent<UIMainMenuMasterUICameraListener>(this.m_containers[i].gameObject);
                    }
                }
            }
        }
    }
}
