/*
 * Summary of a finished game saved by the previous game (saveinfo.xml in its save file), which
 * character creation can import history from. Once the game's own saves are cached, the previous
 * game's finished saves are found and cached on a background thread; the callers wait for that
 * thread before touching saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace Game
{
	public class SaveGameInfo
	{
		public enum SizeStyle
		{
			Full,
			TextOnly,
		}

		public string FileName = string.Empty;
		public string FullPath = string.Empty;
		public bool GameComplete;
		/// <summary>The saveinfo.xml values by element name.</summary>
		public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		static readonly object s_lock = new object();
		static Thread s_cachingThread;
		static bool s_abort;
		static List<SaveGameInfo> s_cached = new List<SaveGameInfo>();

		public static List<SaveGameInfo> CachedSaveGameInfo
		{
			get { lock (s_lock) return s_cached; }
		}

		/// <summary>Reads saveinfo.xml from the folder a save was extracted to; null when there is none.</summary>
		public static SaveGameInfo Load(string folder, SizeStyle sizeStyle)
		{
			string path = Path.Combine(folder, "saveinfo.xml");
			if (!File.Exists(path)) return null;
			var info = new SaveGameInfo();
			foreach (XElement element in XDocument.Load(path).Descendants())
				if (!element.HasElements) info.Values[element.Name.LocalName] = element.Value;
			string complete;
			info.GameComplete = info.Values.TryGetValue("GameComplete", out complete) && complete.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
			return info;
		}

		public static void OnDeadfireSaveCachingComplete(object sender, EventArgs e)
		{
			CancelRunningThreads();
			s_abort = false;
			Thread thread = new Thread(() =>
			{
				SaveGameInfo[] infos = LegacySaveGameImporter.GetGameCompleteLegacySaveGameInfos(SizeStyle.Full, ref s_abort);
				if (infos != null) lock (s_lock) s_cached = new List<SaveGameInfo>(infos);
			});
			thread.IsBackground = true;
			thread.Start();
			s_cachingThread = thread;
		}

		public static void WaitForThreadsToComplete()
		{
			Thread thread = s_cachingThread;
			if (thread != null) thread.Join();
		}

		public static void WaitUntilSafeToSaveLoad() { WaitForThreadsToComplete(); }

		public static void CancelRunningThreads()
		{
			s_abort = true;
			WaitForThreadsToComplete();
			s_cachingThread = null;
		}

		public static void CleanCache()
		{
			lock (s_lock) s_cached = new List<SaveGameInfo>();
		}
	}
}
