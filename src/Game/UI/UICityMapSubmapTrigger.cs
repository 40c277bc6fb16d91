/*
 * Drives one numbered destination button in a city map submap list. Set fills the label and
 * enables or locks the button from the world map visibility of the map. Clicks and hovers forward
 * the stored map to the owning box's Owner to travel there or to preview it. Awake must run before
 * Set, because it caches the button and the parent box that the other methods use.
 */
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UICityMapSubmapTrigger : MonoBehaviour
    {
        public MapGameData MapData { get; private set; }

        [SerializeField]
        private TextMeshPro m_label;
        [SerializeField]
        private UIWidget m_lockIcon;

        private UIMultiSpriteImageButton m_button;
        private UICityMapSubmapBox m_owner;

        private void Awake()
        {
            m_button = GetComponent<UIMultiSpriteImageButton>();
            m_owner = GetComponentInParent<UICityMapSubmapBox>();
        }

        public void Set(int index, MapGameData mapData)
        {
            MapData = mapData;
            // A negative CityMapOverrideName selects the normal display name, and any other value
            // selects the override name, so "3. " is followed by one or the other.
            m_label.text = IntUtils.ToStringLocal(index) + ". " + (mapData.CityMapOverrideName < 0 ? mapData.GetDisplayName() : mapData.GetCityMapOverrideName());
            bool enable = WorldMap.IsUnlockedType(Onyx.SingletonBehavior<WorldMap>.Instance.GetVisibility(mapData));
            m_lockIcon.alpha = enable ? 0f : 1f;
            m_button.SetEnabled(enable);
            m_label.textContainer.width = enable ? 177f : 156f; // Making room for the lock icon if it's there.
        }

        public void SetForceHighlight(bool state)
        {
            m_button.SetOverrideHighlighted(state);
        }

        private void OnClick()
        {
            m_owner.Owner.TravelTo(MapData);
        }

        /// <summary>
        /// The preview is cleared only while it still points at this map, so leaving this button
        /// never wipes a preview that another trigger has just set.
        /// </summary>
        private void OnHover(bool over)
        {
            if (over)
            {
                m_owner.Owner.PreviewDestination = MapData;
            }
            else if (m_owner.Owner.PreviewDestination == MapData)
            {
                m_owner.Owner.PreviewDestination = null;
            }
        }
    }
}
