/*
 * Holds one primary colour per object, white until set otherwise.
 */
namespace Game
{
    using UnityEngine;
    using Onyx;

    public class ColorAppearance : OnyxBehavior
    {
        public Color PrimaryColor = Color.white;
    }
}
