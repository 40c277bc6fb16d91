#if Client
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class EndVFXHandler : OnyxBehavior
    {
        public bool RunOnStart = false;
        public bool DestroyOnDisable = false;

        public bool IsOnPaperdoll { get; set; }

        public enum ActionType
        {
            StopEmitter,
            FadeLight,
            DestroyObject,
            FadeTexture,
        };

        [Serializable]
        public class VFXEvent
        {
            [Tooltip("How long before this action will actually occur.")]
            public float StartDelay;

            [Tooltip("The type of action you will do on the target GameObject.")]
            public ActionType ActionType;

            [Tooltip("The GameObject which has the component that you want do to the action on.")]
            public GameObject TargetGameObject;

            [Tooltip("Only applicable to 'Fade Light and Fade Texture'! This is how long the will take to fade from it's current value, to target value.")]
            public float FadeTime;

            [Tooltip("Only applicable to 'Fade Light and Fade Texture'! This is how long target value it should fade too.")]
            public float FadeTarget;

            [HideInInspector]
            public bool IsStarted;
        };

        public List<VFXEvent> Actions;
        private bool m_activated = false;

        public class LightFader
        {
            public float Timer;
            public float Delay;
            public float OriginalValue;
            public float TargetValue;
            public Light LightComponent;

            public LightFader(Light light, float delay, float orig)
            {
                LightComponent = light;
                Delay = delay;
                OriginalValue = orig;
            }

            public LightFader(Light light, float delay, float orig, float target)
            {
                LightComponent = light;
                Delay = delay;
                OriginalValue = orig;
                TargetValue = target;
            }
        };

        public class TextureFader
        {
            public float Timer;
            public float Delay;
            public float OriginalValue;
            public float TargetValue;
            public StreamTileProjector ProjectionComponent;

            public TextureFader(StreamTileProjector projector, float delay, float orig)
            {
                ProjectionComponent = projector;
                Delay = delay;
                OriginalValue = orig;
            }

            public TextureFader(StreamTileProjector projector, float delay, float orig, float target)
            {
                ProjectionComponent = projector;
                Delay = delay;
                OriginalValue = orig;
                TargetValue = target;
            }
        };

        private List<LightFader> LightFaders;
        private List<TextureFader> TextureFaders;

        public VisualEffectAudioEventListGameDataReference AudioEventList;

        public OnyxEvent<GameObject> OnComplete = new OnyxEvent<GameObject>();

        public virtual void Activate()
        {
            if (m_activated == false)
            {
                m_activated = true;

                if (LightFaders != null)
                {
                    LightFaders.Clear();
                }
                else
                {
                    LightFaders = new List<LightFader>();
                }

                if (TextureFaders != null)
                {
                    TextureFaders.Clear();
                }
                else
                {
                    TextureFaders = new List<TextureFader>();
                }

                DestroyOnDisable = true;
            }
        }

        public bool Activated
        {
            get { return m_activated; }
        }

        private static List<ParticleSystem> s_particleSystems = new List<ParticleSystem>(20);
        private static List<Light> s_lights = new List<Light>(20);
        private static List<Animator> s_animators = new List<Animator>(20);
        private static List<StreamTileProjector> s_streamTileProjectors = new List<StreamTileProjector>(20);

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            VisualEffectAudioManager.Instance.LoadData(this);
            m_windZone = GetComponentInChildren<WindZone>(true);
            if (m_windZone != null && WeatherManager.Instance != null)
            {
                WeatherManager.Instance.Wind.WindZones.Add(m_windZone);
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            if (RunOnStart == true)
            {
                Activate();
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            VisualEffectAudioManager.Instance.PlayActivate(this);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            VisualEffectAudioManager.Instance.PlayDeactivate(this);
            
            if (DestroyOnDisable == true)
            {
                ResourceManager.DestroyGameObject(gameObject);
            }
        }

        protected override void OnyxDestroy()
        {
            VisualEffectAudioManager.Instance.UnloadData(this);
            if (m_windZone != null && WeatherManager.Instance != null)
            {
                WeatherManager.Instance.Wind.WindZones.Remove(m_windZone);
            }
            OnComplete.Trigger(gameObject);
            base.OnyxDestroy();
        }

        private WindZone m_windZone;

        protected override void OnyxUpdate()
        {
            if (m_activated == false)
            {
                return;
            }
            base.OnyxUpdate();

            bool finished = true;
            float dt = 0;

            if (IsOnPaperdoll == true)
            {
                dt = Time.unscaledDeltaTime;
            }
            else
            {
                dt = Time.deltaTime;
            }

            if (Actions != null && Actions.Count > 0)
            {
                for (int i = 0; i < Actions.Count; ++i)
                {
                    if (Actions[i].IsStarted == true)
                    {
                        continue;
                    }

                    finished = false;

                    if (Actions[i].StartDelay > 0)
                    {
                        Actions[i].StartDelay -= dt;
                        continue;
                    }

                    Actions[i].IsStarted = true;

                    switch (Actions[i].ActionType)
                    {
                        case ActionType.DestroyObject:
                            {
                                if (Actions[i].TargetGameObject != null)
                                {
                                    ResourceManager.DestroyGameObject(Actions[i].TargetGameObject);
                                }
                                else
                                {
                                    ResourceManager.DestroyGameObject(gameObject);
                                }
                            }
                            break;
                        case ActionType.StopEmitter:
                            {
                                if (Actions[i].TargetGameObject != null)
                                {
                                    s_particleSystems.Clear();
                                    Actions[i].TargetGameObject.GetComponentsInChildren<ParticleSystem>(s_particleSystems);
                                    if (s_particleSystems.Count > 0)
                                    {
                                        for (int j = 0; j < s_particleSystems.Count; ++j)
                                        {
                                            var emission = s_particleSystems[j].emission;
                                            emission.enabled = false;
                                        }
                                        s_particleSystems.Clear();
                                    }
                                    else
                                    {
                                        Debug.LogWarning("EndVFXHandler(" + gameObject.name + "): Stop Emitter action requested on Target Game Object " + Actions[i].TargetGameObject.name + " that has no emitters in its hierarchy.");
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("EndVFXHandler(" + gameObject.name + "): NULL Target Game Object reference on Stop Emitter action.");
                                }
                            }
                            break;
                        case ActionType.FadeLight:
                            {
                                if (Actions[i].TargetGameObject != null)
                                {
                                    s_lights.Clear();
                                    Actions[i].TargetGameObject.GetComponentsInChildren<Light>(s_lights);
                                    if (s_lights.Count > 0)
                                    {
                                        for (int j = 0; j < s_lights.Count; ++j)
                                        {
                                            LightFaders.Add(new LightFader(s_lights[j], Actions[i].FadeTime, s_lights[j].intensity, Actions[i].FadeTarget));
                                        }
                                        s_lights.Clear();
                                    }
                                    else
                                    {
                                        Debug.LogWarning("EndVFXHandler(" + gameObject.name + "): Fade Light action requested on Target Game Object " + Actions[i].TargetGameObject.name + " that has no PE_DeferredPointLights in its hierarchy.");
                                    }

                                    s_animators.Clear();
                                    Actions[i].TargetGameObject.GetComponentsInChildren<Animator>(s_animators);
                                    if (s_animators.Count > 0)
                                    {
                                        for (int j = 0; j < s_animators.Count; ++j)
                                        {
                                            s_animators[j].enabled = false;
                                        }
                                        s_animators.Clear();
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("EndVFXHandler(" + gameObject.name + "): NULL Target Game Object reference on Fade Light action.");
                                }
                            }
                            break;
                        case ActionType.FadeTexture:
                            {
                                if (Actions[i].TargetGameObject != null)
                                {
                                    s_streamTileProjectors.Clear();
                                    Actions[i].TargetGameObject.GetComponentsInChildren<StreamTileProjector>(s_streamTileProjectors);
                                    if (s_streamTileProjectors.Count > 0)
                                    {
                                        for (int j = 0; j < s_streamTileProjectors.Count; ++j)
                                        {
                                            TextureFaders.Add(new TextureFader(s_streamTileProjectors[j], Actions[i].FadeTime, s_streamTileProjectors[j].fade, Actions[i].FadeTarget));
                                        }
                                        s_streamTileProjectors.Clear();
                                    }
                                    else
                                    {
                                        Debug.LogWarning("EndVFXHandler(" + gameObject.name + "): Fade Texture action requested on Target Game Object " + Actions[i].TargetGameObject.name + " that has no Stream Tile Projectors in its hierarchy.");
                                    }

                                    s_animators.Clear();
                                    Actions[i].TargetGameObject.GetComponentsInChildren<Animator>(s_animators);
                                    if (s_animators.Count > 0)
                                    {
                                        for (int j = 0; j < s_animators.Count; ++j)
                                        {
                                            s_animators[j].enabled = false;
                                        }
                                        s_animators.Clear();
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("EndVFXHandler(" + gameObject.name + "): NULL Target Game Object reference on Fade Texture action.");
                                }
                            }
                            break;
                    }
                }
            }

            if (finished == true && (LightFaders == null || LightFaders.Count == 0) && (TextureFaders == null || TextureFaders.Count == 0))
            {
                ResourceManager.DestroyGameObject(gameObject);
            }
            else
            {
                UpdateFaders();
            }
        }

        protected virtual void UpdateFaders()
        {
            float dt = 0;

            if (IsOnPaperdoll == true)
            {
                dt = Time.unscaledDeltaTime;
            }
            else
            {
                dt = Time.deltaTime;
            }

            if (LightFaders != null && LightFaders.Count > 0)
            {
                for (int i = LightFaders.Count - 1; i >= 0; --i)
                {
                    if (LightFaders[i].LightComponent != null)
                    {
                        float percent = LightFaders[i].Timer / LightFaders[i].Delay;
                        if (percent >= 1)
                        {
                            LightFaders[i].LightComponent.intensity = LightFaders[i].TargetValue;
                            LightFaders.RemoveAt(i);
                            continue;
                        }
                        LightFaders[i].LightComponent.intensity = (1 - percent) * LightFaders[i].OriginalValue + percent * LightFaders[i].TargetValue;
                        LightFaders[i].Timer += dt;
                    }
                    else
                    {
                        LightFaders.RemoveAt(i);
                    }
                }
            }

            if (TextureFaders != null && TextureFaders.Count > 0)
            {
                for (int i = TextureFaders.Count - 1; i >= 0; --i)
                {
                    if (TextureFaders[i].ProjectionComponent != null)
                    {
                        float percent = TextureFaders[i].Timer / TextureFaders[i].Delay;
                        if (percent >= 1)
                        {
                            TextureFaders[i].ProjectionComponent.fade = TextureFaders[i].TargetValue;
                            TextureFaders.RemoveAt(i);
                            continue;
                        }
                        TextureFaders[i].ProjectionComponent.fade = (1 - percent) * TextureFaders[i].OriginalValue + percent * TextureFaders[i].TargetValue;
                        TextureFaders[i].Timer += dt;
                    }
                    else
                    {
                        TextureFaders.RemoveAt(i);
                    }
                }
            }
        }
    }
}
#endif
