/*
 * Keeps the singleton that owns the in-game NGUI root, and caches the root, its UICamera and the
 * underlying Unity camera on first use. Each frame it raycasts the pointer against the UI to set
 * MouseOverUI and MouseOverUIBlockScroll. While the pointer is over the UI it consumes clicks and
 * ensures a cursor is shown. Static helpers reload the MasterUI scene or load it additively when
 * the HUD is absent. A small companion component shows or hides a set of objects as an NGUI
 * tooltip hover starts and ends.
 */
using System.Collections;
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// Provides access to the in-game UI root and cameras.
    /// </summary>
    [UnityEngine.ExecuteInEditMode]
    public class InGameUIManager : Onyx.SingletonBehavior<InGameUIManager>
    {
        public MapGameDataReference TestScene;
        [UnityEngine.SerializeField]
        private UIStealthManager m_stealthManagerPrefab;
        [UnityEngine.SerializeField]
        private GUICastingManager m_castingManagerPrefab;

        private UIRoot m_root;
        private UICamera m_uiCamera;
        private UnityEngine.Camera m_nguiCamera;

        /// <summary>
        /// When no manager instance exists, this falls back to the first UIRoot in the scene
        /// without caching it; otherwise the UIRoot on the manager's own object is fetched once and
        /// reused.
        /// </summary>
        public static UIRoot Root
        {
            get
            {
                if (Instance == null)
                {
                    return UIRoot.GetFirstUIRoot();
                }
                if (Instance.m_root == null)
                {
                    Instance.m_root = Instance.GetComponent<UIRoot>();
                }
                return Instance.m_root;
            }
        }

        public static UICamera UICamera
        {
            get
            {
                if (Instance == null)
                {
                    return null;
                }
                if (Instance.m_uiCamera == null)
                {
                    // Inactive children are searched too, so a camera on a disabled object is
                    // still found and cached.
                    Instance.m_uiCamera = Root.GetComponentInChildren<UICamera>(true);
                }
                return Instance.m_uiCamera;
            }
        }

        public static UnityEngine.Camera NGUICamera
        {
            get
            {
                if (Instance == null)
                {
                    return null;
                }
                if (Instance.m_nguiCamera == null)
                {
                    // This is resolved from the cached UICamera, so the first access may also
                    // resolve UICamera and Root.
                    Instance.m_nguiCamera = ComponentUtils.GetComponent<UnityEngine.Camera>(UICamera);
                }
                return Instance.m_nguiCamera;
            }
        }

        public static bool MouseOverUI
        {
            get;
            private set;
        }

        /// <summary>
        /// This is kept separate from MouseOverUI because a UINoClick can let clicks through while
        /// still blocking scrolling, or the reverse.
        /// </summary>
        public static bool MouseOverUIBlockScroll
        {
            get;
            private set;
        }

        private IEnumerator LoadTestSceneRoutine()
        {
            MapGameDataReference testScene = TestScene;
            yield return SceneLoadManager.LoadSceneAsync("Global", SceneLoadMode.NonAdditive);
            yield return SceneLoadManager.LoadSceneAsync("MasterUI", SceneLoadMode.Additive);

            SaveLoadManager.ClearWorkingSaveData();
            SceneLoadManager.Instance.AsyncLoadAndSwitchToScene(testScene.Data, false);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            // The component also runs in edit mode, and this check keeps the stealth and casting
            // manager prefabs from being spawned into the edited scene.
            if (UnityEngine.Application.isPlaying)
            {
                // Each prefab is spawned only when no instance exists yet, so a second start does
                // not duplicate the managers.
                if (UIStealthManager.Instance == null)
                {
                    UnityEngine.Object.Instantiate(m_stealthManagerPrefab.gameObject);
                }
                if (GUICastingManager.Instance == null)
                {
                    UnityEngine.Object.Instantiate(m_castingManagerPrefab.gameObject);
                }
            }
        }

        protected override void OnyxUpdate()
        {
            UnityEngine.RaycastHit hit;
            if (UICamera.Raycast(GameInput.MousePosition, out hit))
            {
                UINoClick noClick = ComponentUtils.GetComponentUnlikely<UINoClick>(hit.transform);
                // A hit counts as UI only when it is on the NGUI layer, and a UINoClick on the hit
                // object lets clicks through when BlockClicking is false. For example, an
                // NGUI-layer hit whose UINoClick blocks scrolling but not clicking gives
                // MouseOverUI false and MouseOverUIBlockScroll true.
                MouseOverUI = hit.collider.gameObject.layer == LayerUtility.NGUILayerIndex && (noClick == null || noClick.BlockClicking);
                MouseOverUIBlockScroll = hit.collider.gameObject.layer == LayerUtility.NGUILayerIndex && (noClick == null || noClick.BlockScrolling);
            }
            else
            {
                MouseOverUI = false;
                MouseOverUIBlockScroll = false;
            }

            if (MouseOverUI)
            {
                // All pending clicks are consumed here, so world input does not also act on a
                // click aimed at the UI. A UI cursor of None is replaced by the normal pointer.
                GameInput.HandleAllClicks();
                if (GameCursor.UiCursor == GameCursor.CursorType.None)
                {
                    GameCursor.UiCursor = GameCursor.CursorType.Normal;
                }
            }
        }


        /// <summary>
        /// Reloads the MasterUI scene.
        /// </summary>
        public static void ReloadMasterUI()
        {
            GameUtilities.Instance.StartCoroutine(ReloadMasterUICoroutine());
        }

        private static IEnumerator ReloadMasterUICoroutine()
        {
            // The coroutine waits for the unload to finish before calling EnsureHUDIsLoaded, so
            // that call sees MasterUI as unloaded and loads it again.
            var async = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("MasterUI");
            yield return async;
            EnsureHUDIsLoaded();
        }

        /// <summary>
        /// If master UI is not loaded, loads additively and marks elements as not tracked.
        /// </summary>
        public static void EnsureHUDIsLoaded()
        {
            InGameUILayout hud = InGameUILayout.Instance;
            List<UIRoot> roots = UIRoot.list;
            UIRoot masterHudRoot = null;
            // The master HUD root is the first UIRoot that has a UIWindowManager anywhere below
            // it, including on inactive objects.
            for (int i = 0; i < roots.Count; ++i)
            {
                if (roots[i].GetComponentInChildren<UIWindowManager>(true) != null)
                {
                    masterHudRoot = roots[i];
                    break;
                }
            }
            if (hud == null || masterHudRoot == null)
            {
                // Loading is skipped whenever the scene is already loaded, even if the layout or
                // root was not found, so repeated calls do not load MasterUI twice.
                if (!SceneUtility.IsSceneLoaded("MasterUI"))
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("MasterUI", UnityEngine.SceneManagement.LoadSceneMode.Additive);

                    // Both the new root and the engagement manager are kept alive across later
                    // scene loads. The engagement manager is created only when none exists.
                    GameState.Instance.StartCoroutine(PersistMasterHudRootCoroutine());
                    if (!HudEngagementManager.Instance)
                    {
                        var hudEngagementManager = new UnityEngine.GameObject("HudEngagementManager");
                        hudEngagementManager.AddComponent<HudEngagementManager>();
                        GameState.PersistAcrossSceneLoadsUntracked(hudEngagementManager);
                    }
                }
            }
        }

        private static IEnumerator PersistMasterHudRootCoroutine()
        {
            UnityEngine.SceneManagement.Scene scene;
            do
            {
                yield return null;
                scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("MasterUI");
            } while (scene.IsValid() && !scene.isLoaded);
            if (!scene.isLoaded)
            {
                yield break;
            }
            foreach (UnityEngine.GameObject go in scene.GetRootGameObjects())
            {
                UIRoot root = go.GetComponentInChildren<UIRoot>(true);
                if (root != null)
                {
                    GameState.PersistAcrossSceneLoadsUntracked(root);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows the listed objects while a tooltip hover is active and hides them when it ends.
    /// </summary>
    public class OnTooltipShowObject : UnityEngine.MonoBehaviour
    {
        public UnityEngine.GameObject[] Objects;

        /// <summary>
        /// Needs to be MonoBehaviour.OnTooltip to work properly as a component on a GameObject
        /// with a tooltip.
        /// </summary>
        /// <remarks>
        /// Called by NGUI code, so the argument name must match
        /// </remarks>
        private void OnTooltip(bool over)
        {
            foreach(UnityEngine.GameObject obj in Objects)
            {
                // Unity's boolean check skips null or destroyed entries, so an array with gaps
                // does not throw.
                if (obj)
                {
                    obj.SetActive(over);
                }
            }
        }
    }
}
