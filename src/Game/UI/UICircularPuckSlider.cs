/*
 * Places a slider's puck on the child points of a circle grid and picks the setting whose point is
 * nearest the mouse. The base slider calls both overrides to move the puck and read the cursor.
 * After each move the puck is turned to face along its angle from the local origin.
 */
namespace Game.UI
{
    using UnityEngine;

    public class UICircularPuckSlider : UIPuckSlider
    {
        [SerializeField, Tooltip("If set, pulls settings from the specified circle grid.")]
        private UICircleGrid m_mimicGrid;
        [SerializeField, Tooltip("Offset (degrees) to apply to the puck angle.")]
        private float m_puckAngleOffset;

        public override int Range
        {
            get
            {
                // With no grid assigned the base slider's serialized range is used; otherwise each
                // grid child is one notch.
                return (!m_mimicGrid) ? base.Range : m_mimicGrid.ChildCount;
            }
        }

        protected override Vector2 GetPuckPosition(int setting)
        {
            return m_mimicGrid.GetChildPosition(setting);
        }

        protected override int GetSettingByMousePosition()
        {
            Camera ngui3DCamera = InGameUIManager.NGUICamera;
            Matrix4x4 worldToLocalMatrix = transform.worldToLocalMatrix;
            // Converts the mouse from screen space, through the UI camera, into this transform's
            // local space; only x and y are compared below.
            Vector3 mousePos = worldToLocalMatrix.MultiplyPoint3x4(ngui3DCamera.ScreenToWorldPoint(GameInput.MousePosition));

            // Keeps the first child with the smallest squared distance, so ties go to the lower
            // index; with no children the result stays 0.
            float closestDist = float.MaxValue;
            int ret = 0;
            for (int i = 0; i < m_mimicGrid.ChildCount; ++i)
            {
                float thisDist = (this.m_mimicGrid.GetChildPosition(i) - (Vector2)mousePos).sqrMagnitude;
                if (thisDist < closestDist)
                {
                    ret = i;
                    closestDist = thisDist;
                }
            }

            return ret;
        }

        protected override void SetPuckPosition(int setting)
        {
            base.SetPuckPosition(setting);

            var puckTransform = this.Puck.transform;
            // Atan2 of the puck's local position gives its angle in degrees; a puck at (0, 10)
            // gives 90 before the offset is added, as a rotation about z.
            puckTransform.localRotation = Quaternion.AngleAxis((Mathf.Atan2(puckTransform.localPosition.y, puckTransform.localPosition.x) * Mathf.Rad2Deg) + m_puckAngleOffset, Vector3.forward);
        }
    }
}
