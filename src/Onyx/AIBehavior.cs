/*
 * Runs one AI behaviour: a chart (AIBehaviorData) whose nodes are states. Entering the behaviour
 * enters its start node (node 0); each update runs the current state, and once the state is
 * finished (or the behaviour it pushed has popped) the behaviour follows the first of the node's
 * links whose conditionals (and the target node's) hold. A finished state with no valid link waits there, re-checking its links
 * each frame. Nodes run their enter, update and exit scripts; the chart's behaviour script node
 * (-200) runs its scripts for the whole behaviour. The AI manager makes the state for each node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using OEIFormats.FlowCharts;
using UnityEngine;

using Game;
using Game.GameData;

namespace Onyx
{
	public class AIBehavior
	{
		/// <summary>
		/// Raised after a state is entered, and after it is left (the state may be reused after
		/// that).
		/// </summary>
		public static event Action<AIState> OnEnterState;
		public static event Action<AIState> OnExitState;

		/// <summary>
		/// Raised when a behaviour starts.
		/// </summary>
		public static event Action<AIBehavior> OnBehaviorEnter;

		private const int StartNodeID = 0;

		private bool m_isFirstStateUpdate;
		private bool m_pushedBehaviorPopped;

		public AIBehavior()
		{
		}

		public AIBehavior(AIBehaviorData aiBehaviorData)
		{
			AIBehaviorData = aiBehaviorData;
		}

		public AIBehaviorData AIBehaviorData { get; set; }

		public AIParams AIParams { get; set; }

		public GameObject Owner { get; private set; }

		public AIState CurrentState { get; private set; }

		/// <summary>
		/// True once the behaviour has been entered.
		/// </summary>
		public bool HasBeenExecuted { get; private set; }

		public int Priority
		{
			get { return AIBehaviorData != null ? AIBehaviorData.Priority : 0; }
		}

		/// <summary>
		/// Whether the player may cancel this behaviour now; the running state decides.
		/// </summary>
		public bool CanBeCancelledByUser
		{
			get
			{
				if (CurrentState != null)
				{
					return CurrentState.CanBehaviorBeCancelledByUser();
				}
				return AIBehaviorData == null || AIBehaviorData.CanBeCancelledByUser;
			}
		}

		public void Init(GameObject owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// Clears the behaviour for reuse.
		/// </summary>
		public void Reset()
		{
			Owner = null;
			CurrentState = null;
			m_pushedBehaviorPopped = false;
			HasBeenExecuted = false;
			if (AIParams != null)
			{
				AIParams.Reset();
			}
		}

		public void OnEnter()
		{
			HasBeenExecuted = true;

			if (OnBehaviorEnter != null)
			{
				OnBehaviorEnter(this);
			}

			FlowChartNode scriptNode = BehaviorScriptNode;
			if (scriptNode != null)
			{
				RunScripts(scriptNode.OnEnterScripts);
			}

			if (AIBehaviorData != null)
			{
				EnterNode(AIBehaviorData.GetNodeByID(StartNodeID));
			}
		}

		public void OnExit()
		{
			ExitCurrentState();

			FlowChartNode scriptNode = BehaviorScriptNode;
			if (scriptNode != null)
			{
				RunScripts(scriptNode.OnExitScripts);
			}
		}

		public void Update(bool isPaused)
		{
			AIState state = CurrentState;
			if (state == null)
			{
				return;
			}

			// A state that has not had its first update yet (it sets itself up there) waits for it.
			if (isPaused)
			{
				if (!m_isFirstStateUpdate)
				{
					state.UpdateWhenPaused();
				}
				return;
			}

			bool isFirstUpdate = m_isFirstStateUpdate;
			if (m_isFirstStateUpdate)
			{
				m_isFirstStateUpdate = false;
				state.OnFirstUpdate();
				if (state != CurrentState)
				{
					return;
				}
			}

			// A state that finished in its first update is not updated.
			if (!isFirstUpdate || !state.IsStateFinished)
			{
				state.Update();
				if (state != CurrentState)
				{
					return;
				}
			}

			RunScripts(state.AIStateData.OnUpdateScripts);
			FlowChartNode scriptNode = BehaviorScriptNode;
			if (scriptNode != null)
			{
				RunScripts(scriptNode.OnUpdateScripts);
			}

			if (state == CurrentState && (state.IsStateFinished || m_pushedBehaviorPopped))
			{
				m_pushedBehaviorPopped = false;
				FlowChartNode next = GetNextNode(state.AIStateData);
				if (next != null)
				{
					ExitCurrentState();
					EnterNode(next);
				}
			}
		}

		/// <summary>
		/// The behaviour above this one was popped: a state that pushed it follows its links.
		/// </summary>
		public void OnResume()
		{
			if (CurrentState != null && CurrentState.AIStateData != null && CurrentState.AIStateData.Component is AIPushBehaviorComponent)
			{
				m_pushedBehaviorPopped = true;
			}
		}

		public void OnTurnStart()
		{
			if (CurrentState != null)
			{
				CurrentState.OnTurnStart();
			}
		}

		public void OnTimeElapsed(float deltaTime)
		{
			if (CurrentState != null)
			{
				CurrentState.OnTimeElapsed(deltaTime);
			}
		}

		public bool IsReadyToExit()
		{
			return CurrentState == null || CurrentState.IsReadyForExit();
		}

		public void PrepareStateForExit()
		{
			if (CurrentState != null)
			{
				CurrentState.PrepareForExit();
			}
		}

		public string GetDebugText()
		{
			StringBuilder text = new StringBuilder();
			text.Append(AIBehaviorData != null ? AIBehaviorData.DebugName : "(no behavior data)");
			if (CurrentState != null)
			{
				text.Append("\n").Append(CurrentState.GetDebugText());
			}
			if (AIParams != null)
			{
				text.Append("\n").Append(AIParams.GetDebugText());
			}
			return text.ToString();
		}

		public override string ToString()
		{
			return AIBehaviorData != null ? AIBehaviorData.DebugName : base.ToString();
		}

		private FlowChartNode BehaviorScriptNode
		{
			get { return AIBehaviorData != null ? AIBehaviorData.BehaviorScriptNode : null; }
		}

		/// <summary>
		/// Enters a node: a state node becomes the current state; any other node runs its scripts
		/// and passes straight on along its first valid link.
		/// </summary>
		private void EnterNode(FlowChartNode node)
		{
			// Bounded, so a chart whose plain nodes link in a circle can't hang the game.
			for (int steps = 0; node != null && steps < 64; ++steps)
			{
				RunScripts(node.OnEnterScripts);

				AIStateData stateData = node as AIStateData;
				if (stateData != null)
				{
					AIState state = ResourceManager.AIManager.AllocateAIState(stateData);
					if (state != null)
					{
						state.Init(this, stateData);
						CurrentState = state;
						m_isFirstStateUpdate = true;
						state.OnEnter();
						if (OnEnterState != null && state == CurrentState)
						{
							OnEnterState(state);
						}
					}
					return;
				}

				RunScripts(node.OnExitScripts);
				node = GetNextNode(node);
			}
		}

		private void ExitCurrentState()
		{
			AIState state = CurrentState;
			if (state == null)
			{
				return;
			}
			CurrentState = null;

			AIStateData stateData = state.AIStateData;
			// A state left before its first update never began, so it has nothing to end.
			if (!m_isFirstStateUpdate)
			{
				state.OnExit();
			}
			m_isFirstStateUpdate = false;
			if (stateData != null)
			{
				RunScripts(stateData.OnExitScripts);
			}
			if (OnExitState != null)
			{
				OnExitState(state);
			}
		}

		private FlowChartNode GetNextNode(FlowChartNode node)
		{
			if (node == null || node.Links == null || AIBehaviorData == null)
			{
				return null;
			}
			for (int i = 0; i < node.Links.Count; ++i)
			{
				FlowChartLink link = node.Links[i];
				FlowChartNode target = AIBehaviorData.GetNodeByID(link.ToNodeID);
				if (target != null && IsTrue(link.Conditionals) && IsTrue(target.Conditionals))
				{
					return target;
				}
			}
			return null;
		}

		private bool IsTrue(ConditionalExpression conditionals)
		{
			return conditionals == null || conditionals.Components.Count == 0
				|| ScriptManager.EvaluateExpression(conditionals, Owner);
		}

		private void RunScripts(List<ScriptCall> scripts)
		{
			if (scripts != null && scripts.Count > 0)
			{
				ScriptManager.ExecuteScripts(scripts, Owner);
			}
		}
	}
}
