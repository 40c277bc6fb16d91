/*
 * Which keys trigger each control. A control may have several keys. The player's bindings are
 * kept in the player preferences as "Control=Key,Key;..." text and read back over the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
	public class ControlMapping
	{
		const string PrefName = "ControlMapping";

		readonly Dictionary<MappedControl, List<KeyControl>> m_keys = new Dictionary<MappedControl, List<KeyControl>>();

		public IList<KeyControl> GetKeys(MappedControl control)
		{
			List<KeyControl> keys;
			return m_keys.TryGetValue(control, out keys) ? keys : new KeyControl[0];
		}

		public void Bind(MappedControl control, KeyControl key)
		{
			List<KeyControl> keys;
			if (!m_keys.TryGetValue(control, out keys)) m_keys[control] = keys = new List<KeyControl>();
			if (!keys.Contains(key)) keys.Add(key);
		}

		public ControlMapping Copy()
		{
			var copy = new ControlMapping();
			foreach (KeyValuePair<MappedControl, List<KeyControl>> pair in m_keys)
				copy.m_keys[pair.Key] = new List<KeyControl>(pair.Value);
			return copy;
		}

		public bool ControlEmpty(MappedControl control) { return GetKeys(control).All(k => k.IsEmpty); }

		/// <summary>The keys of a control as the player reads them, e.g. "Ctrl+K / F5".</summary>
		public string GetControlString(MappedControl control)
		{
			return string.Join(" / ", GetKeys(control).Where(k => !k.IsEmpty).Select(k => k.ToString()).ToArray());
		}

		public void LoadFromPrefs()
		{
			string text = PlayerPrefs.GetString(PrefName, string.Empty);
			foreach (string entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split('=');
				MappedControl control;
				if (parts.Length != 2 || !Enum.TryParse(parts[0], out control)) continue;
				m_keys[control] = parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(k => new KeyControl(k)).ToList();
			}
		}

		/// <summary>Called once the bindings are in place: drops keys that were left unbound.</summary>
		public void Restored()
		{
			foreach (List<KeyControl> keys in m_keys.Values) keys.RemoveAll(k => k.IsEmpty);
		}
	}
}
