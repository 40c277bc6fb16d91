using System;
using System.Collections.Generic;

using UnityEngine;

namespace Onyx
{
    /// <summary>
    /// Custom helper for Unity IMGUI. 
    /// Needed to work out initial sizes for windows which was otherwise impossible.
    /// This handles a single execution frame, unless past frames are needed. Then a frame buffer
    /// of past data should be added.
    /// </summary>
    public class IMGUIHelper : SingletonBehavior<IMGUIHelper>
    {
        List<Rect> m_windowRects = new List<Rect>();

        public Rect Window(int id, Rect clientRect, GUI.WindowFunction func, GUIContent content)
        {
            m_windowRects.Add(clientRect);
            return GUI.Window(id, clientRect, func, content);
        }

        public bool IsScreenPointOverWindow(Vector2 screen)
        {
            screen.y = Screen.height - screen.y;

            foreach (Rect rect in m_windowRects)
            {
                if (rect.Contains(screen))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnyxLateUpdate()
        {
            base.OnyxLateUpdate();

            m_windowRects.Clear();
        }
    }
}
