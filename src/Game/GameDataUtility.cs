using System;
using Onyx;

namespace Game
{
    using Game.GameData;
    using UnityEngine;

    public static class GameDataUtility
    {
        /// <summary>
        /// Determine if this instance is an instance of a game data data object.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="gameData"></param>
        /// <returns></returns>
        public static bool IsInstanceOf(this IGameDataInstance instance, Onyx.GameDataObject gameData)
        {
            Onyx.GameDataObject inst = instance.GetGameData();
            return inst != null && gameData != null && inst.ID == gameData.ID;
        }

        /// <summary>
        /// Determine if this instance is an instance of a game data data object.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="gameData"></param>
        /// <returns></returns>
        public static bool IsInstanceOf(this IGameDataInstance instance, System.Guid id)
        {
            Onyx.GameDataObject inst = instance.GetGameData();
            return inst != null && inst.ID == id;
        }

        public static string GetDebugName(this IGameDataInstance instance)
        {
            Onyx.GameDataObject gd = instance.GetGameData();
            if (gd != null)
            {
                return gd.DebugName;
            }
            else
            {
                return "null";
            }
        }

        /// <summary>
        /// Returns the display name of the game data object plus a URI for the game data object.
        /// </summary>
        public static string GetDisplayNameWithLink(Onyx.GameDataObject dataObject)
        {
            IDisplayName dataObjectName = dataObject as IDisplayName;
            string name = (dataObjectName != null) ? IDisplayNameUtilities.GetName(dataObjectName) : "*Not IDisplayName*";
            
            return AddGameDataLink(dataObject, name);
        }

        /// <summary>
        /// Returns the display name of the onyx object plus a URI for the onyx object.
        /// </summary>
        public static string GetDisplayNameWithLink(Onyx.OnyxObject onyxObject)
        {
            IDisplayName objectName = onyxObject as IDisplayName;
            string name = (objectName != null) ? IDisplayNameUtilities.GetName(objectName) : "*Not IDisplayName*";
            return TextTagging.CreateLinkText(TextTagging.LinkProtocol.OnyxObject, onyxObject.GetUniqueID().ToString(), name);
        }

        /// <summary>
        /// Adds a URI to the context.
        /// </summary>
        public static string AddGameDataLink(Onyx.GameDataObject dataObject, string content)
        {
            return TextTagging.CreateLinkText(TextTagging.LinkProtocol.GameData, dataObject.ID.ToString(), content);
        }

        public static void CallDataEvent(IGameDataInstance instance, DataScriptEvent evt, UnityEngine.GameObject owner)
        {
            if (instance != null)
            {
                CallDataEvent(instance.GetGameData(), evt, owner);
            }
        }

        public static void CallDataEvent(this GameDataObject obj, DataScriptEvent evt, UnityEngine.GameObject owner)
        {
            if (GameDataObject.IsNullOrEmpty(obj))
            {
                return;
            }

            DataScriptEventComponent dsec = obj.GetComponent<DataScriptEventComponent>();
            if (dsec != null)
            {
                for (int i = 0; i < dsec.Scripts.Length; ++i)
                {
                    if (dsec.Scripts[i].Event == evt &&
                        ScriptManager.EvaluateExpression(dsec.Scripts[i].Script.Conditional, owner))
                    {
                        ScriptManager.ExecuteScripts(dsec.Scripts[i].Script.Scripts, owner);
                    }
                }
            }
        }

        public static int GetGenericRandomSeed(GameDataObject obj)
        {
            return obj.GetHashCode() * GameState.SessionHash;
        }
    }
}
