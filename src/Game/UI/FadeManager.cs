/*
 * Fades the screen to black and back: for scripts, area transitions and cutscenes. A fade runs
 * over real time; when it ends, OnFadeEnded is raised. While black (Full) the screen stays black
 * until a fade from black; an area transition's black fades back once the level it leads to has
 * loaded. The audio fade mode tells the audio managers whether the music and the sound effects
 * fade along (FadeMusic, FadeAudio).
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class FadeManager : SingletonBehavior<FadeManager>
	{
		public enum FadeType
		{
			Script,
			AreaTransition,
			Cutscene,
		}

		public enum FadeState
		{
			None,
			ToBlack,
			Full,
			FromBlack,
		}

		public delegate void OnFadeEnd();

		public const float DefaultFadeTime = 0.75f;

		public OnFadeEnd OnFadeEnded;

		/// <summary>The full-screen element whose alpha shows the fade.</summary>
		public Behaviour FadeTarget;

		public bool FadeMusic { get; private set; }
		public bool FadeAudio { get; private set; }

		/// <summary>0 clear to 1 black.</summary>
		public float FadeValue { get; private set; }

		FadeState m_state = FadeState.None;
		FadeType m_type;
		float m_fadeTime;
		AudioFadeMode m_audioFadeMode;

		protected override void OnyxStart()
		{
			base.OnyxStart();
			GameState.OnLevelLoaded += OnLevelLoaded;
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			GameState.OnLevelLoaded -= OnLevelLoaded;
		}

		void OnLevelLoaded(string sceneName)
		{
			if (m_type == FadeType.AreaTransition && m_state == FadeState.Full)
				FadeFromBlack(FadeType.AreaTransition, DefaultFadeTime, m_audioFadeMode);
		}

		public FadeState GetCurrentFadeState() { return m_state; }

		public bool IsFadeActive() { return m_state != FadeState.None; }

		public bool IsAreaTransitionFadingOnOrActive()
		{
			return m_type == FadeType.AreaTransition && (m_state == FadeState.ToBlack || m_state == FadeState.Full);
		}

		public void FadeToBlack(FadeType type) { FadeToBlack(type, DefaultFadeTime, AudioFadeMode.MusicAndFx); }

		public void FadeToBlack(FadeType type, float fadeSpeed, AudioFadeMode audioFadeMode)
		{
			StartFade(type, FadeState.ToBlack, fadeSpeed, audioFadeMode);
		}

		public void FadeFromBlack(FadeType type, float fadeSpeed, AudioFadeMode audioFadeMode)
		{
			StartFade(type, FadeState.FromBlack, fadeSpeed, audioFadeMode);
		}

		public void FadeToBlackForTransition() { FadeToBlackForTransition(AudioFadeMode.MusicAndFx); }

		public void FadeToBlackForTransition(AudioFadeMode audioFadeMode)
		{
			FadeToBlack(FadeType.AreaTransition, DefaultFadeTime, audioFadeMode);
		}

		/// <summary>Fades out before the party travels to the given map.</summary>
		public void FadeForTransition(MapGameData map, AudioFadeMode audioFadeMode)
		{
			FadeToBlackForTransition(audioFadeMode);
		}

		/// <summary>Stops a fade of the given kind and clears the screen.</summary>
		public void CancelFade(FadeType type)
		{
			if (m_type != type) return;
			m_state = FadeState.None;
			FadeValue = 0f;
		}

		void StartFade(FadeType type, FadeState state, float time, AudioFadeMode audioFadeMode)
		{
			m_type = type;
			m_state = state;
			m_fadeTime = Mathf.Max(0f, time);
			m_audioFadeMode = audioFadeMode;
			FadeMusic = audioFadeMode == AudioFadeMode.Music || audioFadeMode == AudioFadeMode.MusicAndFx;
			FadeAudio = audioFadeMode == AudioFadeMode.Fx || audioFadeMode == AudioFadeMode.MusicAndFx;
			if (FadeTarget != null) FadeTarget.enabled = true;
			if (m_fadeTime == 0f) Step(1f);
		}

		void Update()
		{
			if (m_state == FadeState.ToBlack || m_state == FadeState.FromBlack)
				Step(m_fadeTime > 0f ? Time.unscaledDeltaTime / m_fadeTime : 1f);
		}

		void Step(float amount)
		{
			if (m_state == FadeState.ToBlack)
			{
				FadeValue = Mathf.Min(1f, FadeValue + amount);
				if (FadeValue < 1f) return;
				m_state = FadeState.Full;
			}
			else if (m_state == FadeState.FromBlack)
			{
				FadeValue = Mathf.Max(0f, FadeValue - amount);
				if (FadeValue > 0f) return;
				m_state = FadeState.None;
				if (FadeTarget != null) FadeTarget.enabled = false;
			}
			if (OnFadeEnded != null) OnFadeEnded();
		}
	}
}
