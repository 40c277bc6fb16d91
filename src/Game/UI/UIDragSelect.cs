/*
 * Draws a rectangular drag-selection box through an NGUI widget. Awake registers the component as
 * the shared instance, caches its widget and hides it. Set turns a screen-space rectangle, which
 * may have negative width or height, into the widget's world centre and scale. Show and Hide only
 * change the widget's alpha.
 */
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// A UI element that will display a drag box.
    /// </summary>
    public class UIDragSelect : MonoBehaviour
    {
        /// <summary>
        /// The UIDragSelect object version of this singleton.
        /// </summary>
        public static UIDragSelect Instance { get; private set; }

        /// <summary>
        /// The UIWidget this object is using.
        /// </summary>
        private UIWidget m_Widget;

        private void Awake()
        {
            // The most recently awakened component becomes the shared instance.
            Instance = this;
            m_Widget = GetComponent<UIWidget>();
            Hide();
        }

        private void OnDestroy()
        {
            // Only clear the shared instance if it still points here, so a newer instance stays
            // registered.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Set the size and location of the drag box.
        /// </summary>
        /// <param name="r">A rectangle with the screen space coordinates of the drag box.</param>
        public void Set(Rect r)
        {
            var min = r.min;
            var width = r.width;
            var height = r.height;
            // A negative width means the drag went left, so flip it and move min back: min.x 100
            // with width -40 becomes min.x 60 with width 40, covering 60 to 100.
            if (width < 0.0f)
            {
                width *= -1f;
                min.x -= width;
            }

            if (height < 0.0f)
            {
                height *= -1f;
                min.y -= height;
            }

            Camera nguiCamera = InGameUIManager.NGUICamera;
            // Both sizes are floored to whole pixels before being converted.
            width = Mathf.Floor(width);
            height = Mathf.Floor(height);
            Vector2 worldMax = (Vector2)nguiCamera.ScreenToWorldPoint((Vector3)(min + new Vector2(width, height)));
            m_Widget.transform.localScale = (Vector3)(new Vector2(width, height) * InGameUILayout.ToNguiScale);
            // The widget is centred on the midpoint of the two corners in world space.
            m_Widget.transform.position = (Vector3)(((Vector2)nguiCamera.ScreenToWorldPoint((Vector3)min) + worldMax) / 2f);
        }

        /// <summary>
        /// Show the drag box.
        /// </summary>
        /// <param name="visible">
        /// A boolean of whether or not the drag box should be visible.
        /// </param>
        public void Show(bool visible = true)
        {
            // The box is hidden by alpha 0, so the object stays active and Set keeps working.
            m_Widget.alpha = !visible ? 0f : 1f;
        }

        /// <summary>
        /// Hide the drag box.
        /// </summary>
        public void Hide()
        {
            Show(false);
        }
    }
}
