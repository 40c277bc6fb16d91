/*
 * Bends a TextMeshPro text along VertexCurve. Each visible character is lifted by the curve's
 * value at its horizontal position and rotated to follow the curve's slope there. Warping runs on
 * Start, on validation in edit mode and from the text's OnTextGenerated event, which the first
 * WarpText call subscribes to. Vertices are edited in place in the text's mesh info, then pushed
 * back with UpdateVertexData.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class CurveText : OnyxBehavior
    {
        /// <summary>
        /// The default curve is 0 at both ends and at the middle, and peaks at 2 at a quarter and
        /// three quarters. Its x is the character's position normalized across the text bounds.
        /// </summary>
        public AnimationCurve VertexCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 2), new Keyframe(0.5f, 0), new Keyframe(0.75f, 2), new Keyframe(1, 0));
        public float CurveScale = 1.0f;

        /// <summary>
        /// Not serialized. While it is null, WarpText fetches it and subscribes to OnTextGenerated.
        /// </summary>
        [System.NonSerialized]
        private TMPro.TMP_Text m_textComponent;

        protected override void OnyxValidate()
        {
            base.OnyxValidate();

            // Once the component is cached, the text is only marked dirty so it rebuilds. Before
            // that, WarpText is called directly so it can find the component and subscribe.
            if (m_textComponent != null)
                m_textComponent.SetVerticesDirty();
            else
                WarpText();
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            WarpText();
        }

        void OnTextGenerated(TMPro.TMP_Text sender)
        {
            WarpText();
        }

        void WarpText()
        {
            if (m_textComponent == null)
            {
                m_textComponent = gameObject.GetComponent<TMPro.TMP_Text>();
                m_textComponent.OnTextGenerated.Subscribe(OnTextGenerated);
            }

            // Clamping holds characters outside 0..1 at the curve's end values instead of
            // repeating or mirroring the curve.
            VertexCurve.preWrapMode = WrapMode.ClampForever;
            VertexCurve.postWrapMode = WrapMode.ClampForever;

            TMPro.TMP_TextInfo textInfo = m_textComponent.textInfo;

            // Skips empty text and any character count larger than the info array, which would
            // index past its end.
            if (textInfo.characterCount == 0 || textInfo.characterCount > textInfo.characterInfo.Length)
                return;

            float boundsMinX = m_textComponent.bounds.min.x;
            float boundsMaxX = m_textComponent.bounds.max.x;

            for (int i = 0; i < textInfo.characterCount; i++)
            {
                if (!textInfo.characterInfo[i].isVisible)
                    continue;

                int vertexIndex = textInfo.characterInfo[i].vertexIndex;
                int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;

                // Vertices 0 and 2 are averaged for the character's horizontal midpoint. Together
                // with the baseline, this point is the pivot: the four corners are moved to it,
                // rotated and lifted, then moved back.
                Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;

                // Compute the baseline mid point for each character
                Vector3 offsetToMidBaseline = new Vector2((vertices[vertexIndex + 0].x + vertices[vertexIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);

                // Apply offset to adjust our pivot point.
                vertices[vertexIndex + 0] += -offsetToMidBaseline;
                vertices[vertexIndex + 1] += -offsetToMidBaseline;
                vertices[vertexIndex + 2] += -offsetToMidBaseline;
                vertices[vertexIndex + 3] += -offsetToMidBaseline;

                // Compute the angle of rotation for each character based on the animation curve
                float x0 = (offsetToMidBaseline.x - boundsMinX) / (boundsMaxX - boundsMinX);
                // x0 is the midpoint normalized across the bounds, and x1 is a tiny step ahead, so
                // the two curve samples approximate the slope. Example: bounds -100..100 with a
                // midpoint of 0 give x0 = 0.5.
                float x1 = x0 + 0.0001f;
                float y0 = VertexCurve.Evaluate(x0) * CurveScale;
                float y1 = VertexCurve.Evaluate(x1) * CurveScale;

                Vector3 horizontal = new Vector3(1, 0, 0);
                // The tangent runs from the curve sample at the midpoint to the sample at x1
                // mapped back into text units.
                Vector3 tangent = new Vector3(x1 * (boundsMaxX - boundsMinX) + boundsMinX, y1) - new Vector3(offsetToMidBaseline.x, y0);

                // Acos of the dot product with the x axis gives the unsigned angle in radians,
                // which is converted to degrees. The sign of the cross product's z picks the
                // direction, so a downward slope becomes 360 minus that angle.
                float dot = Mathf.Acos(Vector3.Dot(horizontal, tangent.normalized)) * 57.2957795f;
                Vector3 cross = Vector3.Cross(horizontal, tangent);
                float angle = cross.z > 0 ? dot : 360 - dot;

                // Rotation about the pivot followed by a lift of y0, combined in one matrix.
                Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0, y0, 0), Quaternion.Euler(0, 0, angle), Vector3.one);

                vertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 0]);
                vertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 1]);
                vertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 2]);
                vertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 3]);

                vertices[vertexIndex + 0] += offsetToMidBaseline;
                vertices[vertexIndex + 1] += offsetToMidBaseline;
                vertices[vertexIndex + 2] += offsetToMidBaseline;
                vertices[vertexIndex + 3] += offsetToMidBaseline;
            }

            // Writes the edited vertex arrays back to the mesh; without this call the changes are
            // not drawn.
            m_textComponent.UpdateVertexData();
        }
    }
}
