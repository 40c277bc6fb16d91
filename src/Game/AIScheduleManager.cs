using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// AIScheduleManager delegates the update of all <see cref="AISchedule"/> within the game. It also has the job
	/// of advancing all registered schedules when the time of day changes due to time skipping.
	/// </summary>
	public class AIScheduleManager : Onyx.SingletonBehavior<AIScheduleManager>
	{
		/// <summary>
		/// Toggle the display of the AI debug screen
		/// </summary>
		public static void ToggleAIScheduleDebug()
		{
			s_drawDebug = !s_drawDebug;
		}

		/// <summary>
		/// AIScheduleManager constructor
		/// </summary>
		public AIScheduleManager()
		{
		}

		public TownieScheduleManager TownieManager { get { return m_townieScheduleManager; } }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_townieScheduleManager.Awake();
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();

			SingletonBehavior<WeatherManager>.Instance.OnWeatherConditionChange.Subscribe(OnWeatherConditionChange);
			m_townieScheduleManager.Start();
		}

		protected override void OnyxDestroy()
		{
			if (SingletonBehavior<WeatherManager>.Instance != null)
			{
				SingletonBehavior<WeatherManager>.Instance.OnWeatherConditionChange.UnsubscribeSafe(OnWeatherConditionChange);
			}
			m_townieScheduleManager.OnDestroy();
			base.OnyxDestroy();
		}

		protected override void OnyxUpdate()
		{
			// Update all AI schedules in the game
			for (int i = m_aiSchedules.Count - 1; i >= 0; i--)
			{
				// If the AI owner is loaded, update the schedule, otherwise remove it
				if (m_aiSchedules[i].IsScheduleOwnerLoaded())
				{
					m_aiSchedules[i].Update();
				}
				else
				{
					m_aiSchedules.RemoveAt(i);
				}
			}

			if (s_drawDebug)
			{
				DrawDebugText();
			}

			m_townieScheduleManager.Update();

			base.OnyxUpdate();
		}

		private void OnWeatherConditionChange(GameData.WeatherConditionGameData prevWeatherCondition, GameData.WeatherConditionGameData nextWeatherCondition)
		{
			if (GameState.IsLoading)
			{
				return;
			}

			if (SingletonBehavior<WeatherManager>.Instance.IsIndoors)
			{
				return;
			}

			AIController.WeatherReactionType reaction = AIController.WeatherReactionType.None;

			if (nextWeatherCondition.IsTreacherous && !prevWeatherCondition.IsTreacherous)
			{
				reaction = AIController.WeatherReactionType.SeekCover;
			}

			if (!nextWeatherCondition.IsTreacherous && prevWeatherCondition.IsTreacherous)
			{
				reaction = AIController.WeatherReactionType.LeaveCover;
			}

			if (reaction != AIController.WeatherReactionType.None)
			{
				var activeControllers = AIController.ActiveControllers;
				for (int i = 0; i < activeControllers.Count; ++i)
				{
					activeControllers[i].ReactToWeather(reaction);
				}
			}
		}

		/// <summary>
		/// Advances all <see cref="AISchedule"/> registered in this instance, by an amount of hours.
		/// </summary>
		/// <param name="hoursPassed">The number of hours passed when advancing all AI schedules.</param>
		public void AdvanceTownieAISchedules(float hoursPassed)
		{
			m_townieScheduleManager.AdvanceAISchedules(hoursPassed);
		}

		/// <summary>
		/// Advances all <see cref="AISchedule"/> registered in this instance to their next point.
		/// </summary>
		/// <param name="placeAIOnPath">Should advancing the ai schedule place the ai on their schedule position.</param>
		public void AdvanceAISchedules(bool placeAIOnPath)
		{
			for (int i = 0; i < m_aiSchedules.Count; ++i)
			{
				m_aiSchedules[i].AdvanceOwnerPosition(placeAIOnPath);
			}
		}

		/// <summary>
		/// Add an AISchedule to the list of schedules.
		/// </summary>
		/// <param name="schedule"><see cref="AISchedule"/> that will be added to the list.</param>
		public void AddSchedule(AIController aiController, AISchedule schedule)
		{
			if (!m_aiSchedules.Contains(schedule))
			{
				m_aiSchedules.Add(schedule);
				schedule.AdvanceOwnerPosition(true);
			}
			m_townieScheduleManager.AddSchedule(aiController);
		}

		/// <summary>
		/// Remove an AISchedule from the list of schedules.
		/// </summary>
		/// <param name="schedule"><see cref="AISchedule"/> that will be removed from the list.</param>
		public void RemoveSchedule(AIController aiController, AISchedule schedule)
		{
			m_aiSchedules.Remove(schedule);
			// Clean up any nulls in case of weird destroy order
			for (int i = m_aiSchedules.Count - 1; i >= 0; --i)
			{
				if (m_aiSchedules[i] == null)
				{
					m_aiSchedules.RemoveAt(i);
				}
			}
			m_townieScheduleManager.RemoveSchedule(aiController);
		}

		private void DrawDebugText()
		{
			if (m_aiSchedules.Count == 0)
			{
				return;
			}

			if (Input.GetKeyUp(KeyCode.Period))
			{
				debugNum = (debugNum + 1) % m_aiSchedules.Count;
			}
			if (Input.GetKeyUp(KeyCode.Comma))
			{
				debugNum = (debugNum == 0 ? m_aiSchedules.Count - 1 : --debugNum);
			}

			if (debugNum < 0 || debugNum > m_aiSchedules.Count - 1)
			{
				debugNum = 0;
			}

			string output = "AI SCHEDULE DEBUG - AI: " + (debugNum + 1) + "/" + m_aiSchedules.Count + "\n";
			output += "Key Controls - Previous AI (<), Next AI(>)\n";
			output += "-------------------------------------\n";
			output += m_aiSchedules[debugNum].GetDebugText();

			UIDebug.Instance.SetText("Schedule Debug", output, Color.green);
		}


		/// <summary>
		/// List of all <see cref="AISchedule"/> in the game.
		/// </summary>
		private List<AISchedule> m_aiSchedules = new List<AISchedule>();

		/// <summary>
		/// Mgr for all schedules created on demand to simulate townie activities
		/// </summary>
		private TownieScheduleManager m_townieScheduleManager = new TownieScheduleManager();

		/// <summary>
		/// Used to toggle on/off whether debug data should be drawn
		/// </summary>
		private static bool s_drawDebug = false;

		/// <summary>
		/// Variable to allow for toggling between AI debug screens
		/// </summary>
		private static int debugNum = 0;
	}
}
