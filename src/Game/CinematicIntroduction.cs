using System;
using System.Collections;
using System.Text;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class CinematicIntroduction : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        public static readonly Guid TypeID = new Guid("4b6419f8-7cfa-45ae-87bf-8746de1d77fe");
        public static bool IsPanningIntroductionRunning = false;
        public static bool IsAnyIntroductionRunning = false;

        public DatabaseString TitleText = new DatabaseString(StringTableType.Maps);
        public DatabaseString SubtitleText = new DatabaseString(StringTableType.Maps);
        public float PanRunTime = 15.0f;
        public CinematicIntroductionPlayMode InitialPlayMode = CinematicIntroductionPlayMode.PanOnce;
        public bool UseAreaNameAsTitle = true;
        public bool RunOnSceneEntered = true;
        public bool CanSkip = true;
        public Spline PanSpline = new Spline();
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion = 0;
        public float FadeTime = 0;
        public bool UseDateAsSubtitle;

        private float m_justTextRunTime = 6f;

        public bool ForcePlay;
        [HideInInspector]
        private PersistentData m_persistentCinematicIntroduction = new PersistentData();

        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public CinematicIntroductionPlayMode m_currentPlayMode;
        }

        private IEnumerator m_routine;

        private bool m_triggeredFadeToBlack;
        private bool m_panningIntroduction;
        private float m_runTime;

        public CinematicIntroduction()
        {

        }

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        private CinematicIntroductionPlayMode m_currentPlayMode
        {
            get
            {
                return m_persistentCinematicIntroduction.m_currentPlayMode;
            }
            set
            {
                m_persistentCinematicIntroduction.m_currentPlayMode = value;
            }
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

        public virtual void Save(System.IO.BinaryWriter writer)
        {
            PersistentUtils.WriteEnum(writer, m_persistentCinematicIntroduction.m_currentPlayMode);
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonEnum(writer, "m_currentPlayMode", m_persistentCinematicIntroduction.m_currentPlayMode);
        }

        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;

            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into CinematicIntroduction.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            m_persistentCinematicIntroduction.m_currentPlayMode = (CinematicIntroductionPlayMode)PersistentUtils.ReadEnum(reader, typeof(CinematicIntroductionPlayMode));
        }

        void OnDrawGizmosSelected()
        {
            if (PanSpline != null)
            {
                PanSpline.OnDrawGizmos();
            }
        }

        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();
            m_currentPlayMode = InitialPlayMode;
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();

            if (ForcePlay &&
                Application.isPlaying)
            {
                Run();
                ForcePlay = false;
            }
        }

        void OnSceneEntered(string sceneName)
        {
            if (RunOnSceneEntered &&
                m_currentPlayMode != CinematicIntroductionPlayMode.None &&
                Application.isPlaying)
            {
                Run();
            }
        }

        public void ScriptTrigger()
        {
            if (m_currentPlayMode != CinematicIntroductionPlayMode.None &&
                Application.isPlaying)
            {
                Run();
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (UISingletonHudWindow<UIScriptedInteractionManager>.Instance)
            {
                UISingletonHudWindow<UIScriptedInteractionManager>.Instance.OnWindowShown += OnConversationWindowShown;
            }

            if (UISingletonHudWindow<UIConversationManager>.Instance)
            {
                UISingletonHudWindow<UIConversationManager>.Instance.OnWindowShown += OnConversationWindowShown;
            }


            GameState.OnSceneEntered += OnSceneEntered;
            GameState.OnCombatStart.Subscribe(OnCombatStart);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            Stop(false);
            if (UISingletonHudWindow<UIScriptedInteractionManager>.Instance)
            {
                UISingletonHudWindow<UIScriptedInteractionManager>.Instance.OnWindowShown -= OnConversationWindowShown;
            }

            if (UISingletonHudWindow<UIConversationManager>.Instance)
            {
                UISingletonHudWindow<UIConversationManager>.Instance.OnWindowShown -= OnConversationWindowShown;
            }
            GameState.OnSceneEntered -= OnSceneEntered;
            GameState.OnCombatStart.Unsubscribe(OnCombatStart);

        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (m_routine != null && CanSkip)
            {
                if (SingletonBehavior<GameInput>.Instance.LastKeyUp == KeyCode.Escape)
                {
                    Stop(m_panningIntroduction);
                }

                else if (Cutscene.CutsceneActive)
                {
                    Stop(m_panningIntroduction);
                }
            }
        }

        private void OnCombatStart()
        {
            Stop(m_panningIntroduction);
        }

        private void OnConversationWindowShown()
        {
            Stop(m_panningIntroduction);
        }

        void Stop(bool fadeout)
        {
            if (m_routine != null)
            {
                StopCoroutine(m_routine);
                m_routine = null;
                
                if (fadeout)
                {
                    m_triggeredFadeToBlack = true;
                    SingletonBehavior<FadeManager>.Instance.OnFadeEnded += HandleIntroductionEnd;
                    SingletonBehavior<FadeManager>.Instance.FadeToBlack(FadeManager.FadeType.Cutscene, 1, AudioFadeMode.None);
                }
                else
                {
                    HandleIntroductionEnd();
                }

                QualitySettings.maxQueuedFrames = 2;
            }
        }

        static bool ShouldPlayModePan(CinematicIntroductionPlayMode mode)
        {
            return
                mode == CinematicIntroductionPlayMode.PanAlways ||
                mode == CinematicIntroductionPlayMode.PanOnce ||
                mode == CinematicIntroductionPlayMode.PanOnceThenJustTextAlways;
        }

        private void HandleIntroductionStart()
        {
            m_panningIntroduction = ShouldPlayModePan(m_currentPlayMode); ;

            m_panningIntroduction |= ForcePlay && ShouldPlayModePan(InitialPlayMode);
            
            m_runTime = m_panningIntroduction ? PanRunTime : m_justTextRunTime;
            IsAnyIntroductionRunning = true;
            if (m_panningIntroduction)
            {
                IsPanningIntroductionRunning = true;
                SyncCameraOrthoSettings.s_IgnoreCameraZoomRange = true;

                SingletonBehavior<CameraControl>.Instance.EnablePlayerControl(false);
                if (SingletonBehavior<InGameHUD>.Instance)
                    SingletonBehavior<InGameHUD>.Instance.ShowHUD = false;

                if (FogOfWarRender.Instance)
                {
                    FogOfWarRender.Instance.ClearFog(FadeTime);
                }
                if (SingletonBehavior<GameCursor>.Instance)
                {
                    SingletonBehavior<GameCursor>.Instance.SetShowCursor(this, false);
                }
                GameInput.DisableInput = true;

                if (SingletonBehavior<CameraControl>.Instance)
                {
                    SingletonBehavior<CameraControl>.Instance.FollowSpline(PanSpline, m_runTime, PanSpline.points[0].zoomValue);
                }

                QualitySettings.maxQueuedFrames = 4;
            }
            else if (SingletonBehavior<InGameHUD>.Instance)
            {
                SingletonBehavior<InGameHUD>.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Hud, false);
                SingletonBehavior<InGameHUD>.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.InGameUI, false);
                SingletonBehavior<InGameHUD>.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.PauseUI, false);
            }
        }

        private void ShowDisplayText()
        {
            float timeForFade = m_runTime - (m_panningIntroduction ? (ShowTextTimeOnPan + 0.5f) : 0);
            float displayTextTime = Mathf.Min(ShowTextTimeOnPan, timeForFade);

            string title = UseAreaNameAsTitle ? GameState.Instance.CurrentMap.GetDisplayName() : ((TitleText.StringID == -1) ? string.Empty : TitleText.GetText());
            string subTitle;
            if (UseDateAsSubtitle)
            {
                GameDateTime date = SingletonBehavior<WorldTime>.Instance.CurrentTime;

                subTitle = date.GetMonthOrTransitionName() + " - " + SingletonBehavior<WorldTime>.Instance.CurrentTime.Year;
            }
            else
            {
                subTitle = (SubtitleText.StringID == -1) ? string.Empty : SubtitleText.GetText();
            }

            SingletonBehavior<UIHudTitleText>.Instance.ShowText(title, subTitle,
                                                                  displayTextTime, 0.0f);
        }

        private void HandleIntroductionEnd()
        {
            IsAnyIntroductionRunning = false;
            if (m_panningIntroduction)
            {
                IsPanningIntroductionRunning = false;
                SyncCameraOrthoSettings.s_IgnoreCameraZoomRange = false;

                SingletonBehavior<CameraControl>.Instance.EnablePlayerControl(true);
                if (SingletonBehavior<InGameHUD>.Instance)
                    SingletonBehavior<InGameHUD>.Instance.ShowHUD = true;
                if (FogOfWarRender.Instance)
                {
                    FogOfWarRender.Instance.SetFog(FadeTime);
                }
                GameInput.DisableInput = false;
                if (SingletonBehavior<GameCursor>.Instance)
                {
                    SingletonBehavior<GameCursor>.Instance.SetShowCursor(this, true);
                }

                if (m_triggeredFadeToBlack)
                {
                    SingletonBehavior<FadeManager>.Instance.OnFadeEnded -= HandleIntroductionEnd;
                    SingletonBehavior<FadeManager>.Instance.FadeFromBlack(FadeManager.FadeType.Cutscene, 1, AudioFadeMode.None);
                    m_triggeredFadeToBlack = false;
                }

                if (SingletonBehavior<CameraControl>.Instance)
                {
                    SingletonBehavior<SmartCamera>.Instance.OnCameraPan();

                    SingletonBehavior<CameraControl>.Instance.StopFollowSpline();
                    SplineControlPoint lastControlPoint = PanSpline.points[PanSpline.points.Count - 1];
                    SingletonBehavior<CameraControl>.Instance.FocusOnPoint(lastControlPoint.position, 0, lastControlPoint.zoomValue);
                }
            }
            else if (SingletonBehavior<InGameHUD>.Instance)
            {
                SingletonBehavior<InGameHUD>.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Hud, true);
                SingletonBehavior<InGameHUD>.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.InGameUI, true);
                SingletonBehavior<InGameHUD>.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.PauseUI, true);
            }

            if (SingletonBehavior<UIHudTitleText>.Instance)
            {
                if (m_panningIntroduction)
                {
                    SingletonBehavior<UIHudTitleText>.Instance.Stop();
                }
                else
                {
                    SingletonBehavior<UIHudTitleText>.Instance.FadeOutStop();
                }
            }

            ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnCinematicIntroductionComplete);
        }

        public void Run()
        {
            // Don't play cinematic during BackerBeta.
            if (GameState.BackerBetaMode)
            {
                return;
            }
            
            Stop(false);

            m_routine = IntroductionRoutine();
            StartCoroutine(m_routine);

            switch (m_currentPlayMode)
            {
                case CinematicIntroductionPlayMode.PanOnce:
                case CinematicIntroductionPlayMode.JustTextOnce:
                    m_currentPlayMode = CinematicIntroductionPlayMode.None;
                    break;
                case CinematicIntroductionPlayMode.PanOnceThenJustTextAlways:
                    m_currentPlayMode = CinematicIntroductionPlayMode.JustTextAlways;
                    break;
                default:
                    break;
            }
        }

        IEnumerator WaitForUnscaledTimeCapped(float time)
        {
            for (var timePassed = 0.0f; time > timePassed; timePassed += TimeController.UnscaledDeltaTime)
            {
                yield return null;
            }
        }

        const float NonPanTextRevealDelay = 2.0f;
        const float TimePanAllowedPriorToTextReveal = 5.5f;
        const float ShowTextTimeOnPan = 9.0f;
        const float TimePanAllowedToFinishAfterTextHide = 4.0f;
        const float EndOfIntroductionDelay = 1.0f;

        IEnumerator IntroductionRoutine()
        {
            HandleIntroductionStart();

            if (m_panningIntroduction)
            {
                yield return WaitForUnscaledTimeCapped(TimePanAllowedPriorToTextReveal);
            }
            else
            {
                yield return WaitForUnscaledTimeCapped(NonPanTextRevealDelay);
            }

            ShowDisplayText();

            if (m_panningIntroduction)
            {                
                yield return WaitForUnscaledTimeCapped(m_runTime - TimePanAllowedPriorToTextReveal + EndOfIntroductionDelay);
            }
            else
            {
                yield return WaitForUnscaledTimeCapped(m_runTime + EndOfIntroductionDelay);
            }
            
            HandleIntroductionEnd();
            m_routine = null;

        }
    }
}
