/*
 * On Start, sets the sprite to its pixel-perfect size, then multiplies its local scale by Scale;
 * for example, 0.5 halves it.
 */
using UnityEngine;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class UIScaleSprite : MonoBehaviour
    {
        [Range(0.01f, 1f)] public float Scale = 1f;

        private void Start()
        {
            UpdateScale();
        }

        private void UpdateScale()
        {
            NGUITools.MakePixelPerfect(transform);
            transform.localScale *= Scale;
        }
    }
}
