/*
 * Every frame, Container is active while the world map is active, or while it isn't when Invert is
 * set; a missing WorldMapGlobal counts as inactive.
 */
using System;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltipAttribute("Enables the specified Game Object only while the world map is active.")]
    public class UIWorldMapVisibility : MonoBehaviour
    {
        public GameObject Container;
        public bool Invert;

        private void Update()
        {
            this.Container.SetActive(!(Invert == (WorldMapGlobal.Instance && WorldMapGlobal.Instance.IsWorldMapActive)));
        }
    }
}
