/*
 * Runs the global scripts of each owned downloadable-content pack every time a level finishes
 * loading. OnyxStart looks up the script data once and subscribes to the level-loaded event, and
 * OnyxDestroy unsubscribes. OnLevelLoaded checks each pack through Conditionals and hands that
 * pack's script set to RunScriptSet.
 */
using UnityEngine;
using System;
using Onyx;

namespace Game
{
    public class DLCManager : OnyxBehavior
    {
        /// <summary>
        /// Looked up once in OnyxStart; OnLevelLoaded does nothing while it is null or empty.
        /// </summary>
        GameData.DLCScriptGameData m_dlcScriptGameData;

        public DLCManager()
        {
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_dlcScriptGameData = ResourceManager.GetFirstGameDataObject<GameData.DLCScriptGameData>();
                GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
            }

        protected override void OnyxDestroy()
        {
            GameState.OnLevelLoaded.UnsubscribeSafe(OnLevelLoaded);

            base.OnyxDestroy();
        }

        /// <summary>
        /// Runs nothing unless the set exists, holds at least one script and its GlobalConditional
        /// evaluates true. The scripts then run in list order, each with exceptions caught, so one
        /// failing script does not stop the rest.
        /// </summary>
        private void RunScriptSet(GameData.DLCScriptSet scriptSet)
        {
            if (scriptSet != null && scriptSet.GlobalScript != null && scriptSet.GlobalScript.Count > 0 && ScriptManager.EvaluateExpression(scriptSet.GlobalConditional))
            {
                for (int i = 0; i < scriptSet.GlobalScript.Count; ++i)
                {
                    ScriptManager.ExecuteScript(scriptSet.GlobalScript[i], ExceptionMode.Catch);
                }
            }
        }

        private void OnLevelLoaded(string sceneName)
        {
            // Only maps flagged CanStartDLC run scripts. Each pack is checked on its own, so a
            // player who owns all four runs four sets, from 1 to 4.
            if (GameState.Instance != null && GameState.Instance.CurrentMap != null && GameState.Instance.CurrentMap.CanStartDLC && !DataObject.IsNullOrEmpty(m_dlcScriptGameData))
            {
                if (Conditionals.HasLAX1())
                {
                    RunScriptSet(m_dlcScriptGameData.DLCScriptData.LAX1ScriptSet);
                }
                if (Conditionals.HasLAX2())
                {
                    RunScriptSet(m_dlcScriptGameData.DLCScriptData.LAX2ScriptSet);
                }
                if (Conditionals.HasLAX3())
                {
                    RunScriptSet(m_dlcScriptGameData.DLCScriptData.LAX3ScriptSet);
                }
                if (Conditionals.HasLAX4())
                {
                    RunScriptSet(m_dlcScriptGameData.DLCScriptData.LAX4ScriptSet);
                }
            }
        }
    }
}
