/*
 * Hands out GUILayoutOption width and height objects from static caches keyed by the rounded size,
 * and keeps a static stack of GUI.enabled states so enable groups can nest. Each BeginEnableGroup
 * must be matched by one EndEnableGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Onyx
{
    /// <summary>
    /// Custom helper for Unity IMGUI. Cached width/heights to avoid constant allocations.
    /// </summary>
    public static class CustomGUILayout
    {
        public static GUILayoutOption Width(float width)
        {
			// Rounding makes nearby sizes share one cached option: 99.6 and 100.4 both become 100.
			// Entries are never removed, so each cache holds one option per distinct rounded size
			// requested.
			int roundedWidth = Mathf.RoundToInt(width);
			
            GUILayoutOption option = null;
            if (s_guiWidthCache.TryGetValue(roundedWidth, out option)) {
                return option;
			}

            option = GUILayout.Width(roundedWidth);
            s_guiWidthCache[roundedWidth] = option;

            return option;
        }

        public static GUILayoutOption Height(float height)
        {
			int roundedHeight = Mathf.RoundToInt(height);
			
			GUILayoutOption option = null;
            if (s_guiHeightCache.TryGetValue(roundedHeight, out option)) {
                return option;
			}

            option = GUILayout.Height(roundedHeight);
            s_guiHeightCache[roundedHeight] = option;

            return option;
        }

        public static void BeginEnableGroup(bool state)
        {
            s_enabledStack.Push(GUI.enabled);
            // ANDed with the current state so an inner group can disable but never re-enable
            // controls an outer group turned off; Begin(false) then Begin(true) leaves the GUI
            // disabled.
            GUI.enabled = state && GUI.enabled;
        }

        public static void EndEnableGroup()
        {
            // Throws rather than popping an empty stack when End is called more often than Begin.
            if(s_enabledStack.Count == 0) {
                throw new System.InvalidOperationException("Mismatched CustomGUILayout.EndEnableGroup");
            }

            GUI.enabled = s_enabledStack.Pop();
        }

        static Dictionary<int, GUILayoutOption> s_guiWidthCache = new Dictionary<int, GUILayoutOption>();
        static Dictionary<float, GUILayoutOption> s_guiHeightCache = new Dictionary<float, GUILayoutOption>();
        static Stack<bool> s_enabledStack = new Stack<bool>();
    }
}
