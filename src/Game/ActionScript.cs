/*
 * Serializable data for one scripted event action: an event type that starts as Invalid, plus
 * lists of conditionals and script calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    [System.Serializable]
    public class ActionScript
    {
        public const int MAX_SCRIPT_CALLS = 10;

        public ScriptEvent.ScriptEvents eventType;
        public List<ConditionalScript> Conditionals = new List<ConditionalScript>();
        public List<OEIScriptCallData> ScriptCalls = new List<OEIScriptCallData>();

		public ActionScript()
        {
            eventType = ScriptEvent.ScriptEvents.Invalid;
        }
    }
}
