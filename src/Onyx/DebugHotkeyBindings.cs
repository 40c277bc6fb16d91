/*
 * Maps key controls to console command strings and loads them lazily from player preferences on
 * first use. HandleInput runs the matching command for every bound key pressed. Bindings are
 * stored as one string of alternating key serial strings and commands separated by '|', and the
 * whole string is rewritten after each change.
 */
using System.Text;

namespace Onyx
{
	/// <summary>
	/// Keeps console commands bound to keys, stored in the player preferences.
	/// </summary>
	public static class DebugHotkeyBindings
	{
		private const string PrefName = "DebugHotkeyBinds";

		private static System.Collections.Generic.Dictionary<Game.KeyControl, string> s_bindings;

		public static void HandleInput()
		{
			if (s_bindings == null)
				ReadBindings();
			// Several bound keys pressed in the same frame each run their command, in dictionary
			// order.
			foreach (var pair in s_bindings)
			{
				if (Game.GameInput.GetControlDown(pair.Key, true))
					Game.CommandLineRun.RunCommand(pair.Value);
			}
		}

		public static bool IsBound(Game.KeyControl keyControl)
		{
			if (s_bindings == null)
				ReadBindings();
			return s_bindings.ContainsKey(keyControl);
		}

		public static bool Bind(Game.KeyControl keyControl, string command)
		{
			if (s_bindings == null)
				ReadBindings();

			// Unbind prints its own message and saves before the new command is stored.
			if (s_bindings.ContainsKey(keyControl))
				Unbind(keyControl);

			s_bindings[keyControl] = command;
			WriteBindings();

			Game.Console.AddMessage("'" + keyControl + "' is now bound to '" + command + "'.");
			return true;
		}

		public static void Unbind(Game.KeyControl keyControl)
		{
			if (s_bindings == null)
				ReadBindings();

			if (s_bindings.Remove(keyControl))
			{
				Game.Console.AddMessage("'" + keyControl + "' is now unbound.");
				WriteBindings();
			}
		}

		public static void ClearBindings()
		{
			// The dictionary stays allocated, so later calls do not reload and the defaults are
			// not run again until the next read.
			if (s_bindings != null)
				s_bindings.Clear();
			UnityEngine.PlayerPrefs.DeleteKey(PrefName);
		}

		private static void ReadBindings()
		{
			if (s_bindings == null)
				s_bindings = new System.Collections.Generic.Dictionary<Game.KeyControl, string>();
			else
				s_bindings.Clear();

			string serialized = UnityEngine.PlayerPrefs.GetString(PrefName);
			if (!string.IsNullOrEmpty(serialized))
			{
				string[] words = serialized.Split('|');
				// Entries are read in pairs: even indices hold keys and odd indices hold their
				// commands.
				for (int i = 0; i + 1 < words.Length; i += 2)
				{
					s_bindings[new Game.KeyControl(words[i])] = (words[i + 1]);
				}
			}

			// defaults
			if (s_bindings.Count == 0)
			{
				// Runs when nothing was stored or the stored entries were empty.
				Game.CommandLine.Exec("BindDefaultDebugKeys");
			}
		}

		private static void WriteBindings()
		{
			StringBuilder serialized = new StringBuilder();
			foreach (var kvp in s_bindings)
			{
				serialized.Append(kvp.Key.GetSerialString());
				serialized.Append('|');
				serialized.Append(kvp.Value);
				serialized.Append('|');
			}
			// Drops the trailing separator (none when nothing is bound).
			if (serialized.Length > 0)
				serialized.Remove(serialized.Length - 1, 1);
			UnityEngine.PlayerPrefs.SetString(PrefName, serialized.ToString());
		}

		public static void OutputToConsole()
		{
			// Does not load, so it reports no bindings until another call has read them.
			if (s_bindings == null || s_bindings.Count == 0)
				Game.Console.AddMessage("<no bindings>");
			else
			{
				foreach (var kvp in s_bindings)
				{
					Game.Console.AddMessage(kvp.Key + " -> '" + kvp.Value + "'");
				}
			}
		}
	}
}
