/*
 * Holds the tutorial data, decides when a tutorial may be shown, and remembers which ones the
 * player has already seen. Game events arrive through the static STriggerTutorialsOfType
 * overloads, which scan every tutorial's triggers, evaluate its conditionals and call
 * TriggerTutorial. TriggerTutorial applies the option, cutscene, loading and anti-spam gates, then
 * queues a notification and records the tutorial as seen. The anti-spam timer grows each update
 * and resets on level load, and the seen list is saved as GUIDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;
using Game.GameData;
using Game.UI;

namespace Game
{
	[Serializable]
	public class TutorialManager : OnyxBehavior, IPersistentData, IPersistentDataJson
	{
		public readonly static Guid TypeID = new Guid("921abe64-7881-406b-919f-69f660c32188");
		public const int SaveVersion = 2;
		[NonSerialized] private int m_loadVersion;

		[Serializable]
		public struct TutorialTrigger
		{
			public GameData.TutorialEventType Type;

			[Tooltip("If the TriggerType requires a map, the map to check against.")]
			public GameData.MapGameData Map;

			[Tooltip("If the TriggerType requires an item, the item's prefab name.")]
			public GameData.ItemGameData Item;

			public GameData.WindowType WindowType;

			/// <summary>
			/// Leaves Map and Item empty and WindowType at AreaMap, so a window event built this
			/// way matches only AreaMap triggers unless WindowType is set.
			/// </summary>
			public TutorialTrigger(GameData.TutorialEventType type)
			{
				Type = type;
				Map = MapGameData.Empty;
				Item = ItemGameData.Empty;
				WindowType = GameData.WindowType.AreaMap;
			}

			public override string ToString()
			{
				var description = "{" + Type.ToString();
				if (Type == GameData.TutorialEventType.EnteredMap)
				{
					description += ", " + Map;
				}
				else if (Type == GameData.TutorialEventType.ItemCollected)
				{
					description += ", " + Item;
				}
				else if (Type == GameData.TutorialEventType.UIWindowClose ||
						 Type == GameData.TutorialEventType.UIWindowOpen)
				{
					description += ", " + WindowType;
				}
				return description + "}";
			}

			/// <summary>
			/// Event types must agree first. After that, maps compare by equality, window events by
			/// window type, and any other type matches on the type alone.
			/// </summary>
			public bool Match(GameData.TutorialTrigger other)
			{
				if (Type != other.EventType)
					return false;

				if (Type == GameData.TutorialEventType.EnteredMap)
				{
					return Map.Equals(other.Map);
				}
				else if (Type == GameData.TutorialEventType.ItemCollected)
				{					
					// Item triggers match by category rather than by identity: a grimoire trigger
					// needs a GrimoireComponent on the item, a consumable trigger a
					// ConsumableGameData, and an ingredient trigger the Ingredients filter, while
					// a trigger with none of these flags never matches.
					if (other.IsGrimoire && Item.GetComponent<GrimoireComponent>() != null)
						return true;
					if (other.IsConsumable && Item is ConsumableGameData)
						return true;
					if (other.IsIngredient && Item.FilterType == ItemFilter.Ingredients)
						return true;
					return false;
				}
				else if (Type == GameData.TutorialEventType.UIWindowClose || Type == GameData.TutorialEventType.UIWindowOpen)
				{
					return WindowType == other.WindowType;
				}
				return true;
			}
		}

		[Serializable]
		private class PersistentData
		{
			/// <summary>
			/// Kept out of serialization because Save and Load write the list explicitly as
			/// tutorial GUIDs.
			/// </summary>
			[NonSerialized]
			public List<GameData.TutorialGameData> m_tutorialsSeen = new List<GameData.TutorialGameData>();
		}

		[HideInInspector] private PersistentData m_persistentTutorialManager = new PersistentData();
		/// <summary>
		/// Reading speed in characters per minute used by GetAutoCloseTime, with AutoCloseBuffer
		/// seconds added on top.
		/// </summary>
		public float AutoCloseCPM = 900;
		public float AutoCloseBuffer = 4;

		public List<TutorialGameData> Tutorials = new List<TutorialGameData>();

		/// <summary>
		/// Starts at 15 seconds rather than zero and is reset to that value on each level load;
		/// TriggerTutorial compares it with the global MinimumTimeBetweenTutorials, not with this
		/// constant.
		/// </summary>
		private float m_timeSinceLastTutorialShown = k_MinTimeBetweenTutorials;
		private const float k_MinTimeBetweenTutorials = 15.0f;

		#region IPersistentData
		public virtual System.Guid GetTypeID() { return TypeID; }
		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}
		private List<TutorialGameData> m_tutorialsSeen
		{
			get { return m_persistentTutorialManager.m_tutorialsSeen; }
			set { m_persistentTutorialManager.m_tutorialsSeen = value; }
		}
		public virtual void PreSave()
		{
		}
		public virtual void PostLoad()
		{
		}
		public virtual bool ShouldSave()
		{
			return true;
		}
		/// <summary>
		/// The binary layout is a count followed by one GUID per seen tutorial, which LoadVersion2
		/// reads back.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentTutorialManager.m_tutorialsSeen.Count);
			for (var i = 0; i < m_persistentTutorialManager.m_tutorialsSeen.Count; ++i)
				PersistentUtils.WriteGuid(writer, m_persistentTutorialManager.m_tutorialsSeen[i].ID);
		}
		public virtual void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonArrayBegin(writer, "m_tutorialsSeen");
			for (var i = 0; i < m_persistentTutorialManager.m_tutorialsSeen.Count; ++i)
			{
				if (i != 0) PersistentUtils.WriteJsonComma(writer);
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentTutorialManager.m_tutorialsSeen[i].ID.ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}
		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch (m_loadVersion)
			{
				case 2: LoadVersion2(reader); break;
				case 1: LoadVersion1(reader); break;
				default: throw new Exception("Invalid version number " + version + " passed into TutorialManager.");
			}
		}
		/// <summary>
		/// Registers as version 1 but reads nothing from the JSON, so the seen list is left as it
		/// was.
		/// </summary>
		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}
		private void LoadVersion2(BinaryReader reader)
		{
			// Cleared first so that index i addresses the entry just added.
			m_tutorialsSeen.Clear();
			int numTutorials = PersistentUtils.ReadInt(reader);
			for (int i=0; i<numTutorials; i++)
			{
				m_persistentTutorialManager.m_tutorialsSeen.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as TutorialGameData);
				// A GUID that no longer resolves to a TutorialGameData is stored as Empty, which
				// keeps the list length equal to the saved count.
				if (m_persistentTutorialManager.m_tutorialsSeen[i] == null)
				{
					m_persistentTutorialManager.m_tutorialsSeen[i] = TutorialGameData.Empty;
				}
			}
		}
		void LoadVersion1(BinaryReader reader)
		{
			// Version 1 held a flag and a counted run of flags with no tutorial IDs; they are read
			// and discarded to move the stream forward.
			PersistentUtils.ReadBool(reader);
			for (var i = PersistentUtils.ReadInt(reader); i > 0; --i)
				PersistentUtils.ReadBool(reader);
		}
		#endregion // IPersistentData

		public static TutorialManager Instance { get; private set; }
		public float GetAutoCloseTime(string str)
		{
			// With the defaults, 900 characters per minute is 15 per second, so a 150-character
			// string stays 4 + 150 / 15 = 14 seconds.
			return AutoCloseBuffer + (str.Length / (AutoCloseCPM / 60.0f));
		}
		public bool HasTutorialBeenSeen(TutorialGameData tutorial)
		{
			return m_tutorialsSeen.Contains(tutorial);
		}

		public static bool AllowTutorialsNow
		{
			get
			{
				return !Cutscene.CutsceneActive && !GameState.IsLoading;
			}
		}

		#region OnyxBehavior
		protected override void InitializeDefaultValues()
		{
			base.InitializeDefaultValues();

			ResourceManager.GetGameDataObjects<TutorialGameData>(Tutorials);
		}
		protected override void OnyxAwake() 
		{
			base.OnyxAwake();
            // The last awakened manager becomes Instance, and OnyxDestroy clears it only while it
            // is still this one.
            Instance = this;
            GameState.OnLevelLoaded += OnLevelLoaded;
		}
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			if (Instance == this)
			{
				Instance = null;
			}

		    GameState.OnLevelLoaded -= OnLevelLoaded;
		}
        private void OnLevelLoaded(string levelName)
        {
            m_timeSinceLastTutorialShown = k_MinTimeBetweenTutorials;
        }
		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			m_timeSinceLastTutorialShown += Time.deltaTime;
		}
		#endregion // OnyxBehavior

		public static bool STriggerTutorial(TutorialGameData tutorial, bool force = false)
		{
			// Returns false when there is no live Instance.
			return Instance && Instance.TriggerTutorial(tutorial, force);
		}
		public void QueueTutorialNotification(TutorialGameData tutorial)
		{
			UITutorialNotificationManager.Instance.AddTutorialNotification(tutorial);
		}
		/// <summary>
		/// force means ignore our anti-spam timer
		/// </summary>
		public bool TriggerTutorial(TutorialGameData tutorial, bool force = false)
		{
			// The gates run in this order: empty data, beta mode, the tutorials option unless
			// ShowEvenIfDisabled is set, a soft tutorial while the box is visible, a cutscene or
			// loading, then the anti-spam timer.
			if (DataObject.IsNullOrEmpty(tutorial)) return false;

			if (GameState.BackerBetaMode)
			{
				return false;
			}

			if (!GameState.Option.GetOption(GameOption.BoolOption.SHOW_TUTORIALS) && tutorial.ShowEvenIfDisabled == false)
			{
				return false;
			}
			
			if (UISingletonHudWindow<UITutorialBox>.Instance && UISingletonHudWindow<UITutorialBox>.Instance.Visible
			  && tutorial.Soft)
			{
				return false;
			}
			if (!AllowTutorialsNow)
			{
				return false;
			}
			// The timer is skipped when forced, when the tutorial shows even if disabled, or when
			// it ignores the anti-spam timer.
			if (!force && m_timeSinceLastTutorialShown < GlobalGameSettingsGameData.Instance.MinimumTimeBetweenTutorials
			  && tutorial.ShowEvenIfDisabled == false && tutorial.IgnoreAntiSpamTimer == false)
			{
				return false;
			}
			
			// An already-seen tutorial falls through to false, so each tutorial succeeds at most
			// once while it stays in the seen list.
			if (!HasTutorialBeenSeen(tutorial))
			{
				// Queue up a notification that a new tutorial is available regardless of whether they're 
				// in the tutorial right now or not, they can now read it at any time in their Grimoire
				if (UISingletonHudWindow<UITutorialBox>.Instance)
				{
					QueueTutorialNotification(tutorial);

					// The tutorial is marked seen and the timer restarted only after the
					// notification is queued; without a tutorial box nothing is recorded, so the
					// same tutorial can fire again later.
					m_tutorialsSeen.Add(tutorial);
					m_timeSinceLastTutorialShown = 0;

					return true;
				}
				else
				{
					Debug.LogError("Could not find UITutorialBox element.");
				}
			}

			return false;
		}

		public static void ShowTutorialOnScreen(TutorialGameData tutorial)
		{
			UISingletonHudWindow<UITutorialBox>.Instance.ShowTutorial(tutorial);
		}

		public static void STriggerTutorialsOfType(TutorialEventType type)
		{
			if (Instance)
			{
				Instance.TriggerTutorialsOfType(type);
			}
		}
		public static void STriggerTutorialsOfType(TutorialTrigger trigger)
		{
			if (Instance)
			{
				Instance.TriggerTutorialsOfType(trigger);
			}
		}
        public void TriggerTutorialsOfType(TutorialEventType type)
        {
            // Scans tutorials in list order and stops at the first one whose conditionals pass and
            // whose TriggerTutorial succeeds, so one event shows at most one tutorial; tutorials
            // with null Triggers are skipped.
            for (int i = 0; i < Tutorials.Count; i++)
            {
                if (Tutorials[i].Triggers == null)
                {
                    continue;
                }
                for (int j = 0; j < Tutorials[i].Triggers.Length; j++)
                {
                    if (Tutorials[i].Triggers[j].EventType == type)
                    {
                        if (ScriptManager.EvaluateExpression(Tutorials[i].Conditionals) && TriggerTutorial(Tutorials[i]))
                            return;
                    }
                }
            }
        }

        public void TriggerTutorialsOfType(TutorialTrigger trigger)
        {
            for (int i = 0; i < Tutorials.Count; i++)
            {
                if (Tutorials[i].Triggers == null)
                {
                    continue;
                }
                for (int j = 0; j < Tutorials[i].Triggers.Length; j++)
                {
                    // Match adds the map, item and window filtering that the type-only overload
                    // above does not have.
                    if (trigger.Match(Tutorials[i].Triggers[j]))
                    {
                        if (ScriptManager.EvaluateExpression(Tutorials[i].Conditionals) && TriggerTutorial(Tutorials[i]))
                            return;
                    }
                }
            }
        }
	}
}
