/*
 * Runs an object's scripts when a game event happens to it (used, perceived, killed, ...). Each
 * entry pairs an event with the scripts to run; an entry can be limited to run once. Broadcasting
 * an event runs it on every enabled ScriptEvent in the scene.
 */
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Onyx;
using UnityEngine;

namespace Game
{
	public class ScriptEvent : MonoBehaviour
	{
		[Serializable]
		public class ScriptEventEntry
		{
			public ScriptEvents eventType;
			public List<OEIScriptCallData> ScriptCalls = new List<OEIScriptCallData>();
			public bool OnlyOnce;
			[NonSerialized] public bool HasRun;
		}

		static readonly List<ScriptEvent> s_active = new List<ScriptEvent>();

		public List<ScriptEventEntry> Scripts = new List<ScriptEventEntry>();

		void OnEnable() { s_active.Add(this); }
		void OnDisable() { s_active.Remove(this); }

		public static void BroadcastEvent(ScriptEvents evt)
		{
			foreach (ScriptEvent scriptEvent in s_active.ToArray()) scriptEvent.ExecuteScript(evt);
		}

		/// <summary>Runs the scripts of every entry for the event, with this object as their owner.</summary>
		public void ExecuteScript(ScriptEvents evt)
		{
			foreach (ScriptEventEntry entry in Scripts)
			{
				if (entry.eventType != evt || (entry.OnlyOnce && entry.HasRun)) continue;
				entry.HasRun = true;
				foreach (OEIScriptCallData data in entry.ScriptCalls)
				{
					var call = new ScriptCall();
					call.Data.FullName = data.FullName;
					call.Data.Parameters.AddRange(data.Parameters);
					ScriptManager.ExecuteScript(call, gameObject, ExceptionMode.Catch);
				}
			}
		}

		public enum ScriptEvents
		{
			Invalid,
			OnAnimEvent1,
			OnAnimEvent2,
			OnAnimEvent3,
			OnArenaResultsClosed,
			OnArrive,
			OnAttacked,
			OnAttackedByParty,
			OnCaughtItemStealing,
			OnCharacterCreationClosed,
			OnCinematicIntroductionComplete,
			OnConversationClosed,
			OnDayElapsed,
			OnDeath,
			OnDiscover,
			OnEmerge,
			OnEmergeLurk,
			OnEncounterEnd,
			OnEncounterStart,
			OnEncounterStartCombat,
			OnEncounterWaveEnd,
			OnEncounterWaveStart,
			OnFriendlyDeath,
			OnFriendlyDeathAlert,
			OnFriendlyGibbed,
			OnFriendlyKnockout,
			OnFriendlySpellCast,
			OnHealthPercent25,
			OnHealthPercent50,
			OnHealthPercent75,
			OnHostileDeath,
			OnHostileGibbed,
			OnHostileSpellCast,
			OnIdentify,
			OnInvestigate,
			OnLegacyHistorySelected,
			OnLevelLoaded,
			OnOVSAnimationComplete,
			OnOVSTransition,
			OnPerception,
			OnPerceptionOfNonStealthed,
			OnPerceptionOfStealthed,
			OnPerceptionPerLoad,
			OnPickpocket,
			OnReputationThresholdChange,
			OnSceneEntered,
			OnSceneExited,
			OnScheduleTimeSliceChanged,
			OnScriptStatusEffectApplied,
			OnScriptedMoveComplete,
			OnShipDuelResultsClosed,
			OnShoutAlert,
			OnTalkingItemEquip,
			OnTalkingItemKill,
			OnTalkingItemUnequip,
			OnTextRollComplete,
			OnTimerFinished,
			OnTriggered,
			OnUnconscious,
			OnUsed,
		}
	}
}
