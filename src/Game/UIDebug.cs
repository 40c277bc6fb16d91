/*
 * On-screen debugging: warnings and exceptions for a department (design, programming, art...)
 * stay listed for a while (they also go to the log and to OnWarningLogged), LogOnceOnlyWarning
 * shows each text once per session, and systems post named blocks of debug text (SetText) that
 * stay, at a position on screen, until removed. Disabling the component hides the list.
 */
using System;
using System.Collections.Generic;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public class UIDebug : SingletonBehavior<UIDebug>
	{
		public enum Department
		{
			None,
			Design,
			Programming,
			Art,
			Animation
		}

		public class OnScreenWarning
		{
			public string Text;
			public UnityEngine.Object Context;
			public Department Department;
			/// Unscaled time at which the warning leaves the screen.
			public float EndTime;
		}

		public class TextBlock
		{
			public string Text;
			public Color Color;
			public float X, Y;
			public IUIWidgetPivot Pivot = IUIWidgetPivot.TopLeft;
		}

		public static readonly OnyxEvent<OnScreenWarning> OnWarningLogged = new OnyxEvent<OnScreenWarning>();

		private static readonly List<OnScreenWarning> s_warnings = new List<OnScreenWarning>();
		private static readonly HashSet<string> s_loggedOnce = new HashSet<string>();
		private readonly Dictionary<string, TextBlock> m_texts = new Dictionary<string, TextBlock>();

		public static void EnsureInstance()
		{
			if (Instance == null)
			{
				GameObject go = new GameObject("UIDebug");
				DontDestroyOnLoad(go);
				go.AddComponent<UIDebug>();
			}
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			s_warnings.RemoveAll(w => w.EndTime <= Time.unscaledTime);
		}

		public static void LogOnScreenWarning(string text, Department department, float duration = 10f)
		{
			LogOnScreenWarning(text, null, department, duration);
		}

		public static void LogOnScreenWarning(string text, UnityEngine.Object context = null, Department department = Department.None, float duration = 10f)
		{
			OnScreenWarning warning = new OnScreenWarning { Text = text, Context = context, Department = department, EndTime = Time.unscaledTime + duration };
			s_warnings.Add(warning);
			Debug.LogWarning("[" + department + "] " + text, context);
			OnWarningLogged.Trigger(warning);
		}

		public static void LogOnceOnlyWarning(string text, Department department, float duration = 10f)
		{
			LogOnceOnlyWarning(text, null, department, duration);
		}

		public static void LogOnceOnlyWarning(string text, UnityEngine.Object context = null, Department department = Department.None, float duration = 10f)
		{
			if (s_loggedOnce.Add(text))
				LogOnScreenWarning(text, context, department, duration);
		}

		public static void LogOnScreenException(Exception exception, Department department, float duration = 10f)
		{
			LogOnScreenException(exception, null, department, duration);
		}

		public static void LogOnScreenException(Exception exception, UnityEngine.Object context, Department department, float duration = 10f)
		{
			Debug.LogException(exception, context);
			if (exception != null)
				LogOnScreenWarning(exception.GetType().Name + ": " + exception.Message, context, department, duration);
		}

		/// Shows (or replaces) the named block of text; x and y are fractions of the screen.
		public void SetText(string key, string text, Color color)
		{
			TextBlock block;
			if (!m_texts.TryGetValue(key, out block))
				m_texts[key] = block = new TextBlock();
			block.Text = text;
			block.Color = color;
		}

		public void SetText(string key, string text, Color color, float x, float y)
		{
			SetText(key, text, color);
			SetTextPosition(key, x, y, m_texts[key].Pivot);
		}

		public void SetTextPosition(string key, float x, float y, IUIWidgetPivot pivot)
		{
			TextBlock block;
			if (!m_texts.TryGetValue(key, out block))
				m_texts[key] = block = new TextBlock { Text = string.Empty, Color = Color.white };
			block.X = x;
			block.Y = y;
			block.Pivot = pivot;
		}

		public void RemoveText(string key)
		{
			m_texts.Remove(key);
		}
	}
}
