/*
 * Runs the lines typed into the console and the batch programs that Exec starts. A line is split
 * like a command line (quotes group words); its first word names a public static method of
 * CommandLine (any case) taking that many arguments, which are converted as ScriptManager
 * converts script arguments; a last string parameter takes the rest of the line. Methods marked
 * [Cheat] run only while the game's cheats are on.
 * A batch program runs one line per frame in a coroutine; a line that sets the program's pending
 * yield instruction (BatchDelay, BatchWaitForLoad, ...) makes it wait for that first. Blank lines
 * and lines starting with '#' or "//" are skipped. A line that fails stops its program.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.UI;
using OEIFormats.FlowCharts;
using Onyx;
using UnityEngine;

namespace Game
{
	public static class CommandLineRun
	{
		const string BatchDebugKey = "Batch Programs";

		static readonly List<string> s_history = new List<string>();
		static readonly List<BatchProgramState> s_runningPrograms = new List<BatchProgramState>();
		static MethodInfo[] s_commands;
		static MethodInfo[] s_conditionals;

		/// <summary>The batch program whose line is running now, or null for a typed line.</summary>
		public static BatchProgramState CurrentProgramState { get; private set; }

		public static bool IsRunningFromBatchProgram { get { return CurrentProgramState != null; } }

		public static List<BatchProgramState> RunningBatchPrograms { get { return s_runningPrograms; } }

		static MethodInfo[] Commands
		{
			get { return s_commands ?? (s_commands = typeof(CommandLine).GetMethods(BindingFlags.Public | BindingFlags.Static)); }
		}

		static MethodInfo[] ConditionalMethods
		{
			get { return s_conditionals ?? (s_conditionals = typeof(Conditionals).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(ScriptManager.IsConditionalMethod).ToArray()); }
		}

		static bool IsCheat(MethodInfo method) { return method.IsDefined(typeof(CheatAttribute), false); }

		static bool CheatsEnabled { get { return GameState.Instance != null && GameState.Instance.CheatsEnabled; } }

		public static IEnumerable<MethodInfo> GetNonCheatMethods() { return Commands.Where(m => !IsCheat(m)); }

		public static IEnumerable<MethodInfo> GetCheatMethods() { return Commands.Where(IsCheat); }

		/// <summary>Runs one typed line and remembers it for RepeatLast.</summary>
		public static void RunCommand(string line)
		{
			if (IsSkipped(line)) return;
			bool isRepeat = line.TrimStart().StartsWith("Repeat", StringComparison.OrdinalIgnoreCase);
			if (Run(line) && !isRepeat) s_history.Add(line.Trim());
		}

		/// <summary>Runs the last quantity commands again, in their order.</summary>
		public static void RepeatLast(int quantity)
		{
			int start = Mathf.Max(0, s_history.Count - quantity);
			foreach (string line in s_history.GetRange(start, s_history.Count - start))
				Run(line);
		}

		/// <summary>Starts a batch program made of the given lines.</summary>
		public static void RunCommands(string filename, IList<string> lines)
		{
			var program = new BatchProgramState(filename, lines);
			s_runningPrograms.Add(program);
			program.Coroutine = Console.Instance.StartCoroutine(RunProgram(program));
		}

		public static void StopBatchProgram(BatchProgramState program)
		{
			program.IsTerminated = true;
			if (program.Coroutine != null) Console.Instance.StopCoroutine(program.Coroutine);
			s_runningPrograms.Remove(program);
		}

		public static void StopAllBatchPrograms()
		{
			for (int i = s_runningPrograms.Count - 1; i >= 0; --i)
				StopBatchProgram(s_runningPrograms[i]);
		}

		/// <summary>Evaluates a conditional written as a command line, e.g. "IsInCombat" or "!HasPackage LAX1".</summary>
		public static bool EvaluateConditional(string conditional)
		{
			string text = conditional.Trim();
			bool negate = text.StartsWith("!");
			if (negate) text = text.Substring(1);
			object result;
			string error;
			if (!Invoke(ConditionalMethods, text, out result, out error))
			{
				Console.AddMessage(error, Color.red);
				return false;
			}
			return (result is bool && (bool)result) != negate;
		}

		public static void DrawBatchProgramDebug()
		{
			string text = s_runningPrograms.Count == 0 ? "[no batch programs]" : TextUtils.FuncJoin(p => p.GetDebugString(), s_runningPrograms, "\n");
			UIDebug.Instance.SetText(BatchDebugKey, text, Color.cyan);
		}

		public static void HideBatchProgramDebug()
		{
			if (UIDebug.Instance) UIDebug.Instance.RemoveText(BatchDebugKey);
		}

		static bool IsSkipped(string line)
		{
			string text = line == null ? string.Empty : line.Trim();
			return text.Length == 0 || text.StartsWith("#") || text.StartsWith("//");
		}

		static IEnumerator RunProgram(BatchProgramState program)
		{
			while (!program.IsTerminated)
			{
				string line = program.Commands[program.ExecutionLineNumber];
				if (!IsSkipped(line))
				{
					CurrentProgramState = program;
					bool ok;
					try { ok = Run(line); }
					finally { CurrentProgramState = null; }
					if (!ok)
					{
						program.ErrorLine = program.ExecutionLineNumber + 1;
						Console.AddMessage("Batch program '" + program.Filename + "' stopped at line " + program.ErrorLine + ".", Color.red);
						break;
					}
				}
				program.ExecutionLineNumber++;
				object wait = program.PendingYieldInstruction;
				program.PendingYieldInstruction = null;
				yield return wait;
			}
			s_runningPrograms.Remove(program);
		}

		/// <summary>Runs one command line; reports what went wrong on the console and answers false.</summary>
		static bool Run(string line)
		{
			object result;
			string error;
			if (Invoke(Commands, line.Trim(), out result, out error)) return true;
			Console.AddMessage(error, Color.red);
			return false;
		}

		static bool Invoke(MethodInfo[] methods, string line, out object result, out string error)
		{
			result = null;
			List<string> parts = StringUtility.CommandLineStyleSplit(line);
			if (parts.Count == 0)
			{
				error = "Nothing to run.";
				return false;
			}
			string name = parts[0];
			parts.RemoveAt(0);
			MethodInfo[] named = methods.Where(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).ToArray();
			// Typed words convert to strings and value types (numbers, IDs, enums): an overload taking an object is not for typing.
			MethodInfo method = named.FirstOrDefault(m => m.GetParameters().Length == parts.Count && m.GetParameters().All(p => p.ParameterType == typeof(string) || p.ParameterType.IsValueType));
			if (method == null)
			{
				// A last string parameter takes the rest of the line, so expressions need no quotes: "BatchLetVar x x + 1".
				method = named.FirstOrDefault(m => { ParameterInfo[] p = m.GetParameters(); return p.Length > 0 && p.Length < parts.Count && p[p.Length - 1].ParameterType == typeof(string); });
				if (method != null)
				{
					int last = method.GetParameters().Length - 1;
					parts[last] = string.Join(" ", parts.GetRange(last, parts.Count - last).ToArray());
					parts.RemoveRange(last + 1, parts.Count - last - 1);
				}
			}
			if (method == null)
			{
				error = named.Length == 0 ? "Unknown command '" + name + "'."
					: "Usage: " + TextUtils.FuncJoin(m => m.Name + " " + TextUtils.FuncJoin(pi => "(" + pi.ParameterType.Name + ")" + pi.Name, m.GetParameters(), " "), named, "\n");
				return false;
			}
			if (IsCheat(method) && !CheatsEnabled)
			{
				error = "'" + method.Name + "' is a cheat: turn cheats on first (IRoll20s).";
				return false;
			}
			var call = new ScriptCallData();
			call.FullName = method.Name;
			foreach (string part in parts) call.Parameters.Add(part);
			object[] arguments = ScriptManager.GetParameters(new ScriptManager.ScriptMethodData(method), call, ExceptionMode.Catch, out error);
			if (arguments == null)
			{
				error = "'" + method.Name + "': " + error;
				return false;
			}
			try
			{
				result = method.Invoke(null, (object[])arguments.Clone());
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException ?? e;
				Debug.LogException(inner);
				error = "'" + method.Name + "' failed: " + inner.Message;
				return false;
			}
			error = string.Empty;
			return true;
		}
	}
}
