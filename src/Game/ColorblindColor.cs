/*
 * Holds a normal color and a colorblind color and returns one of them based on the game's
 * colorblind option. The option is read on every access, so a stored instance follows changes to
 * it.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game
{
    [Serializable]
    public class ColorblindColor
    {
        public Color Normal = Color.white;
        public Color Colorblind = Color.white;

        public ColorblindColor(Color normal, Color colorblind)
        {
            Normal = normal;
            Colorblind = colorblind;
        }

        public Color Get()
        {
            return GameState.Option.GetOption(GameOption.BoolOption.COLORBLIND_MODE) ? Colorblind : Normal;
        }

        public void SetBoth(Color color)
        {
            // Afterwards the option no longer changes the result.
            Normal = Colorblind = color;
        }

        /// <summary>
        /// Converts wherever a Color is expected and reads the option at that moment; a null
        /// instance throws a NullReferenceException.
        /// </summary>
        public static implicit operator Color(ColorblindColor instance)
        {
            return instance.Get();
        }
    }
}
