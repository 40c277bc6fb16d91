/*
 * Keeps an embark button's enabled state in step with designer-set conditions, a destination point
 * and the city map mover. It subscribes to the owning UICityMapManager's mover in OnyxAwake. It
 * re-evaluates when enabled and whenever movement starts or stops, and it unsubscribes on destroy.
 */
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Enables the attached button iff the player can embark to the world map.")]
    [RequireComponent(typeof(UIIsButton))]
    public class UIEmbarkButton : Onyx.OnyxBehavior
    {
        public WorldMapTransitMode EmbarkMode = WorldMapTransitMode.Sailing;
        public UICityMapMapPoint DestinationPoint;
        public List<ConditionalScript> Conditions = new List<ConditionalScript>();

        /// <summary>
        /// Built from Conditions on the first evaluation and never rebuilt, so later edits to
        /// Conditions are not seen.
        /// </summary>
        private List<ConditionalCall> m_internalConditions;
        private UIIsButton m_button;
        private UICityMapManager m_owner;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_owner = GetComponentInParent<UICityMapManager>();
            m_button = GetComponent<UIIsButton>();

            m_owner.Mover.OnIsMovingChanged.Subscribe(OnIsMovingChanged);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            UpdateEnabledState();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (m_owner != null && m_owner.Mover != null)
            {
                m_owner.Mover.OnIsMovingChanged.UnsubscribeSafe(OnIsMovingChanged);
            }
        }

        private void OnIsMovingChanged(UICityMapMover sender, bool isMoving)
        {
            UpdateEnabledState();
        }

        private void UpdateEnabledState()
        {
            if (m_internalConditions == null)
            {
                m_internalConditions = new List<ConditionalCall>();

                foreach (ConditionalScript script in Conditions)
                {
                    m_internalConditions.Add(script.ToConditionalCall());
                }
            }

            // A missing destination or a failing condition disables the button. Sailing mode also
            // requires the world map to allow embarking.
            bool disable = DestinationPoint == null || !ConditionalToggle.Evaluate(m_internalConditions, this);
            if(EmbarkMode == WorldMapTransitMode.Sailing)
            {
                disable = disable || !WorldMap.Instance.EmbarkEnabled;
            }
            // A moving mover blocks clicks without counting as disabled, so the forced appearance
            // below still shows the button as usable while the map moves.
            m_button.SetEnabled(!disable && !m_owner.Mover.IsMoving);

            UIMultiSpriteImageButton multiImage = m_button as UIMultiSpriteImageButton;
            if (multiImage != null)
            {
                // SetAppearEnabled(true) keeps the enabled look even while SetEnabled(false) is in
                // force because of movement. ClearAppearEnabled lets a real disable show.
                if (!disable)
                {
                    multiImage.SetAppearEnabled(true);
                }
                else
                {
                    multiImage.ClearAppearEnabled();
                }
            }
        }
    }
}
