/*
 * The player's options (GameState.Option): difficulty and challenge modes, the on/off options
 * (GameOption.BoolOption), auto-pause, display, camera, sound and interface settings, the kill
 * camera and the HUD groups. SaveToPrefs writes them to the player preferences and tells the
 * listeners (OptionsReloaded); a new GameMode starts from what the preferences hold, so the saved
 * options (the telemetry choice among them) are in force after a restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Game.GameData;
using UnityEngine;

namespace Game
{
	public class GameMode
	{
		public GameDifficulty Difficulty = GameDifficulty.Normal;
		public bool Expert;
		public bool TrialOfIron;
		public LevelScalingOption LevelScaling = LevelScalingOption.All;
		public DifficultyScaler ActiveScalers;
		public Game.GameData.TacticalMode TacticalMode;
		/// <summary>
		/// As a BindingList, it raises ListChanged whenever a challenge is added or removed.
		/// </summary>
		public readonly BindingList<GodChallengeGameData> EnabledGodChallenges = new BindingList<GodChallengeGameData>();
		public readonly AutoPauseOptions AutoPause = new AutoPauseOptions();

		public string LanguageName = string.Empty;
		public ResolutionController.DisplayModes DisplayMode = ResolutionController.DisplayModes.Windowed;
		/// <summary>
		/// Null until a resolution is assigned. SaveToPrefs does not write it and LoadFromPrefs
		/// does not read it.
		/// </summary>
		public Resolution? Resolution;
		public bool AO = true;
		public float Gamma = 1f;
		public float FontScale = 1f;
		public int FrameRateMax = 60;
		public float OcclusionOpacity = 0.5f;
		public float FXPauseOpacity = 0.2f;
		public int UILayout;
		public float TooltipDelay = 0.5f;
		public float ScrollSpeed = 1f;
		public float CombatSpeed = 1f;
		public float MinZoom = 0.5f;
		public float MaxZoom = 1.5f;
		public float VoiceFrequency = 1f;
		public float AreaLootRange = 10f;
		public int MaxAutosaves = 3;
		public bool ShowCompletedQuests = true;
		public bool UseClassicQuestGrouping;
		public bool UseDifficultyQuestSorting;
		public KillCamFrequency KillCamEnemyKilledFrequency = KillCamFrequency.LastOnly;
		public KillCamFrequency KillCamEnemyGibbedFrequency = KillCamFrequency.LastOnly;
		public KillCamFrequency KillCamFriendlyKilledFrequency = KillCamFrequency.Never;
		public KillCamFrequency KillCamFriendlyKnockedOutFrequency = KillCamFrequency.Never;
		public KillCamFlavorMode KillCamFlavorDisplayMode = KillCamFlavorMode.FlavorAndMessages;

		public event Action<GameMode> OptionsReloaded;
		public event Action<int> OnMultiSamplesChanged;

		/// <summary>
		/// Has one slot per BoolOption value below COUNT, indexed by the enum's integer value.
		/// Every slot starts false except those the constructor turns on.
		/// </summary>
		readonly bool[] m_options = new bool[(int)GameOption.BoolOption.COUNT];
		/// <summary>
		/// Keyed by the (group, condition) pair. A pair that was never set reads as AlwaysShow
		/// through GetHudDisplayType.
		/// </summary>
		readonly Dictionary<KeyValuePair<HudGroupType, HudDisplayCondition>, HudDisplayType> m_hud = new Dictionary<KeyValuePair<HudGroupType, HudDisplayCondition>, HudDisplayType>();
		int m_multiSamples = 1;
		/// <summary>Volume of each sound category, 0 to 100 (GameAudioManager.SetVolume); full volume is a chosen default.</summary>
		readonly int[] m_volumes = { 100, 100, 100, 100 };

		public GameMode()
		{
			// These defaults must be set before LoadFromPrefs, because each load call uses the
			// current value as its fallback. If the calls were swapped, these options would be
			// forced on over whatever the player saved.
			foreach (GameOption.BoolOption option in new[] { GameOption.BoolOption.SHOW_TUTORIALS, GameOption.BoolOption.COMBAT_TEXT, GameOption.BoolOption.QUEST_UPDATES_UI, GameOption.BoolOption.COMBAT_TOOLTIPS_UI, GameOption.BoolOption.AUTO_LEVEL_COMPANIONS, GameOption.BoolOption.DISPLAY_INTERACTION_QUALIFIER, GameOption.BoolOption.DISPLAY_COMPANION_RELATIONSHIP_INFO, GameOption.BoolOption.SHOW_DIFFICULTY_INDICATORS,
				GameOption.BoolOption.LIGHTS, GameOption.BoolOption.HAIR_TRANSPARENCY, GameOption.BoolOption.VEGETATION })
				m_options[(int)option] = true;
			LoadFromPrefs();
		}

		public int MultiSamples
		{
			get { return m_multiSamples; }
			set
			{
				// Raises OnMultiSamplesChanged on every assignment, even when the value is
				// unchanged.
				m_multiSamples = value;
				if (OnMultiSamplesChanged != null) OnMultiSamplesChanged(value);
			}
		}

		/// <summary>
		/// The option's integer value must be below COUNT; COUNT itself or any higher value throws
		/// IndexOutOfRangeException.
		/// </summary>
		public bool GetOption(GameOption.BoolOption option) { return m_options[(int)option]; }
		public void SetOption(GameOption.BoolOption option, bool value) { m_options[(int)option] = value; }

		public bool DisplayInteractionQualifier { get { return GetOption(GameOption.BoolOption.DISPLAY_INTERACTION_QUALIFIER); } }
		public bool DisplayCompanionRelationshipInfo { get { return GetOption(GameOption.BoolOption.DISPLAY_COMPANION_RELATIONSHIP_INFO); } }
		public bool DisplayPersonalityReputationIndicators { get { return GetOption(GameOption.BoolOption.DISPLAY_PERSONALITY_REPUTATION_INDICATORS); } }
		public bool ShowDifficultyIndicators { get { return GetOption(GameOption.BoolOption.SHOW_DIFFICULTY_INDICATORS); } }

		public HudDisplayType GetHudDisplayType(HudGroupType group, HudDisplayCondition condition)
		{
			HudDisplayType type;
			// If no entry exists for the pair, the group is treated as AlwaysShow.
			return m_hud.TryGetValue(new KeyValuePair<HudGroupType, HudDisplayCondition>(group, condition), out type) ? type : HudDisplayType.AlwaysShow;
		}

		public void SetHudDisplayType(HudGroupType group, HudDisplayCondition condition, HudDisplayType type)
		{
			m_hud[new KeyValuePair<HudGroupType, HudDisplayCondition>(group, condition)] = type;
		}

		/// <summary>Whether the HUD group shows now, by its setting for the current situation (in combat or not) and whether the game is paused.</summary>
		public bool ShouldDisplayHudGroup(HudGroupType group)
		{
			// For example, General set to PauseOnly for InCombat shows during combat only while
			// TimeController reports a pause. It is hidden when there is no TimeController, and a
			// NeverShow group is always hidden.
			HudDisplayType type = GetHudDisplayType(group, GameState.InCombat ? HudDisplayCondition.InCombat : HudDisplayCondition.OutOfCombat);
			return type == HudDisplayType.AlwaysShow || (type == HudDisplayType.PauseOnly && TimeController.Instance != null && TimeController.Instance.IsPaused);
		}

		/// <summary>True when the graphics options match the quality preset.</summary>
		public bool IsGraphicsQuality(GraphicsQualityGameData settings)
		{
			// A null preset gives false. Otherwise MSAA, AO and each of the ten listed options
			// must all equal the preset, and any single difference makes the result false.
			return settings != null && MultiSamples == settings.MSAA && AO == settings.AO
				&& GetOption(GameOption.BoolOption.FDR_GLOW_ENABLED) == settings.Glow
				&& GetOption(GameOption.BoolOption.SHADOW_MAPS_HIGH_QUALITY) == settings.HQShadows
				&& GetOption(GameOption.BoolOption.BUOYANT_OBJECTS_ENABLED) == settings.Buoyancy
				&& GetOption(GameOption.BoolOption.AMBIENT_LIFE_ENABLED) == settings.Wildlife
				&& GetOption(GameOption.BoolOption.WEATHER_EFFECTS) == settings.WeatherEffects
				&& GetOption(GameOption.BoolOption.LIGHTS) == settings.Lighting
				&& GetOption(GameOption.BoolOption.HAIR_TRANSPARENCY) == settings.HairTransparency
				&& GetOption(GameOption.BoolOption.FXAA) == settings.FXAA
				&& GetOption(GameOption.BoolOption.FOOTSTEP_EFFECTS) == settings.FootstepEffects
				&& GetOption(GameOption.BoolOption.VEGETATION) == settings.Vegetation;
		}

		/// <summary>Applies the volume of each sound category to the sound engine.</summary>
		public void ApplyVolume()
		{
			// The index doubles as the SoundCategory value. With four entries, categories 0
			// through 3 are set.
			for (int i = 0; i < m_volumes.Length; ++i)
				GameAudioManager.Instance.SetVolume((GameAudioManager.SoundCategory)i, m_volumes[i]);
		}

		/// <summary>
		/// Keys are the prefix plus a name taken from ToString on the enum value; for example,
		/// SHOW_TUTORIALS is stored under "Options.SHOW_TUTORIALS".
		/// </summary>
		const string Prefix = "Options.";

		public void SaveToPrefs()
		{
			// Booleans are stored as 1 or 0. Only the values written in this method persist: the
			// HUD settings, kill camera, display and auto-pause options keep their field defaults
			// in each new GameMode.
			for (int i = 0; i < m_options.Length; ++i) PlayerPrefs.SetInt(Prefix + (GameOption.BoolOption)i, m_options[i] ? 1 : 0);
			for (int i = 0; i < m_volumes.Length; ++i) PlayerPrefs.SetInt(Prefix + "Volume" + (GameAudioManager.SoundCategory)i, m_volumes[i]);
			PlayerPrefs.SetInt(Prefix + "Difficulty", (int)Difficulty);
			PlayerPrefs.SetString(Prefix + "Language", LanguageName);
			PlayerPrefs.SetInt(Prefix + "MaxAutosaves", MaxAutosaves);
			PlayerPrefs.SetFloat(Prefix + "CombatSpeed", CombatSpeed);
			PlayerPrefs.SetFloat(Prefix + "ScrollSpeed", ScrollSpeed);
			PlayerPrefs.SetFloat(Prefix + "MinZoom", MinZoom);
			PlayerPrefs.SetFloat(Prefix + "MaxZoom", MaxZoom);
			PlayerPrefs.SetInt(Prefix + "MultiSamples", MultiSamples);
			// Listeners are told only after PlayerPrefs.Save has run, so a handler that reads the
			// preferences sees the new values.
			PlayerPrefs.Save();
			if (OptionsReloaded != null) OptionsReloaded(this);
		}

		/// <summary>Reads back what SaveToPrefs wrote; an option never saved keeps its default.</summary>
		void LoadFromPrefs()
		{
			// Each key is read with the current value as its default, so a never-saved
			// SHOW_TUTORIALS falls back to 1 and stays true. Any stored nonzero value reads as
			// true.
			for (int i = 0; i < m_options.Length; ++i) m_options[i] = PlayerPrefs.GetInt(Prefix + (GameOption.BoolOption)i, m_options[i] ? 1 : 0) != 0;
			for (int i = 0; i < m_volumes.Length; ++i) m_volumes[i] = PlayerPrefs.GetInt(Prefix + "Volume" + (GameAudioManager.SoundCategory)i, m_volumes[i]);
			Difficulty = (GameDifficulty)PlayerPrefs.GetInt(Prefix + "Difficulty", (int)Difficulty);
			LanguageName = PlayerPrefs.GetString(Prefix + "Language", LanguageName);
			MaxAutosaves = PlayerPrefs.GetInt(Prefix + "MaxAutosaves", MaxAutosaves);
			CombatSpeed = PlayerPrefs.GetFloat(Prefix + "CombatSpeed", CombatSpeed);
			ScrollSpeed = PlayerPrefs.GetFloat(Prefix + "ScrollSpeed", ScrollSpeed);
			MinZoom = PlayerPrefs.GetFloat(Prefix + "MinZoom", MinZoom);
			MaxZoom = PlayerPrefs.GetFloat(Prefix + "MaxZoom", MaxZoom);
			// Writes the field directly instead of using MultiSamples, so loading does not raise
			// OnMultiSamplesChanged.
			m_multiSamples = PlayerPrefs.GetInt(Prefix + "MultiSamples", m_multiSamples);
		}

		public enum KillCamFrequency
		{
			Never,
			LastOnly,
			Always,
		}

		public enum KillCamFlavorMode
		{
			None,
			FlavorAndMessages,
			PartyOnly,
			EnemiesOnly,
			AllEvents,
		}

		/// <summary>A group of HUD elements that can be hidden together.</summary>
		public enum HudGroupType
		{
			General,
		}

		/// <summary>When a HUD group shows: the options menu lists them in this order.</summary>
		public enum HudDisplayType
		{
			AlwaysShow,
			PauseOnly,
			NeverShow,
		}

		/// <summary>The game situation a HUD display setting applies to.</summary>
		public enum HudDisplayCondition
		{
			OutOfCombat,
			InCombat,
		}
	}
}
