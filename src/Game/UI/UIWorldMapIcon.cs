/*
 * Drives one clickable world-map icon that stands either for a single map or, when its map lookup
 * yields nothing, for a zone of several maps. Each frame it recomputes from world-map visibility
 * whether the button is enabled and whether the locked overlay shows. Clicks travel through the
 * owning UICityMapManager or open its submap box, hover sets that manager's preview destination,
 * and the label is filled from an override string, the map name or the zone name.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIWorldMapIcon : OnyxBehavior
    {
        [TooltipAttribute("The map this icon represents.")]
        public MapType MapType;

        [TooltipAttribute("The zone this icon represents.")]
        public CityMapZoneGameDataReference ZoneType = new CityMapZoneGameDataReference();

        public DatabaseStringLabel Label;
        public DatabaseString OverrideDisplayName = new DatabaseString();
        public UISprite Sprite;

        [SerializeField]
        private UIWidget m_lockedSprite;

        private UIMultiSpriteImageButton m_button;
        private UICityMapManager m_owner;

        public MapGameData MapData
        {
            get { return WorldMap.GetMapData(MapType); }
        }

        public CityMapZoneGameData ZoneData
        {
            get { return ZoneType.Data; }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_button = GetComponent<UIMultiSpriteImageButton>();
            // The owning manager is found up the hierarchy once; the click and hover handlers use
            // it without a null check, so the icon must sit under a UICityMapManager.
            m_owner = GetComponentInParent<UICityMapManager>();

            RefreshName();
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();

            // Also refreshed on validation so the label tracks changes to MapType, ZoneType or the
            // override string.
            RefreshName();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (m_button)
            {
                m_button.SetEnabled(true);
            }
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if (m_button)
            {
                m_button.SetEnabled(false);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (MapData != null)
            {
                var locationVisibility = WorldMap.Instance.GetVisibility(MapData);
                var mapIsVisible = WorldMap.IsUnlockedType(locationVisibility);

                // A visible map is drawn as enabled but is only clickable when it is not the map
                // the party is already in.
                var isAnotherMap = mapIsVisible && MapData != GameState.Instance.CurrentMap;

                m_button.SetAppearEnabled(mapIsVisible);
                m_button.SetEnabled(isAnotherMap);
                m_lockedSprite.gameObject.SetActive(false);
            }
            else
            {
                // Zone icon: a hidden main map locks the whole zone; otherwise the icon unlocks as
                // soon as any one map in the zone is visible, and the loop stops at the first such
                // map.
                if (WorldMap.Instance.GetVisibility(ZoneData.MainMap) == MapVisibilityType.Hidden)
                {
                    m_button.SetEnabled(false);
                    m_lockedSprite.gameObject.SetActive(true);
                }
                else
                {
                    var isVisible = false;
                    var mapsInZone = ZoneData.GetMapsInZone();

                    for (int i = 0; i < mapsInZone.Count; i++)
                    {
                        var visibilityType = WorldMap.Instance.GetVisibility(mapsInZone[i]);

                        if (WorldMap.IsVisibleType(visibilityType))
                        {
                            isVisible = true;
                            break;
                        }
                    }

                    m_button.SetEnabled(isVisible);
                    m_lockedSprite.gameObject.SetActive(!isVisible);
                }
            }
        }

        // Action objects' event methods are private in NGUI
        private void OnClick()
        {
            if (DataObject.IsNullOrEmpty(MapData))
            {
                // Travels straight to the zone's main map when there is no active submap box to
                // choose from or the zone offers only one scene.
                if (m_owner.SubmapBox == null
                    || !m_owner.SubmapBox.isActiveAndEnabled
                    || UICityMapSubmapBox.IsOnlyOneSceneAvailable(ZoneData))
                {
                    m_owner.TravelTo(ZoneData.MainMap);
                }
                else if (m_owner.SubmapBox.IsShowingOrWillShow(ZoneData))
                {
                    m_owner.TravelTo(ZoneData.MainMap);
                }
                else
                {
                    m_owner.SubmapBox.Show(ZoneData);
                }
            }
            else
            {
                m_owner.TravelTo(MapData);
            }
        }

        // Action objects' event methods are private in NGUI
        private void OnHover(bool state)
        {
            MapGameData previewDestinationMap = DataObject.IsNullOrEmpty(MapData)
                ? ZoneData.MainMap
                : MapData;

            if (m_owner.SubmapBox != null)
            {
                m_owner.SubmapBox.SetMapForceHighlight(previewDestinationMap, state);
            }

            // Leaving clears the preview only if it still points at this icon's destination, so an
            // icon hovered in the meantime keeps its preview when this one reports its exit.
            if (state)
            {
                m_owner.PreviewDestination = previewDestinationMap;
            }
            else if (m_owner.PreviewDestination == previewDestinationMap)
            {
                m_owner.PreviewDestination = null;
            }
        }

        /// <summary>
        /// for custom DatabaseStrings, they need to be refreshed when you want it to display.
        /// </summary>
        public void RefreshName()
        {
            // Label priority is a valid override string, then the map's display name from its
            // world-map location string table, then the zone's own string; with no Label nothing
            // happens.
            if (Label)
            {
                if (OverrideDisplayName.IsValidString)
                {
                    Label.SetString(OverrideDisplayName, Gender.Neuter);
                }
                else if (!DataObject.IsNullOrEmpty(MapData))
                {
                    Label.SetString(MapData.WorldMapLocationComponent.DisplayNameStringTable, MapData.DisplayName, Gender.Neuter);
                }
                else
                {
                    Label.SetString(ZoneData.GetDatabaseString(), Gender.Neuter);
                }
            }
        }
    }
}
