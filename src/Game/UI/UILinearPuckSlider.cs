/*
 * Places the puck along x between PuckMin and PuckMax in evenly spaced notches, and maps the
 * mouse's local x back to the nearest notch.
 */
namespace Game.UI
{
    using UnityEngine;

    public class UILinearPuckSlider : UIPuckSlider
    {
        public float PuckMin;
        public float PuckMax;

        public float PixelRange
        {
            get
            {
                return this.PuckMax - this.PuckMin;
            }
        }

        private float NotchSize
        {
            get
            {
                // Gap between notches; 200 pixels over 5 notches gives 50.
                return this.PixelRange / (this.Range - 1);
            }
        }

        protected override Vector2 GetPuckPosition(int setting)
        {
            return new Vector2(this.PuckMin + (setting * this.NotchSize), this.Puck.transform.localPosition.y);
        }

        protected override int GetSettingByMousePosition()
        {
            Camera ngui3DCamera = InGameUIManager.NGUICamera;
            Vector3 mouseWorldPos = transform.worldToLocalMatrix.MultiplyPoint3x4(ngui3DCamera.ScreenToWorldPoint(GameInput.MousePosition));
            // Offsetting by half a notch and adding one rounds to the nearest notch. With PuckMin
            // 0 and NotchSize 50, x = 80 gives floor(55 / 50) + 1 = 2. Out-of-range results are
            // clamped by the base setter.
            return Mathf.FloorToInt((mouseWorldPos.x - PuckMin - (NotchSize / 2)) / NotchSize) + 1;
        }
    }
}
