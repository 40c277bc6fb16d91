/*
 * Loads a filtered set of map game data one map at a time and logs each on-screen warning raised
 * meanwhile to a CSV file. Start opens the file, subscribes to the warning event and builds the
 * map queue. Update waits out a timer and then changes to the next queued map. When the queue is
 * empty the component destroys itself, and Destroy closes the file and unsubscribes.
 */
using Onyx;
using System;
using System.IO;
using System.Collections.Generic;
using Game.GameData;
using UnityEngine;

namespace Game
{
	public class FindAllOnScreenErrors : OnyxBehavior
	{
		StreamWriter m_streamWriter;
		float m_waitTime;

		const float WaitTime = 4.0f;
		const string OutputPath = "D:/onscreen.csv";

		protected override void OnyxStart ()
		{
			base.OnyxStart();

			m_streamWriter = new StreamWriter(new FileStream(OutputPath, FileMode.Create, FileAccess.Write));
			m_streamWriter.WriteLine("scene,object,department,error");
			
			UIDebug.OnWarningLogged.Subscribe( OnWarningLogged );

			ResourceManager.GetGameDataObjects(m_queue);
			// Iterating backwards keeps the remaining indices valid while items are removed; only
			// names starting with AR_ are kept, minus the prologue exterior and any Dyrford map.
			for (int i=m_queue.Count - 1; i >= 0; --i)
			{
				if (m_queue[i].DebugName == "AR_2101_Prologue_Exterior" || StringUtility.Contains(m_queue[i].DebugName, "Dyrford", StringComparison.OrdinalIgnoreCase) || !m_queue[i].DebugName.StartsWith("AR_", StringComparison.OrdinalIgnoreCase))
				{
					m_queue.RemoveAt(i);
				}
			}
		}

		void OnWarningLogged(UIDebug.OnScreenWarning warning)
		{
			// Backslash-escapes commas in the warning text only; flushing each line keeps
			// already-written rows on disk.
			m_streamWriter.WriteLine(GameState.Instance.CurrentMap.DebugName + "," + (warning.Context != null ? warning.Context.name : string.Empty) + "," + warning.Department.ToString() + "," + warning.Text.Replace(",", @"\," ) );
			m_streamWriter.Flush();
		}

		protected override void OnyxDestroy ()
		{
			base.OnyxDestroy();

			if (m_streamWriter != null)
				m_streamWriter.Dispose();

			UIDebug.OnWarningLogged.UnsubscribeSafe( OnWarningLogged );
		}

		readonly List<MapGameData> m_queue = new List<MapGameData>();

		protected override void OnyxUpdate ()
		{
			base.OnyxUpdate();

			m_waitTime -= Time.unscaledDeltaTime;

			// Loading keeps resetting the timer, so each map gets four unscaled seconds after
			// loading ends; the timer starts at zero, so the first change happens on the first
			// frame not spent loading.
			if (GameState.IsLoading)
			{
				m_waitTime = WaitTime;
				return;
			}

			if (m_waitTime > 0.0f)
				return;

			if (m_queue.Count <= 0)
			{
				// Done!
				ResourceManager.DestroyComponent(this);
				return;
			}

			MapGameData map = m_queue[0];
			m_queue.RemoveAt(0);

			GameState.ChangeLevel(map);
			m_waitTime = WaitTime;
		}

	}
}
