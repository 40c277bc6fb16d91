using System.Collections.Generic;
using UnityEngine;
using Onyx;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Game.UI
{
    /// <summary>
    /// Manages a set of popcorn text that deals with damage. The component brings together health diff maniupulations in UI. Use this to spawn text and a GameObject to fix on.
    /// </summary>
    public class UIPopcornTextManager : SingletonBehavior<UIPopcornTextManager>
    {
        #region Members

        /// <summary>
        /// Pool capacity
        /// </summary>
        private const int StringPoolCapacity = 100;

        ///////////
        // Prefabs
        /////

        /// <summary>
        /// Prefab of health-subject string
        /// </summary>
        public GameObject HealthStringPrefab;

        ///////////
        // Colors
        /////

        /// <summary>
        /// Color of damage received
        /// </summary>
        public Color DamageColor;

        /// <summary>
        /// Color of healing received
        /// </summary>
        public Color HealingColor { get { return InGameHUD.Instance.FriendlyColor; } }

        /// <summary>
        /// Color of warning
        /// </summary>
        public Color WarningColor = new Color(1.0f, 0.5f, 0.5f);

        /// <summary>
        /// Active popcorn texts, listed per target object
        /// </summary>
        private Dictionary<GameObject, List<UIPopcornText>> m_ObjectPopcornTextLists = new Dictionary<GameObject, List<UIPopcornText>>();

        /// <summary>
        /// Pool to preallocate string objects to save memory
        /// </summary>
        private GameObjectPool m_stringPool = new GameObjectPool();

        #endregion

        #region Methods

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            HealthStringPrefab.SetActive(false);
            GameObject textObject = new GameObject("Popcorn Text Pool");
            textObject.transform.parent = transform;

            // preallocate all object
            m_stringPool.Initialize(StringPoolCapacity, transform, HealthStringPrefab);
        }

        protected override void OnyxLateUpdate()
        {
            base.OnyxLateUpdate();
        }

        /// <summary>
        /// Request for UIPopcornTextManager to show damage popcorn text. Internally check whether UI is ready to access
        /// </summary>
        public static void ShowNumber(DamageInfo damage, GameObject victim)
        {
            if (SingletonBehavior<UIPopcornTextManager>.Instance)
            {
                SingletonBehavior<UIPopcornTextManager>.Instance.ShowNumberImpl(damage, victim);
            }
        }

        /// <summary>
        /// Implementation of ShowNumber
        /// </summary>
        private void ShowNumberImpl(DamageInfo damage, GameObject victim)
        {
            if (GameState.IsLoading || !GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TEXT))
            {
                return;
            }

            UIPopcornText text = InstantiateString();
            text.Set(damage);
            text.Play(victim, 2.5f);
            AddTextToList(victim, text);
        }

        /// <summary>
        /// Request for UIPopcornTextManager to show damage popcorn text. Internally check whether UI is ready to access
        /// </summary>
        public static void ShowNumber(float damage, GameObject victim)
        {
            if (SingletonBehavior<UIPopcornTextManager>.Instance)
            {
                SingletonBehavior<UIPopcornTextManager>.Instance.ShowNumberImpl(damage, victim);
            }
        }

        /// <summary>
        /// Implementation of ShowNumber
        /// </summary>
        private void ShowNumberImpl(float damage, GameObject victim)
        {
            if (GameState.IsLoading || !GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TEXT))
            {
                return;
            }

            if (Mathf.Abs(damage) < float.Epsilon)
            {
                return;
            }

            UIPopcornText text = InstantiateString();
            text.Set(damage);
            text.Play(victim, 2.5f);
            AddTextToList(victim, text);
        }

        /////////////
        // Overlays
        ////

        /// <summary>
        /// Request for UIPopcornTextManager to show warning popcorn text. Internally check whether UI is ready to access
        /// </summary>
        public static void ShowWarning(string warning, GameObject victim, float duration = 1.0f)
        {
            if (SingletonBehavior<UIPopcornTextManager>.Instance)
            {
                SingletonBehavior<UIPopcornTextManager>.Instance.ShowWarningImpl(warning, victim, duration);
            }
        }

        /// <summary>
        /// Implementation of ShowWarning
        /// </summary>
        private void ShowWarningImpl(string warning, GameObject victim, float duration = 1.0f)
        {
            if (GameState.IsLoading || !GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TEXT))
            {
                return;
            }

            UIPopcornText text = InstantiateString();
            text.Set(warning, WarningColor);
            text.Play(victim, duration);
            AddTextToList(victim, text);
        }

        /// <summary>
        /// Request for UIPopcornTextManager to show notice popcorn text. Internally check whether UI is ready to access
        /// </summary>
        public static void ShowNotice(string warning, GameObject victim, float duration = 1.0f)
        {
            if (SingletonBehavior<UIPopcornTextManager>.Instance)
            {
                SingletonBehavior<UIPopcornTextManager>.Instance.ShowNoticeImpl(warning, victim, duration);
            }
        }

        /// <summary>
        /// Implementation of ShowNotice
        /// </summary>
        private void ShowNoticeImpl(string warning, GameObject victim, float duration = 1.0f)
        {
            if (GameState.IsLoading || !GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TEXT))
            {
                return;
            }

            UIPopcornText text = InstantiateString();
            text.Set(warning, Color.white);
            text.Play(victim, duration);
            AddTextToList(victim, text);
        }

        /// <summary>
        /// Request for UIPopcornTextManager to show effect begin popcorn text. Internally check whether UI is ready to access
        /// </summary>
        public static void ShowEffectBeginText(string effect, GameObject victim)
        {
            if (SingletonBehavior<UIPopcornTextManager>.Instance)
            {
                SingletonBehavior<UIPopcornTextManager>.Instance.ShowEffectBeginTextImpl(effect, victim);
            }
        }

        /// <summary>
        /// Implementation of ShowEffectBeginText
        /// </summary>
        private void ShowEffectBeginTextImpl(string effect, GameObject victim)
        {
            if (GameState.IsLoading || !GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TEXT))
            {
                return;
            }

            UIPopcornText text = InstantiateString();
            text.Set(effect, Color.white);
            text.Play(victim, 3.0f);
            AddTextToList(victim, text);
        }

        /// <summary>
        /// Request for UIPopcornTextManager to show effect end popcorn text. Internally check whether UI is ready to access
        /// </summary>
        public static void ShowEffectEndText(string effect, bool isCounter, GameObject victim)
        {
            if (SingletonBehavior<UIPopcornTextManager>.Instance)
            {
                SingletonBehavior<UIPopcornTextManager>.Instance.ShowEffectEndTextImpl(effect, isCounter, victim);
            }
        }

        /// <summary>
        /// Implementation of ShowEffectEndText
        /// </summary>
        private void ShowEffectEndTextImpl(string effect, bool isCounter, GameObject victim)
        {
            if (GameState.IsLoading || !GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TEXT))
            {
                return;
            }

            UIPopcornText text = InstantiateString();
            string effectText = "<s>" + effect + "</s>";

            if (isCounter)
            {
                effectText = TextTagging.CreateSpriteTag("tooltip_countericon") + effectText;
            }

            text.Set(effectText, Color.red);
            text.Play(victim, 3.0f);
            AddTextToList(victim, text);
        }

        /// <summary>
        /// Allocate UIPopcornText from pool
        /// </summary>
        private UIPopcornText InstantiateString()
        {
            // Allocate UIPopcornText from pool
            GameObject textObject = m_stringPool.Allocate(gameObject.transform.position, gameObject.transform.rotation);

            if (textObject != null)
            {
                // Set the transform
                Transform transform = textObject.transform;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;

                // Scale should be same to that of prefab
                transform.localScale = HealthStringPrefab.gameObject.transform.localScale;
                // Set the dynamically instantiated object's layer to match that of this object, 
                // so that if health halo is different from that of this object, the text will appear on top
                textObject.layer = gameObject.layer;

                // return as UIPopcornText
                UIPopcornText text = textObject.GetComponent<UIPopcornText>();
                return text;
            }

            return null;
        }

        /// <summary>
        /// Recycle UIPopcornText to pool
        /// </summary>
        public void DestroyPopcornText(UIPopcornText text)
        {
            GameObject o = text.Target;
            // remove the text from the active text container
            if (m_ObjectPopcornTextLists.ContainsKey(o))
            {
                for (int i = 0, count = m_ObjectPopcornTextLists[o].Count; i < count; ++i)
                {
                    // is this the text we want to remove?
                    if (m_ObjectPopcornTextLists[o][i] == text)
                    {
                        // remove this text from the list
                        m_ObjectPopcornTextLists[o].RemoveAt(i);
                        break;
                    }
                }
            }

            // recycle the UIPopcornText to pool
            m_stringPool.FreeObject(text.gameObject);
        }

        private void AddTextToList(GameObject gameObject, UIPopcornText text)
        {
            // if we don't have any string for this gameobject in the manager then add it to our list
            if (!m_ObjectPopcornTextLists.ContainsKey(gameObject))
            {
                List<UIPopcornText> UIPopcornText = new List<UIPopcornText>(10);
                m_ObjectPopcornTextLists.Add(gameObject, UIPopcornText);
            }

            // iterate the passing-by popcorn text
            for (int i = m_ObjectPopcornTextLists[gameObject].Count - 1; i >= 0; --i)
            {
                UIPopcornText t = m_ObjectPopcornTextLists[gameObject][i];
                if (t)
                {
                    // Offset upward to prevent overlapping. The one later in the series will be positioned higher.
                    t.PixelOffset = new Vector3(0.0f, t.FontSize) + t.PixelOffset;
                }
                else
                {
                    m_ObjectPopcornTextLists[gameObject].RemoveAt(i);
                }
            }

            m_ObjectPopcornTextLists[gameObject].Add(text);
        }

        #endregion
    }
}
