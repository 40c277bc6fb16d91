/*
 * Builds and tints the world-map ship model for an actor. OnyxAwake finds a ShipAppearance under
 * WaterVisualChild, and CacheComponents stores the NavMeshAgent. SetShip and SetShipType each load
 * the world-map model visual data through ResourceManager, initialise the appearance, then call
 * Generate. SetShipType also recolours every renderer under the water visual with material
 * property blocks. Both setters use m_shipAppearance, so they must run after OnyxAwake.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    public class WorldMapActor : Onyx.OnyxBehavior
    {
        #region Fields

        [Tooltip("")]
        public GameObject WaterVisualChild;

        [Tooltip("")]
        public GameObject LandVisualChild;

        // Components
        protected NavMeshAgent m_agent = null;
        /// <summary>
        /// Set in OnyxAwake, not in CacheComponents, and used by every method that rebuilds or
        /// tints the ship.
        /// </summary>
        protected ShipAppearance m_shipAppearance = null;

        #endregion

        #region Overrides

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // The true argument includes inactive children, so the appearance is found even while
            // the water visual is hidden.
            m_shipAppearance = WaterVisualChild.GetComponentInChildren<ShipAppearance>(true);
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            m_agent = GetComponent<NavMeshAgent>();
        }

        protected void SetShip(ShipConfiguration ship)
        {
            // The model key is passed to LoadAsset without an empty check, and no tints are
            // applied afterwards, unlike SetShipType.
            m_shipAppearance.ModelVisualData = ResourceManager.LoadAsset(ship.ShipData.WorldMapModelVisualData, AssetBundleHint.Characters, false, RootObjectContainer.ContainerType.LocalScene) as ShipModelVisualData;
            m_shipAppearance.InitData(ship, false, GameData.ShipMovementType.Sailing);
            m_shipAppearance.Generate();
        }

        protected void SetShipType(GameData.ShipGameData shipType)
        {
            // An empty WorldMapModelVisualData key leaves ModelVisualData null instead of
            // attempting a load.
            m_shipAppearance.ModelVisualData = string.IsNullOrEmpty(shipType.WorldMapModelVisualData) ? null : ResourceManager.LoadAsset(shipType.WorldMapModelVisualData, AssetBundleHint.Characters, false, RootObjectContainer.ContainerType.LocalScene) as ShipModelVisualData;
            m_shipAppearance.InitData(shipType);
            m_shipAppearance.Generate();

            // Tints run after Generate, so they reach whatever renderers exist under the water
            // visual at that point.
            ApplyAllTints(shipType);
        }

        private void ApplyAllTints(GameData.ShipGameData shipData)
        {
            OnShipColorChanged(ShipColorType.Hull, Onyx.ColorUtilities.Color(shipData.HullColor));
            OnShipColorChanged(ShipColorType.SailsMajor, Onyx.ColorUtilities.Color(shipData.SailsMajorColor));
            OnShipColorChanged(ShipColorType.SailsMinor, Onyx.ColorUtilities.Color(shipData.SailsMinorColor));
        }

        protected void OnShipColorChanged(ShipColorType colorType, Color color)
        {
            // The property name is built from the enum name; for example, ShipColorType.SailsMajor
            // becomes "_SailsMajorColor". Each renderer's existing block is read first, so
            // overrides already set on it are kept and only this one colour changes.
            var prop = new MaterialPropertyBlock();

            foreach (var mr in WaterVisualChild.GetComponentsInChildren<Renderer>())
            {
                mr.GetPropertyBlock(prop);
                
                // Find the material property name associated with this material slot index
                prop.SetColor("_" + colorType.ToString() + "Color", color);
                mr.SetPropertyBlock(prop);
            }
        }

        #endregion
    }
}
