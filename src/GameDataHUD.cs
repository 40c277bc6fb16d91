/*
 * Draws a clickable label above each scene object whose components carry data records, showing
 * every record or only those of one chosen type. Reset sets visibility and the type filter, and
 * styles the shared button on its first call; DisplayConsoleMessage reports that state. OnGUI must
 * run inside an IMGUI pass each frame. It fills two shared static lists that DisplayGameData then
 * reads, so they only ever hold the current object's data.
 */
using Game.UI;
using OEIFormats;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameDataHUD
{
    /// <summary>
    /// Vertical gap in pixels between stacked labels of one object.
    /// </summary>
    private const float textSeparartion = 3.0f;

    public static bool IsVisible
    {
        get;
        private set;
    }

    /// <summary>
    /// gameDataType is read only when showAllGameDataTypes is false.
    /// </summary>
    public static void Reset(bool visible, bool showAllGameDataTypes, Type gameDataType)
    {
        if (!s_isInitialized)
        {
            Initialize();
        }

        IsVisible = visible;
        s_showAllGameDataTypes = showAllGameDataTypes;
        s_gameDataType = gameDataType;
    }

    /// <summary>
    /// Makes labels compact single lines (no wrap, 1 px vertical padding, size 10 font), so
    /// CalcSize gives a one-line width.
    /// </summary>
    private static void Initialize()
    {
        guiStyle.wordWrap = false;
        guiStyle.padding = new RectOffset(0, 0, 1, 1);
        guiStyle.fontSize = 10;

        s_isInitialized = true;
    }

    /// <summary>
    /// A false success means the requested type could not be resolved, and the current state is not
    /// reported.
    /// </summary>
    public static void DisplayConsoleMessage(bool success)
    {
        if (success)
        {
            if (IsVisible)
            {
                Game.Console.AddMessage("Game Data HUD is now ON.");

                if (s_showAllGameDataTypes)
                {
                    Game.Console.AddMessage("Showing all game data types.");
                }
                else if (s_gameDataType == null)
                {
                    Game.Console.AddMessage("Error: no game data type specified");
                }
                else
                {
                    // Drops the namespace, e.g. "A.B.ItemData" becomes "ItemData".
                    string typeName = s_gameDataType.ToString();
                    int lastPeriodIndex = typeName.LastIndexOf('.');
                    if (lastPeriodIndex != -1)
                    {
                        typeName = typeName.Substring(lastPeriodIndex + 1);
                    }
                    Game.Console.AddMessage("Showing all " + typeName);
                }
            }
            else
            {
                Game.Console.AddMessage("Game Data HUD is now OFF.");
            }
        }
        else
        {
            Game.Console.AddMessage("Game data type cannot be found. Specify \"None\", \"All\", or the name of a game data type.");
        }
    }

    public static void OnGUI()
    {
        if (!IsVisible)
        {
            return;
        }

        // Runs a full scene search on every GUI event while visible.
        GameObject[] sceneObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
        for (int i = 0; i < sceneObjects.Length; i++)
        {
            s_gameDataOwners.Clear();
            sceneObjects[i].GetComponents<IGameDataOwner>(s_gameDataOwners);

            if (s_gameDataOwners.Count == 0)
            {
                continue;
            }

            // Cleared once per object so that records from all its owners collect into one list
            // for DisplayGameData.
            s_dataObjects.Clear();
            for (int j = 0; j < s_gameDataOwners.Count; j++)
            {
                s_gameDataOwners[j].GetDataObjects(s_dataObjects);
            }

            if (s_dataObjects.Count == 0)
            {
                continue;
            }

            DisplayGameData(sceneObjects[i]);
        }
    }

    private static void DisplayGameData(GameObject ownerObject)
    {
        Camera mainCamera = OnyxMainCamera.MainCamera;
        Vector3 position;
        if (ownerObject.layer == LayerUtility.FindLayerValue("NGUI"))
        {
            position = InGameUIManager.NGUICamera.WorldToScreenPoint(ownerObject.transform.position);
        }
        else
        {
            // Raises the anchor 2.5 world units so the label sits above the object's pivot.
            position = mainCamera.WorldToScreenPoint(ownerObject.transform.position + new Vector3(0, 2.5f, 0));
        }

        // Keeps points within one screen size beyond the view, always measured against the main
        // camera; with a width of 1920, x from -1920 to 3840 passes.
        if (position.x < -mainCamera.pixelWidth || position.x > 2 * mainCamera.pixelWidth || position.y < -mainCamera.pixelHeight || position.y > 2 * mainCamera.pixelHeight)
        {
            return;
        }

        // Screen y grows upward from the bottom and GUI y grows downward from the top; with a
        // height of 1080, y 1000 becomes 80.
        position.y = mainCamera.pixelHeight - position.y;

        for (int i = 0; i < s_dataObjects.Count; i++)
        {
            if (DataObject.IsNullOrEmpty(s_dataObjects[i]))
            {
                continue;
            }

            if (s_showAllGameDataTypes || s_gameDataType.IsAssignableFrom(s_dataObjects[i].GetType()))
            {
                DataObjectType dataType = DataObject.GetDataType(s_dataObjects[i]);
                Guid id = s_dataObjects[i].ID;

                GUIContent guiContent;
                if (dataType == DataObjectType.GameData)
                {
                    string typeName = s_dataObjects[i].GetType().ToString();
                    int lastPeriodIndex = typeName.LastIndexOf('.');
                    if (lastPeriodIndex != -1)
                    {
                        typeName = typeName.Substring(lastPeriodIndex + 1);
                    }

                    // Each cut removes the last match and everything after it, e.g.
                    // "ItemGameDataReference" to "ItemGameData", then "ItemGame", then "Item".
                    lastPeriodIndex = typeName.LastIndexOf("Reference", StringComparison.Ordinal);
                    if (lastPeriodIndex != -1)
                    {
                        typeName = typeName.Substring(0, lastPeriodIndex);
                    }

                    lastPeriodIndex = typeName.LastIndexOf("Data", StringComparison.Ordinal);
                    if (lastPeriodIndex != -1)
                    {
                        typeName = typeName.Substring(0, lastPeriodIndex);
                    }

                    lastPeriodIndex = typeName.LastIndexOf("Game", StringComparison.Ordinal);
                    if (lastPeriodIndex != -1)
                    {
                        typeName = typeName.Substring(0, lastPeriodIndex);
                    }

                    guiContent = new GUIContent(typeName + ": " + s_dataObjects[i]);
                }
                else
                {
                    // Labels that are not game data show their DataObjectType and open nothing
                    // when clicked.
                    guiContent = new GUIContent(dataType + ": " + s_dataObjects[i]);
                }

                Vector2 size = guiStyle.CalcSize(guiContent);
                // GUI.Button returns true on the event in which the label is clicked, and that
                // record's ID is then opened for editing.
                if (DrawButton(guiContent, position, size) && dataType == DataObjectType.GameData)
                {
                    Game.GameDataGuiHelper.OpenInObsidianTools(id);
                }

                // Each drawn label pushes the next one down by its height plus the gap.
                position.y += size.y + textSeparartion;
            }
        }
    }

    private static bool DrawButton(GUIContent content, Vector2 position, Vector2 size)
    {
        // Centres the button horizontally on the anchor, with its top edge at the anchor's y.
        position.x -= size.x / 2;
        return GUI.Button(new Rect(position, size), content, guiStyle);
    }

    private static bool s_showAllGameDataTypes = false;
    private static Type s_gameDataType = null;
    private static List<IGameDataOwner> s_gameDataOwners = new List<IGameDataOwner>();
    private static List<IDataObject> s_dataObjects = new List<IDataObject>();
    /// <summary>
    /// Copies the skin's button style when the class is first touched; Unity allows GUI.skin to be
    /// read only during an OnGUI call.
    /// </summary>
    private static GUIStyle guiStyle = new GUIStyle(GUI.skin.button);
    private static bool s_isInitialized = false;
}
