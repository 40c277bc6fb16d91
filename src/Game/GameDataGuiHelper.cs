/*
 * Draws an IMGUI picker for game data objects of one type: a filter field, then a scroll view with
 * one button per object that matches the filter words and passes the optional predicate. The
 * caller owns the selection, filter text and scroll position and passes them by ref each GUI pass,
 * so typing or clicking updates them in place.
 */
namespace Game
{
    using System;
    using System.Collections.Generic;
    using Onyx;
    using UnityEngine;

    public static class GameDataGuiHelper
    {
        public static void OpenInObsidianTools(GameDataObject dataObject)
        {
            OpenInObsidianTools(dataObject.ID);
        }

        public static void OpenInObsidianTools(Guid dataID)
        {
        }

        public static void DrawGameDataPickerButtons<T>(ref T selected, ref string filterText, ref Vector2 scrollPos, Predicate<T> otherFilter = null) where T : GameDataObject
        {
            // A null filter becomes empty so the text field and Split both get a string; an empty
            // filter splits into a single empty word.
            if (filterText == null)
            {
                filterText = string.Empty;
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("Filter: ");
            filterText = GUILayout.TextField(filterText);
            GUILayout.EndHorizontal();

            List<T> gameDataObjects = new List<T>();
            ResourceManager.GetGameDataObjects(gameDataObjects);

            // The style is built once and cached; the pressed state with green text is copied into
            // normal and hover so the selected entry looks held down.
            if (s_forceDownButtonStyle == null)
            {
                s_forceDownButtonStyle = new GUIStyle(GUI.skin.button);
                GUIStyleState state = s_forceDownButtonStyle.active;
                state.textColor = Color.green;
                s_forceDownButtonStyle.normal = s_forceDownButtonStyle.hover = state;
            }

            // Words are split on single spaces, so "boss fire" gives two words and a double space
            // adds an empty word.
            string[] filters = filterText.Split(' ');
            scrollPos = GUILayout.BeginScrollView(scrollPos);
            for (int i = 0; i < gameDataObjects.Count; ++i)
            {
                var style = (gameDataObjects[i] == selected) ? s_forceDownButtonStyle : GUI.skin.button;

                // An object is listed if its debug name matches, or if it has a display name and
                // that matches.
                if (TextUtils.FilterMatches(filters, gameDataObjects[i].DebugName, StringComparison.CurrentCultureIgnoreCase) ||
                    (gameDataObjects[i] is IDisplayName && TextUtils.FilterMatches(filters, IDisplayNameUtilities.GetName(gameDataObjects[i] as IDisplayName), StringComparison.CurrentCultureIgnoreCase)))
                {
                    if (otherFilter == null || otherFilter(gameDataObjects[i]))
                    {
                        var label = gameDataObjects[i].DebugName;
                        if (gameDataObjects[i] is IDisplayName)
                        {
                            label += " <color=#909090ff>(" + IDisplayNameUtilities.GetName(gameDataObjects[i] as IDisplayName) + ")</color>";
                        }

                        if (GUILayout.Button(label, style))
                        {
                            GameInput.HandleAllClicks();
                            selected = gameDataObjects[i];
                        }
                    }
                }
            }
            GUILayout.EndScrollView();
        }

        private static GUIStyle s_forceDownButtonStyle;
    }
}
