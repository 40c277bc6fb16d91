/*
 * A list of colours a player can pick from for one colour slot (read from the appearance data).
 */
using System.Collections;
using System.Collections.Generic;
using Onyx;
using OEIFormats;
using UnityEngine;

namespace Game
{
    public class ColorList : IEnumerable<Color>
    {
        private readonly List<Color> m_colors = new List<Color>();

        public ColorList(IEnumerable<OEIColor> colors) { Set(colors); }

        public void Set(IEnumerable<OEIColor> colors)
        {
            m_colors.Clear();
            if (colors == null) return;
            foreach (OEIColor color in colors) if (color != null) m_colors.Add(ColorUtilities.Color(color));
        }

        public int GetNumColors() { return m_colors.Count; }

        public IEnumerator<Color> GetEnumerator() { return m_colors.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
