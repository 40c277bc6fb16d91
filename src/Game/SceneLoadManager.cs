/*
 * Drives asynchronous loading, activation and unloading of game scenes on top of Unity's
 * SceneManager, keeping one LoadedScene record per map. A switch begins in
 * AsyncLoadAndSwitchToScene. Its coroutine fades in the load screen, unloads scenes that do not
 * belong to the target's zone, reloads mods, starts the target scene's own SceneLoadRoutine, and
 * waits until that scene reaches ReadyForActivation. Each scene routine steps through file load,
 * default-value initialization, optional persistence restore, preactivation and additive layers,
 * yielding whenever the per-frame time budget is spent and pausing while streaming is halted.
 * Update builds the starting scene list on first use and, when nothing is loading in
 * StreamInAdjacentScenes mode, starts the next unloaded scene. The singleton instance, the scratch
 * component list and the list of pending async operations are static, so all scenes share them.
 */
namespace Game
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Onyx;
    using GameData;
    using Game;
    using Game.UI;
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// MonoBehaviour singleton: Start sets the instance and OnDestroy clears it. The nested
    /// LoadedScene routines run as coroutines on this component, so destroying it or deactivating
    /// its GameObject stops every scene load in progress.
    /// </summary>
    public class SceneLoadManager : MonoBehaviour
    {
        /// <summary>
        /// Stages of one scene's load, in the order SceneLoadRoutine sets them;
        /// RestoringPersistence and LoadingAdditiveSceneLayers are skipped when they are not
        /// needed. IsLoading treats every value other than NotLoaded, ReadyForActivation and Active
        /// as loading, LoadFailure included.
        /// </summary>
        public enum SceneLoadState
        {
            /// <summary>
            /// Only the default value; the switch routine starts a scene's load only from this
            /// state, and DeleteSceneRoutine treats a scene still here as having nothing to unload.
            /// </summary>
            NotLoaded,
            LoadingSceneFile,
            InitializingGameObjectDefaultValues,
            RestoringPersistence,
            PreActivatingGameObjectData,
            LoadingAdditiveSceneLayers,
            /// <summary>
            /// Loaded with its root still hidden. ActivateScene acts only from this state, and
            /// DeactivateScene returns a scene to it.
            /// </summary>
            ReadyForActivation,
            Active,
            /// <summary>
            /// Set when a stage throws; the routine then ends and the game is sent back to the main
            /// menu.
            /// </summary>
            LoadFailure
        }

        /// <summary>
        /// Disabled keeps only the target map and its zone map in the preload list, and unloads the
        /// zone's other maps. The other two modes keep every map of the zone, and only
        /// StreamInAdjacentScenes makes Update start loading those maps in the background.
        /// </summary>
        public enum SceneStreamingMode
        {
            Disabled,
            LeaveVisitedScenesInMemory,
            StreamInAdjacentScenes
        }

        /// <summary>
        /// One map's scene and its load progress. Additive layers are themselves LoadedScene
        /// records taken from the manager's list, so loading, activating, deactivating, stopping
        /// and deleting a scene each recurse into its layers.
        /// </summary>
        public class LoadedScene
        {
            /// <summary>
            /// May be null: GetDebugString labels such a record as the starting scene, and most
            /// manager lookups skip it.
            /// </summary>
            public GameData.MapGameData SceneMapData;
            public SceneLoadState CurrentLoadState;
            /// <summary>
            /// Root container found once the file is loaded; null before that, which IsZoneScene
            /// and DeactivateScene check for.
            /// </summary>
            public RootObjectContainer SceneRoot;
            public Scene UnityScene;
            /// <summary>
            /// Companion scene loaded by the manager before the main file; DeactivateScene and
            /// DeleteSceneRoutine unload it when it is valid and loaded.
            /// </summary>
            public Scene NativeAssetsScene;
            /// <summary>
            /// Passed to LoadSceneAsync; additive by default, so loading a map adds to the scenes
            /// already open instead of replacing them.
            /// </summary>
            public SceneLoadMode SceneLoadMode = SceneLoadMode.Additive;
            public List<LoadedScene> AdditiveScenes = new List<LoadedScene>();

            private AsyncOperation m_asyncSceneLoadOperation;
            /// <summary>
            /// Non-null while SceneLoadRoutine runs; the routine's finally block and
            /// StopSceneLoadProcess both clear it.
            /// </summary>
            private Coroutine m_loadingCoroutine;
            /// <summary>
            /// Measures work done since the last budget yield; ShouldYieldOnMaxTimePerFrameUsed
            /// starts it on first use.
            /// </summary>
            private Stopwatch m_loadingStopwatch = new Stopwatch();
            /// <summary>
            /// Every behavior whose defaults were set for this scene, kept so DeleteSceneRoutine
            /// can destroy each one; starts with room for 512 entries.
            /// </summary>
            private List<OnyxBehavior> m_initializedOnyxBehaviors = new List<OnyxBehavior>(512);
            /// <summary>
            /// Name of the object the traversal has reached, filled only while debug info is on and
            /// shown by GetDebugString.
            /// </summary>
            private string m_objectNameBeingProcessed = string.Empty;

            /// <summary>
            /// Creates or reuses a record for each non-empty additive layer through the manager's
            /// GetOrCreateLoadedScene, so the manager must already exist, and two maps that share a
            /// layer share one record. A null mapData gives no layers, because the loop condition
            /// tests SceneMapData before reading the list.
            /// </summary>
            public LoadedScene(GameData.MapGameData mapData)
            {
                SceneMapData = mapData;

                //Setup additive scene layers
                for (int i = 0; SceneMapData != null && i < mapData.AdditiveSceneLayers.Count; i++)
                {
                    if (!DataObject.IsNullOrEmpty(mapData.AdditiveSceneLayers[i]))
                    {
                        AdditiveScenes.Add(SceneLoadManager.Instance.GetOrCreateLoadedScene(mapData.AdditiveSceneLayers[i]));
                    }
                }
            }

            /// <summary>
            /// Incremented each time the time budget forces a yield; only reported in the debug
            /// text.
            /// </summary>
            public int NumberOfFramesYieldedDuringLoad { get; private set; }

            public override string ToString()
            {
                return SceneMapData.DebugName;
            }

            /// <summary>
            /// Lets a parent's routine yield on this handle so it resumes only after the layer's
            /// load ends; null when no load is running.
            /// </summary>
            public Coroutine GetLoadingRoutine()
            {
                return m_loadingCoroutine;
            }

            public string GetDebugString()
            {
                // Line format: map name, or the starting-scene label when there is no map data,
                // then state, frames yielded and the object being processed.
                return (!(SceneMapData != null) ? "Starting Scene" : SceneMapData.ToString()) + " " + CurrentLoadState.ToString() + " " + NumberOfFramesYieldedDuringLoad + " " + m_objectNameBeingProcessed;
            }

            /// <summary>
            /// True while this scene or any layer, recursively, is mid-load. A layer still in
            /// NotLoaded does not count, so a parent that is ReadyForActivation with unstarted
            /// layers reads as not loading.
            /// </summary>
            public bool IsLoading()
            {
                bool loading = CurrentLoadState != SceneLoadState.NotLoaded && CurrentLoadState != SceneLoadState.Active && CurrentLoadState != SceneLoadState.ReadyForActivation;
                if (loading)
                {
                    return true;
                }

                for (int i = 0; i < AdditiveScenes.Count; i++)
                {
                    if (AdditiveScenes[i].IsLoading())
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// True only when every layer, recursively, and this scene are ReadyForActivation or
            /// Active; a single unstarted or failed layer makes it false.
            /// </summary>
            public bool IsLoaded()
            {
                for (int i = 0; i < AdditiveScenes.Count; i++)
                {
                    if (!AdditiveScenes[i].IsLoaded())
                    {
                        return false;
                    }
                }

                bool loaded = CurrentLoadState == SceneLoadState.Active || CurrentLoadState == SceneLoadState.ReadyForActivation;

                return loaded;
            }

            public bool IsZoneScene()
            {
                return SceneRoot != null && SceneRoot.Type == RootObjectContainer.ContainerType.Zone;
            }

            /// <summary>
            /// LoadedScene is not a MonoBehaviour, so the routine runs as a coroutine on the
            /// manager and the handle is kept for GetLoadingRoutine and StopSceneLoadProcess.
            /// </summary>
            public void StartSceneLoad()
            {
                m_loadingCoroutine = SceneLoadManager.Instance.StartCoroutine(SceneLoadRoutine());
            }

            public bool HasNativeAssetsScene()
            {
                // Looks for a companion scene under the map's path plus scene name; a record
                // without map data never has one.
                return SceneMapData != null && SceneUtility.HasNativeAssetsScene(FileUtility.CombinePath(SceneMapData.Path, SceneMapData.SceneName));
            }

            /// <summary>
            /// Has no effect unless the scene is ReadyForActivation, so layers are only activated
            /// together with a parent that was ready; calling it on an Active scene changes
            /// nothing.
            /// </summary>
            public void ActivateScene()
            {
                if (CurrentLoadState == SceneLoadState.ReadyForActivation)
                {
                    SceneRoot.ActivateRootObject();
                    CurrentLoadState = SceneLoadState.Active;

                    for (int i = 0; i < AdditiveScenes.Count; i++)
                    {
                        AdditiveScenes[i].ActivateScene();
                    }
                }
            }

            /// <summary>
            /// Hides the root and drops the state back to ReadyForActivation, so a later
            /// ActivateScene can show it again without reloading. The companion scene is unloaded
            /// and has to be loaded again by the manager. Layers are deactivated even when this
            /// record has no root.
            /// </summary>
            public void DeactivateScene()
            {
                if (SceneRoot != null)
                {
                    SceneRoot.gameObject.SetActive(false);
                    CurrentLoadState = SceneLoadState.ReadyForActivation;

                    if (NativeAssetsScene.IsValid() && NativeAssetsScene.isLoaded)
                    {
                        SceneManager.UnloadScene(NativeAssetsScene);
                    }
                }

                for (int i = 0; i < AdditiveScenes.Count; i++)
                {
                    AdditiveScenes[i].DeactivateScene();
                }
            }

            /// <summary>
            /// Stops this scene's load coroutine and those of its layers; the state is left at
            /// whatever stage the routine had reached.
            /// </summary>
            public void StopSceneLoadProcess()
            {
                if (m_loadingCoroutine != null)
                {
                    SceneLoadManager.Instance.StopCoroutine(m_loadingCoroutine);
                    m_loadingCoroutine = null;
                }

                for (int i = 0; i < AdditiveScenes.Count; i++)
                {
                    AdditiveScenes[i].StopSceneLoadProcess();
                }
            }

            public void RegisterInitializedOnyxBehavior(OnyxBehavior onyxBehavior)
            {
                m_initializedOnyxBehaviors.Add(onyxBehavior);
            }

            /// <summary>
            /// Tears the scene down over several frames: waits out the file stage, stops the load,
            /// unloads the companion scene, destroys registered behaviors, unloads the Unity scene,
            /// then deletes each layer in turn and empties the layer list.
            /// </summary>
            public IEnumerator DeleteSceneRoutine()
            {
                if (m_loadingCoroutine != null)
                {
                    // Only the LoadingSceneFile stage is waited out; a load in any later stage is
                    // stopped immediately.
                    while (CurrentLoadState == SceneLoadState.LoadingSceneFile)
                    {
                        yield return null;
                    }

                    StopSceneLoadProcess();
                }

                if (NativeAssetsScene.IsValid() && NativeAssetsScene.isLoaded)
                {
                    SceneManager.UnloadScene(NativeAssetsScene);
                }

                // A scene that never started loading counts as already unloaded, so the unload
                // loop below is skipped for it.
                bool unloaded = CurrentLoadState == SceneLoadState.NotLoaded;

                //Manually destory all behaviors initialized
                for (int i = 0; i < m_initializedOnyxBehaviors.Count; i++)
                {
                    // Each destruction has its own try, so one behavior that throws does not stop
                    // the rest from being destroyed.
                    try
                    {
                        OnyxBehavior behavior = m_initializedOnyxBehaviors[i];
                        // Unity's null test also skips behaviors already destroyed elsewhere.
                        if (behavior != null)
                        {
                            behavior.EnsureProperDestruction();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }


                if (UnityScene.IsValid())
                {
                    while (!unloaded)
                    {
                        // Unity does not unload the last open scene, so with one scene left the
                        // unload is handed to DeleteSceneWhenCapable and this routine ends at
                        // once, which also skips the layer deletion below.
                        if (SceneManager.sceneCount > 1)
                        {
                            // Retried each frame until UnloadScene reports success.
                            unloaded = SceneManager.UnloadScene(UnityScene.buildIndex);

                            yield return null;
                        }
                        else
                        {
                            SceneLoadManager.Instance.StartCoroutine(DeleteSceneWhenCapable());
                            yield break;
                        }
                    }
                }

                // Layers are deleted one after another; yielding the nested enumerator makes Unity
                // run it as a sub-coroutine and resume here only when it ends.
                for (int i = 0; i < AdditiveScenes.Count; i++)
                {
                    yield return AdditiveScenes[i].DeleteSceneRoutine();
                }
                AdditiveScenes.Clear();
            }

            /// <summary>
            /// Waits until at least one other scene is open, then retries the unload every frame
            /// until it succeeds.
            /// </summary>
            public IEnumerator DeleteSceneWhenCapable()
            {
                while (SceneManager.sceneCount <= 1)
                {
                    yield return null;
                }

                bool unloaded = false;
                while (!unloaded)
                {
                    if (SceneManager.sceneCount > 1)
                    {
                        unloaded = SceneManager.UnloadScene(UnityScene.buildIndex);
                    }

                    yield return null;
                }
            }

            /// <summary>
            /// Requires SceneMapData; the name is derived from the map's scene name by
            /// SceneUtility.
            /// </summary>
            public string GetNativeAssetsSceneName()
            {
                string platformSuffix = string.Empty;

                string sceneName = SceneMapData.SceneName;
                return SceneUtility.GetNativeAssetsSceneName(sceneName, platformSuffix);
            }

            /// <summary>
            /// Each stage is an enumerator stepped by hand because C# forbids yield inside a try
            /// that has a catch; only MoveNext sits in the try, and its value is yielded outside
            /// it. Any exception logs, sets LoadFailure, returns to the main menu and ends the
            /// routine.
            /// </summary>
            private IEnumerator SceneLoadRoutine()
            {
                try
                {
                    bool routineRunning = true;

                    // Set before the halt wait, so the scene already reports as loading while it
                    // is held.
                    CurrentLoadState = SceneLoadState.LoadingSceneFile;
                    // HaltSceneStreaming holds every scene at this point, at the budget yields and
                    // between additive layers.
                    while (SceneLoadManager.Instance.m_haltSceneStreaming)
                    {
                        yield return null;
                    }

                    IEnumerator routine = LoadSceneFileRoutine();
                    while (routineRunning)
                    {
                        try
                        {
                            routineRunning = routine.MoveNext();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            CurrentLoadState = SceneLoadState.LoadFailure;
                            GameState.ReturnToMainMenuFromError();
                            yield break;
                        }

                        // The file stage yields every step, since each of its steps only polls the
                        // async operation or counts frames.
                        yield return routine.Current;
                    }

                    // The state changes a frame before the traversal begins, so observers see the
                    // new stage before its work starts.
                    CurrentLoadState = SceneLoadState.InitializingGameObjectDefaultValues;
                    yield return null;

                    routine = InitializeOnyxBehaviorDefaultValuesRoutine();
                    routineRunning = true;
                    while (routineRunning)
                    {
                        try
                        {
                            routineRunning = routine.MoveNext();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            CurrentLoadState = SceneLoadState.LoadFailure;
                            GameState.ReturnToMainMenuFromError();
                            yield break;
                        }

                        // Later stages hand back a frame only when the time budget is spent, so
                        // many cheap steps run in one frame and their yielded values are dropped.
                        // Example: with a 10 ms budget and steps of about 0.5 ms, roughly 20 steps
                        // run before one yield.
                        if (ShouldYieldOnMaxTimePerFrameUsed())
                        {
                            yield return routine.Current;

                            // A halt is noticed only here, after a budget yield, so the stage
                            // keeps running until its budget next runs out.
                            while (SceneLoadManager.Instance.m_haltSceneStreaming)
                            {
                                yield return routine.Current;
                            }
                        }
                    }

                    // Persistence is restored when playing a loaded save or when the map asks for
                    // it on transition; otherwise the scene keeps the defaults that were just set.
                    if (GameState.LoadedGame || SceneMapData.ShouldRestorePersistentDataOnTransition())
                    {
                        CurrentLoadState = SceneLoadState.RestoringPersistence;
                        routine = RestorePersistenceDataRoutine();
                        routineRunning = true;
                        while (routineRunning)
                        {
                            try
                            {
                                routineRunning = routine.MoveNext();
                            }
                            catch (Exception e)
                            {
                                Debug.LogException(e);
                                CurrentLoadState = SceneLoadState.LoadFailure;
                                GameState.ReturnToMainMenuFromError();
                                yield break;
                            }

                            if (ShouldYieldOnMaxTimePerFrameUsed())
                            {
                                yield return routine.Current;

                                while (SceneLoadManager.Instance.m_haltSceneStreaming)
                                {
                                    yield return routine.Current;
                                }
                            }
                        }
                    }

                    CurrentLoadState = SceneLoadState.PreActivatingGameObjectData;
                    routine = PreActivateOnyxBehaviorRoutine();
                    routineRunning = true;
                    while (routineRunning)
                    {
                        try
                        {
                            routineRunning = routine.MoveNext();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            CurrentLoadState = SceneLoadState.LoadFailure;
                            GameState.ReturnToMainMenuFromError();
                            yield break;
                        }

                        if (ShouldYieldOnMaxTimePerFrameUsed())
                        {
                            yield return routine.Current;

                            while (SceneLoadManager.Instance.m_haltSceneStreaming)
                            {
                                yield return routine.Current;
                            }
                        }
                    }

                    // Layers load one at a time after the main scene is preactivated; each is
                    // started here and awaited by yielding its coroutine handle.
                    if (AdditiveScenes.Count > 0)
                    {
                        CurrentLoadState = SceneLoadState.LoadingAdditiveSceneLayers;

                        for (int i = 0; i < AdditiveScenes.Count; i++)
                        {
                            while (SceneLoadManager.Instance.m_haltSceneStreaming)
                            {
                                // The halt wait re-yields the preactivation routine's last value.
                                yield return routine.Current;
                            }

                            AdditiveScenes[i].StartSceneLoad();

                            yield return AdditiveScenes[i].GetLoadingRoutine();
                        }
                    }

                    // Reached only after every stage succeeded; the switch routine waits for this
                    // state.
                    CurrentLoadState = SceneLoadState.ReadyForActivation;
                }
                finally
                {
                    // Runs on normal completion and on every yield break, so GetLoadingRoutine
                    // returns null once the routine is over.
                    m_loadingCoroutine = null;
                }
            }

            /// <summary>
            /// Starts the async load through the manager, so it is tracked in the shared list,
            /// waits for progress to reach 1 and then a further ten frames, and finally looks up
            /// the Unity scene and its root container by scene name.
            /// </summary>
            private IEnumerator LoadSceneFileRoutine()
            {
                m_asyncSceneLoadOperation = SceneLoadManager.LoadSceneAsync(SceneMapData.SceneName, SceneLoadMode);
                m_asyncSceneLoadOperation.allowSceneActivation = true;

                CurrentLoadState = SceneLoadState.LoadingSceneFile;
                while (m_asyncSceneLoadOperation.progress != 1f)
                {
                    yield return null;
                }

                // A fixed ten-frame wait on every scene file load, on top of the progress wait.
                for (int i = 0; i < 10; i++)
                {
                    yield return null;
                }

                UnityScene = SceneManager.GetSceneByName(SceneMapData.SceneName);
                SceneRoot = RootObjectContainer.GetLocalSceneRootObjectContainerForScene(SceneMapData.SceneName);

                // When no local root is registered for this scene name, one is fetched or created
                // from the Unity scene and registered.
                if (SceneRoot == null)
                {
                    //OK, this could be =the first level load. In this case, there is no containers marked yet. Fix it!
                    SceneRoot = RootObjectContainer.GetRootObjectContainerForScene(UnityScene); //This will force the creation of a root object
                    SceneRoot.RegisterType();
                }
            }

            /// <summary>
            /// Sets default values in two passes. The first covers every behavior of the
            /// early-initialization types anywhere under the root, inactive ones included. The
            /// second covers every enabled behavior on active objects, collected breadth-first and
            /// sorted by script execution order. Each processed behavior is registered for
            /// teardown, and the routine yields once per object visited and once per behavior.
            /// </summary>
            public IEnumerator InitializeOnyxBehaviorDefaultValuesRoutine()
            {
                Queue<GameObject> activeObjectsToProcess = new Queue<GameObject>();
                List<OnyxBehavior> activeBehaviorsToProcess = new List<OnyxBehavior>();
                GameObject currentActiveObjectRoot = SceneRoot.gameObject;

                List<System.Type> earlyInitializationComponentTypes = SceneLoadManager.Instance.m_earlyInitializationComponentTypes;
                for (int i = 0; i < earlyInitializationComponentTypes.Count; i++)
                {
                    Type type = earlyInitializationComponentTypes[i];
                    // true includes inactive children, so these types get their defaults even
                    // inside hidden branches.
                    Component[] onyxBehaviors = SceneRoot.GetComponentsInChildren(type, true);

                    for (int b = 0; onyxBehaviors != null && b < onyxBehaviors.Length; b++)
                    {
                        // The cast plus Unity's bool test skips components that are not
                        // OnyxBehavior or have been destroyed.
                        OnyxBehavior onyxBehavior = onyxBehaviors[b] as OnyxBehavior;
                        if (onyxBehavior)
                        {
                            onyxBehavior.EnsureDefaultValuesSet();
                            RegisterInitializedOnyxBehavior(onyxBehavior);
                            yield return null;
                        }
                    }
                }

                // Breadth-first walk: the root first, then queued children in the order they were
                // found.
                while (currentActiveObjectRoot != null)
                {
                    if (s_showDebugInfo)
                    {
                        m_objectNameBeingProcessed = currentActiveObjectRoot.name;
                    }
                    // Static list shared by every scene's traversal; it is filled and emptied with
                    // no yield in between, so traversals of different scenes never see each
                    // other's entries.
                    s_onyxBehaviorComponents.Clear();
                    currentActiveObjectRoot.GetComponents<OnyxBehavior>(s_onyxBehaviorComponents);
                    for (int i = 0; i < s_onyxBehaviorComponents.Count; ++i)
                    {
                        // Disabled behaviors are skipped even when their object is active.
                        if (s_onyxBehaviorComponents[i].enabled)
                        {
                            activeBehaviorsToProcess.Add(s_onyxBehaviorComponents[i]);
                        }
                    }
                    s_onyxBehaviorComponents.Clear();

                    yield return null;

                    // Inactive children and their subtrees are not visited, except in a zone
                    // scene, where an inactive child that the zone manager reports as a zone root
                    // is still queued so its behaviors get defaults.
                    for (int i = 0; i < currentActiveObjectRoot.transform.childCount; ++i)
                    {
                        Transform t = currentActiveObjectRoot.transform.GetChild(i);
                        if (t && t.gameObject.activeSelf)
                        {
                            activeObjectsToProcess.Enqueue(t.gameObject);
                        }
                        else if (SceneRoot.Type == RootObjectContainer.ContainerType.Zone
                            && t && SingletonBehavior<ZoneManager>.Instance && SingletonBehavior<ZoneManager>.Instance.IsZoneRoot(t.gameObject))
                        {
                            activeObjectsToProcess.Enqueue(t.gameObject);
                        }
                    }

                    currentActiveObjectRoot = null;
                    if (activeObjectsToProcess.Count > 0)
                    {
                        currentActiveObjectRoot = activeObjectsToProcess.Dequeue();
                    }
                }

                // Sorting after collection orders the whole scene by script execution order, not
                // each object separately.
                activeBehaviorsToProcess.Sort(ScriptExecutionOrder.Instance);

                for (int i = 0; i < activeBehaviorsToProcess.Count; i++)
                {
                    activeBehaviorsToProcess[i].EnsureDefaultValuesSet();
                    RegisterInitializedOnyxBehavior(activeBehaviorsToProcess[i]);

                    yield return null;
                }

                m_objectNameBeingProcessed = string.Empty;
            }

            /// <summary>
            /// The last argument is true only for local-scene and UI roots while a loaded save is
            /// being played; zone roots always pass false.
            /// </summary>
            private IEnumerator RestorePersistenceDataRoutine()
            {
                return SaveLoadManager.RestorePersistenceData(SceneMapData.SceneName, SceneRoot, (SceneRoot.Type == RootObjectContainer.ContainerType.LocalScene || SceneRoot.Type == RootObjectContainer.ContainerType.UI) && GameState.LoadedGame);
            }

            /// <summary>
            /// Follows the same two passes as the default-value routine, but runs each behavior's
            /// preactivation enumerator inline and re-yields its values, so one behavior can spread
            /// its work over several frames. It does not register behaviors, and it tolerates
            /// objects destroyed while it yields.
            /// </summary>
            public IEnumerator PreActivateOnyxBehaviorRoutine()
            {
                Queue<GameObject> activeObjectsToProcess = new Queue<GameObject>();
                List<OnyxBehavior> activeBehaviorsToProcess = new List<OnyxBehavior>();
                GameObject currentActiveObjectRoot = SceneRoot.gameObject;
                IEnumerator preactivateRoutine = null;

                List<System.Type> earlyInitializationComponentTypes = SceneLoadManager.Instance.m_earlyInitializationComponentTypes;
                for (int i = 0; i < earlyInitializationComponentTypes.Count; i++)
                {
                    Type type = earlyInitializationComponentTypes[i];
                    Component[] onyxBehaviors = SceneRoot.GetComponentsInChildren(type, true);

                    for (int b = 0; onyxBehaviors != null && b < onyxBehaviors.Length; b++)
                    {
                        OnyxBehavior onyxBehavior = onyxBehaviors[b] as OnyxBehavior;
                        if (onyxBehavior)
                        {
                            // A behavior may return null when it has nothing to preactivate.
                            preactivateRoutine = onyxBehavior.PreactivateAllRoutine();
                            if (preactivateRoutine != null)
                            {
                                while (preactivateRoutine.MoveNext())
                                {
                                    yield return preactivateRoutine.Current;
                                }
                            }
                        }
                    }
                }
                preactivateRoutine = null;

                while (currentActiveObjectRoot != null)
                {
                    if (s_showDebugInfo)
                    {
                        m_objectNameBeingProcessed = currentActiveObjectRoot.name;
                    }
                    s_onyxBehaviorComponents.Clear();
                    currentActiveObjectRoot.GetComponents<OnyxBehavior>(s_onyxBehaviorComponents);
                    for (int i = 0; i < s_onyxBehaviorComponents.Count; ++i)
                    {
                        if (s_onyxBehaviorComponents[i].enabled)
                        {
                            activeBehaviorsToProcess.Add(s_onyxBehaviorComponents[i]);
                        }
                    }
                    s_onyxBehaviorComponents.Clear();

                    yield return null;

                    // The object may have been destroyed during the yield above, so its children
                    // are read only if it still exists.
                    if (currentActiveObjectRoot)
                    {
                        for (int i = 0; i < currentActiveObjectRoot.transform.childCount; ++i)
                        {
                            Transform t = currentActiveObjectRoot.transform.GetChild(i);
                            if (t && t.gameObject.activeSelf)
                            {
                                activeObjectsToProcess.Enqueue(t.gameObject);
                            }
                            else if (SceneRoot.Type == RootObjectContainer.ContainerType.Zone
                                && t && SingletonBehavior<ZoneManager>.Instance && SingletonBehavior<ZoneManager>.Instance.IsZoneRoot(t.gameObject))
                            {
                                activeObjectsToProcess.Enqueue(t.gameObject);
                            }
                        }
                    }

                    currentActiveObjectRoot = null;
                    // Dequeued objects destroyed in the meantime compare equal to null and are
                    // passed over until a live one or an empty queue is reached.
                    while (activeObjectsToProcess.Count > 0 && currentActiveObjectRoot == null)
                    {
                        currentActiveObjectRoot = activeObjectsToProcess.Dequeue();
                    }
                }

                activeBehaviorsToProcess.Sort(ScriptExecutionOrder.Instance);

                for (int i = 0; i < activeBehaviorsToProcess.Count; i++)
                {
                    OnyxBehavior behaviorToPreactivate = activeBehaviorsToProcess[i];
                    // Skips behaviors destroyed since they were collected; each preactivated
                    // behavior costs at least one more frame.
                    if (behaviorToPreactivate)
                    {
                        preactivateRoutine = behaviorToPreactivate.PreactivateAllRoutine();
                        if (preactivateRoutine != null)
                        {
                            while (preactivateRoutine.MoveNext())
                            {
                                yield return preactivateRoutine.Current;
                            }
                        }

                        yield return null;
                    }
                }

                m_objectNameBeingProcessed = string.Empty;
            }

            private float GetTimerValueInMilliseconds(Stopwatch stopwatch)
            {
                return (float)stopwatch.Elapsed.TotalMilliseconds;
            }

            /// <summary>
            /// Starts the stopwatch on first use, then returns true once the elapsed time reaches
            /// the budget, counting a yielded frame and restarting the timer. The stopwatch is
            /// never paused, so time spent outside these checks, whole frames included, counts too.
            /// Example: with a 10 ms budget and 3 ms steps, the check after the fourth step sees 12
            /// ms and returns true.
            /// </summary>
            private bool ShouldYieldOnMaxTimePerFrameUsed()
            {
                if (!m_loadingStopwatch.IsRunning)
                {
                    m_loadingStopwatch.Start();
                }

                // See if its time to yield yet
                if (GetTimerValueInMilliseconds(m_loadingStopwatch) >= SceneLoadManager.MaxLoadMillisecondsPerFrame)
                {
                    NumberOfFramesYieldedDuringLoad++;
                    m_loadingStopwatch.Reset();
                    m_loadingStopwatch.Start();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Toggled by ToggleDebugInfo; while on, Update shows the debug string every frame and the
        /// traversals record the object they are processing.
        /// </summary>
        private static bool s_showDebugInfo = false;

        /// <summary>
        /// Raised by SignalScenesFullyPreactivated once the target scene and its zone are ready,
        /// before either is activated.
        /// </summary>
        public OnyxEvent OnScenesPreactivated = new OnyxEvent();

        /// <summary>
        /// Scratch list reused by every traversal so that no list is allocated per object.
        /// </summary>
        private static List<OnyxBehavior> s_onyxBehaviorComponents = new List<OnyxBehavior>(32);

        private static SceneLoadManager s_instance;
        /// <summary>
        /// Every operation started by LoadSceneAsync; Update removes finished or null ones, and
        /// IsAsyncSceneLoadActive is true while any remain.
        /// </summary>
        private static List<AsyncOperation> s_asyncSceneLoads = new List<AsyncOperation>();
        /// <summary>
        /// Applied to Application.backgroundLoadingPriority for the length of a switch.
        /// </summary>
        private static ThreadPriority s_sceneLoadLoadingThreadPriority = ThreadPriority.High;
        /// <summary>
        /// Restored by ClearAsyncCoroutine; Start replaces it with the application's value at that
        /// moment.
        /// </summary>
        private static ThreadPriority s_defaultLoadingThreadPriority = ThreadPriority.BelowNormal;
        private static SceneStreamingMode s_sceneStreamingMode = SceneStreamingMode.LeaveVisitedScenesInMemory;
        /// <summary>
        /// LoadScene rewrites this on every call; it is true only for a single-mode load of
        /// mainmenu, in any letter case.
        /// </summary>
        public static bool HardLoadingToMainMenu = false;

        /// <summary>
        /// Returns the cached instance, searching the loaded objects on every call while the cache
        /// is empty; Start overwrites the cache with itself.
        /// </summary>
        public static SceneLoadManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = ResourceManager.FindObjectOfType<SceneLoadManager>();
                }

                return s_instance;
            }
        }

        public static SceneStreamingMode EnableSceneStreaming
        {
            get { return s_sceneStreamingMode; }
            set { s_sceneStreamingMode = value; }
        }

        /// <summary>
        /// Every scene the manager knows about, loaded or only queued; additive layers created
        /// through GetOrCreateLoadedScene are listed here as well.
        /// </summary>
        private List<LoadedScene> m_loadedScenes = new List<LoadedScene>();
        /// <summary>
        /// Assign through ActiveScene so Unity's active scene follows it.
        /// </summary>
        private LoadedScene m_activeScene;
        /// <summary>
        /// Non-null while a switch coroutine runs; it blocks a second switch and makes
        /// IsAnySceneLoading true.
        /// </summary>
        private IEnumerator m_asyncLoadAndSwitchToSceneCoroutine = null;
        /// <summary>
        /// Zone map of the last switch target, or null when that map has no zone.
        /// </summary>
        private GameData.MapGameData m_activeZone = null;
        /// <summary>
        /// Polled by every scene load routine; set by HaltSceneStreaming.
        /// </summary>
        private bool m_haltSceneStreaming = false;

        /// <summary>
        /// Types whose behaviors, inactive ones included, get defaults and preactivation before all
        /// others, in this list order.
        /// </summary>
        public List<Type> m_earlyInitializationComponentTypes = new List<Type> { typeof(PartySpawner), typeof(InstanceID), typeof(ZoneManager) };

        public static bool IsAsyncSceneLoadActive
        {
            get
            {
                return s_asyncSceneLoads.Count > 0;
            }
        }

        /// <summary>
        /// During play the budget is 10 minus Time.deltaTime, but never below 1.5; behind the load
        /// screen it is 100. Example: with deltaTime 0.0167 the budget is about 9.98 ms.
        /// </summary>
        private static float MaxLoadMillisecondsPerFrame
        {
            get
            {
                return !GameState.IsLoading ? Mathf.Max(1.5f, 10f - Time.deltaTime) : 100f; // unless the load screen is masking all the processing, in which case, max out the process time. This speeds up the overall time it takes to load a new scene, at the expense of a few frame spikes.
            }
        }

        public static ThreadPriority BackgroundLoadingPriority
        {
            get
            {
                return SceneLoadManager.s_sceneLoadLoadingThreadPriority;
            }
            set
            {
                SceneLoadManager.s_sceneLoadLoadingThreadPriority = value;
            }
        }


        /// <summary>
        /// Setting a scene with a valid Unity scene also makes it Unity's active scene; null or an
        /// invalid scene leaves Unity's active scene unchanged.
        /// </summary>
        private LoadedScene ActiveScene
        {
            get { return m_activeScene; }
            set
            {
                m_activeScene = value;

                if (m_activeScene != null && m_activeScene.UnityScene.IsValid())
                {
                    SceneManager.SetActiveScene(m_activeScene.UnityScene);
                }
            }
        }

        /// <summary>
        /// Captures the default loading priority before any switch changes it, then adopts the
        /// already open scenes right away instead of waiting for Update.
        /// </summary>
        private void Start()
        {
            s_instance = this;
            s_defaultLoadingThreadPriority = Application.backgroundLoadingPriority;
            ProcessSceneLoadStarting();
        }

        /// <summary>
        /// Each frame this may start the next background load, refreshes the debug text and prunes
        /// finished async operations, walking backwards so RemoveAt does not shift entries still to
        /// be checked.
        /// </summary>
        private void Update()
        {
            ProcessSceneLoadStarting();

            if (s_showDebugInfo && UIDebug.Instance)
            {
                UIDebug.Instance.SetText("SceneLoadDebug", GetSceneLoadDebugString(), Color.green);
            }

            for (int i = s_asyncSceneLoads.Count - 1; i >= 0; i--)
            {
                if (s_asyncSceneLoads[i] == null || s_asyncSceneLoads[i].isDone)
                    s_asyncSceneLoads.RemoveAt(i);
            }
        }

        private void OnDestroy()
        {
            if (s_instance == this)
                s_instance = null;
        }

        /// <summary>
        /// Turning it off removes the on-screen text; turning it on leaves adding the text to
        /// Update.
        /// </summary>
        public void ToggleDebugInfo()
        {
            s_showDebugInfo = !s_showDebugInfo;

            if (!s_showDebugInfo)
            {
                UIDebug.Instance.RemoveText("SceneLoadDebug");
            }
        }

        /// <summary>
        /// Holds or releases every scene load at its next halt check; the switch routine itself
        /// keeps running and waits on those loads.
        /// </summary>
        public void HaltSceneStreaming(bool halt)
        {
            m_haltSceneStreaming = halt;
        }

        public string GetSceneLoadDebugString()
        {
            string debugString = "-- Scene Load Debug --\n";

            if (ActiveScene != null)
            {
                if (ActiveScene.SceneMapData != null)
                {
                    debugString += "ActiveScene = " + ActiveScene.SceneMapData.SceneName + "\n\n";
                }
                else
                {
                    debugString += "ActiveScene = " + ActiveScene.ToString() + "\n\n";
                }
            }
            else
            {
                debugString += "ActiveScene = Null\n\n";
            }

            debugString += "Scene Load Frame Time: " + MaxLoadMillisecondsPerFrame + "\n\n";

            debugString += "Scene Load States:\n";
            for (int i = 0; i < m_loadedScenes.Count; i++)
            {
                debugString += m_loadedScenes[i].GetDebugString() + "\n";
            }

            return debugString;
        }

        /// <summary>
        /// Starts a delete coroutine for every scene and drops each record at once, so the list is
        /// empty before the unloads finish. The next Update with no switch running then finds an
        /// empty list and adopts the open containers again.
        /// </summary>
        public void ResetGameState()
        {
            for (int i = m_loadedScenes.Count - 1; i >= 0; i--)
            {
                Instance.StartCoroutine(m_loadedScenes[i].DeleteSceneRoutine());

                m_loadedScenes.RemoveAt(i);
            }

            ActiveScene = null;
        }

        /// <summary>
        /// Loads synchronously through Unity. Any running switch is cancelled first; a non-additive
        /// load also stops every scene's load and forgets all records, because Unity replaces every
        /// open scene.
        /// </summary>
        public void LoadScene(string sceneName, SceneLoadMode sceneLoadMode)
        {
            if (m_asyncLoadAndSwitchToSceneCoroutine != null)
            {
                Instance.StopCoroutine(m_asyncLoadAndSwitchToSceneCoroutine);
                ClearAsyncCoroutine();
            }

            if (sceneLoadMode == SceneLoadMode.NonAdditive)
            {
                for (int i = 0; i < m_loadedScenes.Count; i++)
                {
                    m_loadedScenes[i].StopSceneLoadProcess();
                }
                m_loadedScenes.Clear();
                ActiveScene = null;
            }

            // IsAnySceneLoading keeps reporting true while this is set.
            HardLoadingToMainMenu = sceneLoadMode == SceneLoadMode.NonAdditive && sceneName.ToLowerInvariant() == "mainmenu";
            SceneManager.LoadScene(sceneName, sceneLoadMode == SceneLoadMode.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        /// <summary>
        /// Every async load goes through here so IsAsyncSceneLoadActive can see it until Update
        /// prunes it.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, SceneLoadMode sceneLoadMode)
        {
            var asyncOperation = SceneManager.LoadSceneAsync(sceneName, sceneLoadMode == SceneLoadMode.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            s_asyncSceneLoads.Add(asyncOperation);
            return asyncOperation;
        }

        public string GetActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Prefers the active record's map type. Otherwise it parses Unity's active scene name as a
        /// MapType only when the name matches a member exactly, since IsDefined is case-sensitive,
        /// and falls back to None.
        /// </summary>
        public GameData.MapType GetActiveSceneType()
        {
            LoadedScene loadedScene = ActiveScene;
            if (loadedScene != null)
            {
                GameData.MapGameData mapData = loadedScene.SceneMapData;
                if (mapData != null)
                {
                    return mapData.MapType;
                }
            }

            string activeSceneName = SceneManager.GetActiveScene().name;
            if (!string.IsNullOrEmpty(activeSceneName) && Enum.IsDefined(typeof(GameData.MapType), activeSceneName))
            {
                return (GameData.MapType)Enum.Parse(typeof(GameData.MapType), activeSceneName, true);
            }

            return GameData.MapType.None;
        }

        public GameData.MapType GetActiveZoneType()
        {
            if (!DataObject.IsNullOrEmpty(m_activeZone))
            {
                return m_activeZone.MapType;
            }
            return GameData.MapType.None;
        }

        /// <summary>
        /// Only one switch runs at a time: a second call while one is running only logs an
        /// on-screen warning and returns.
        /// </summary>
        public void AsyncLoadAndSwitchToScene(GameData.MapGameData mapData, bool forceUnloadAllScenes = false)
        {
            if (m_asyncLoadAndSwitchToSceneCoroutine != null)
            {
				UIDebug.LogOnScreenWarning("Already Async loading and switching to scene: " + mapData.GetDisplayName() + ". Do not call this twice!", UIDebug.Department.Programming, 10);
                return;
            }

            // Run the coroutine
            m_asyncLoadAndSwitchToSceneCoroutine = LoadAndSwitchToSceneWhenReadyRoutine(mapData, forceUnloadAllScenes);
            Instance.StartCoroutine(m_asyncLoadAndSwitchToSceneCoroutine);
        }

        /// <summary>
        /// Matches by scene name and answers for the first matching record only; a map with no
        /// record reads as not loaded.
        /// </summary>
        public bool IsSceneLoaded(GameData.MapGameData mapData)
        {
            for (int i = 0; i < m_loadedScenes.Count; i++)
            {
                if (m_loadedScenes[i].SceneMapData != null && m_loadedScenes[i].SceneMapData.SceneName == mapData.SceneName)
                {
                    return m_loadedScenes[i].IsLoaded();
                }
            }
            return false;
        }

        /// <summary>
        /// Same first-match-by-name lookup as IsSceneLoaded; a map with no record reads as not
        /// loading.
        /// </summary>
        public bool IsSceneLoading(GameData.MapGameData mapData)
        {
            for (int i = 0; i < m_loadedScenes.Count; i++)
            {
                if (m_loadedScenes[i].SceneMapData != null && m_loadedScenes[i].SceneMapData.SceneName == mapData.SceneName)
                {
                    return m_loadedScenes[i].IsLoading();
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the map's zone map and reports whether its record is fully loaded, layers
        /// included. It returns false when the map has no zone, the zone map is empty or no record
        /// exists, and compares map data with == rather than by scene name.
        /// </summary>
        public bool IsZoneForMapLoaded(GameData.MapGameData mapData)
        {
            GameData.MapGameData zoneMap = null;
            GameData.ZoneGameData zonedata = ZoneManager.GetZoneDataForMap(mapData);
            if (zonedata != null && !zonedata.ZoneMap.IsEmpty())
            {
                zoneMap = zonedata.ZoneMap;
            }

            if (zoneMap == null)
            {
                return false;
            }

            for (int i = 0; i < m_loadedScenes.Count; i++)
            {
                if (m_loadedScenes[i].SceneMapData != null && m_loadedScenes[i].SceneMapData == zoneMap)
                {
                    return m_loadedScenes[i].IsLoaded();
                }
            }
            return false;
        }

        /// <summary>
        /// Initializes only the object's own behaviors, not its children's, disabled ones included,
        /// in script execution order and one per frame. When a container is given and belongs to a
        /// known scene, each behavior is registered for that scene's teardown.
        /// </summary>
        public IEnumerator SetInitialOnyxBehaviorValuesForGameObjectRoutine(GameObject gameObject, RootObjectContainer rootObjectContainer = null)
        {
            List<OnyxBehavior> onyxBehaviorComponents = new List<OnyxBehavior>();
            gameObject.GetComponents<OnyxBehavior>(onyxBehaviorComponents);
            yield return null;

            //Ensures the proper components get initialized in theorder that they should be initialized in
            onyxBehaviorComponents.Sort(ScriptExecutionOrder.Instance);

            for (int i = 0; i < onyxBehaviorComponents.Count; ++i)
            {
                onyxBehaviorComponents[i].EnsureDefaultValuesSet();

                if (rootObjectContainer != null)
                {
                    LoadedScene scene = GetLoadedSceneForRootObjectContainer(rootObjectContainer);
                    if (scene != null)
                    {
                        scene.RegisterInitializedOnyxBehavior(onyxBehaviorComponents[i]);
                    }
                }
                yield return null;
            }

            onyxBehaviorComponents.Clear();
        }

        /// <summary>
        /// Rebuilds the list from the containers already open, as when play begins in a scene that
        /// was not loaded by a switch. Each record becomes Active or ReadyForActivation according
        /// to whether its root is active in the hierarchy, and an active local-scene container
        /// becomes the active scene. The current scene is then initialized and activated
        /// synchronously.
        /// </summary>
        private void SetupStartingScenes()
        {
            m_loadedScenes.Clear();

            List<RootObjectContainer> containers = RootObjectContainer.GetAllLoadedRootObjectContainers();
            for (int i = 0; i < containers.Count; i++)
            {
                RootObjectContainer container = containers[i];

                if (container)
                {
                    // Containers of the same map resolve to one record, and creating it also
                    // creates records for its layers.
                    var scene = GetOrCreateLoadedScene(WorldMap.GetMapData(container.SceneName));
                    scene.CurrentLoadState = container.gameObject.activeInHierarchy ? SceneLoadState.Active : SceneLoadState.ReadyForActivation;
                    scene.SceneRoot = container;
                    scene.UnityScene = SceneManager.GetSceneByName(container.SceneName);

                    if (scene.HasNativeAssetsScene())
                    {
                        scene.NativeAssetsScene = SceneManager.GetSceneByName(scene.GetNativeAssetsSceneName());
                    }

                    if (container.Type == RootObjectContainer.ContainerType.LocalScene && container.gameObject.activeInHierarchy)
                    {
                        ActiveScene = scene;
                    }
                }
            }

            AddCurrentUnitySceneToLoadedScenesList();
        }

        /// <summary>
        /// Loads the companion scene additively, waits for it as LoadSceneFileRoutine does, and
        /// stores the resulting scene. If starting the load throws, the exception is dropped, only
        /// the ten-frame wait runs, and NativeAssetsScene is left unset.
        /// </summary>
        private IEnumerator LoadNativeAssetsScene(LoadedScene activeScene)
        {
            string nativeAssetsSceneName = activeScene.GetNativeAssetsSceneName();

            AsyncOperation asyncSceneLoadOperation = null;
            try
            {
                asyncSceneLoadOperation = LoadSceneAsync(nativeAssetsSceneName, SceneLoadMode.Additive);
                asyncSceneLoadOperation.allowSceneActivation = true;
            }
            catch { }

            while (asyncSceneLoadOperation != null && asyncSceneLoadOperation.progress != 1f)
            {
                yield return null;
            }

            for (int i = 0; i < 10; i++)
            {
                yield return null;
            }

            if (asyncSceneLoadOperation != null)
            {
                activeScene.NativeAssetsScene = SceneManager.GetSceneByName(activeScene.GetNativeAssetsSceneName());
            }
        }

        /// <summary>
        /// Deactivates the current scene first. For a local scene it then marks level info, runs
        /// enabled checks on the conditional toggles of the scene, its zone and its layers, and
        /// shows the cross-scene root unless the map is a world map. Finally it activates the scene
        /// with its layers and the zone, and queues the new zone's maps for preloading. Throws when
        /// any needed root is missing.
        /// </summary>
        private void ActivateScene(LoadedScene loadedScene, LoadedScene zoneScene)
        {
            if (loadedScene != null)
            {
                if (ActiveScene != null)
                {
                    //Make sure that only one scene is ever active
                    ActiveScene.DeactivateScene();
                }

                if (loadedScene.SceneRoot == null)
                {
                    throw new InvalidOperationException("The SceneRoot for the loaded scene '" + loadedScene.SceneMapData.DebugName + "' is missing.");
                }

                if (loadedScene.SceneRoot.Type == RootObjectContainer.ContainerType.LocalScene)
                {
                    //Mark the level info if it exists
                    LevelInfo levelInfo = loadedScene.SceneRoot.GetComponentInChildren<LevelInfo>(true);

                    if (levelInfo)
                    {
                        levelInfo.MarkAsInstance();
                    }

                    //Run enabled conditions on all conditional toggles
                    ConditionalToggle[] conditionalToggles = loadedScene.SceneRoot.GetComponentsInChildren<ConditionalToggle>(true);
                    for (int i = 0; i < conditionalToggles.Length; i++)
                    {
                        conditionalToggles[i].RunEnabledCheck();
                    }

                    //Do the same for the zone scene
                    if (zoneScene != null)
                    {
                        if (zoneScene.SceneRoot == null)
                        {
                            throw new InvalidOperationException("The SceneRoot for the zone scene '" + zoneScene.SceneMapData.DebugName + "' is missing.");
                        }

                        conditionalToggles = zoneScene.SceneRoot.GetComponentsInChildren<ConditionalToggle>(true);
                        for (int i = 0; i < conditionalToggles.Length; i++)
                        {
                            conditionalToggles[i].RunEnabledCheck();
                        }
                    }

                    for (int loadedSceneIdx = 0; loadedSceneIdx < loadedScene.AdditiveScenes.Count; loadedSceneIdx++)
                    {
                        LoadedScene additiveScene = loadedScene.AdditiveScenes[loadedSceneIdx];

                        if (additiveScene.SceneRoot == null)
                        {
                            throw new InvalidOperationException("The SceneRoot for the additive scene '" + additiveScene.SceneMapData.DebugName + "' is missing.");
                        }

                        conditionalToggles = additiveScene.SceneRoot.GetComponentsInChildren<ConditionalToggle>(true);
                        for (int i = 0; i < conditionalToggles.Length; i++)
                        {
                            conditionalToggles[i].RunEnabledCheck();
                        }
                    }

                    //Setup all cross scene object conditions
                    if (loadedScene == null || DataObject.IsNullOrEmpty(loadedScene.SceneMapData) || !loadedScene.SceneMapData.IsWorldMap())
                    {
                        RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).ActivateRootObject();
                    }
                }

                // The ActiveScene setter switches Unity's active scene before the root is shown.
                ActiveScene = loadedScene;
                ActiveScene.ActivateScene();

                if (zoneScene != null)
                {
                    zoneScene.ActivateScene();
                }

                if (ActiveScene != null)
                {
                    // Queues the new map's zone maps as NotLoaded records, which the streaming in
                    // Update can start later.
                    AddScenesToPreloadToLoadList(ActiveScene.SceneMapData);
                }
            }
        }

        private IEnumerator LoadDesignGlobalObjectsRoutine()
        {
            // The DesignGlobal core scene is always loaded additively before any other scenes, so that
            // behaviors in this scene can act throughout the game.
            AsyncOperation designGlobalLoad = SceneLoadManager.LoadSceneAsync("DesignGlobal", SceneLoadMode.Additive);
            yield return new WaitUntil(() => { return designGlobalLoad.isDone; });
        }

        /// <summary>
        /// Full switch to mapData. It raises loading priority and freezes time, fades the load
        /// screen in, and loads DesignGlobal on the first load. It unloads every scene when forced
        /// or when reloading the current map, otherwise scenes outside the new zone. It then
        /// reloads mods, deactivates the old scene, loads the companion and main scene and then the
        /// zone scene, signals preactivation, fades the screen off and activates. Each synchronous
        /// block catches exceptions, logs them, clears the switch and returns to the main menu.
        /// </summary>
        private IEnumerator LoadAndSwitchToSceneWhenReadyRoutine(GameData.MapGameData mapData, bool forceUnloadAllScenes)
        {
            Application.backgroundLoadingPriority = s_sceneLoadLoadingThreadPriority;

            LoadedScene sceneToActivate = null;
            LoadedScene zoneSceneToActivate = null;
            GameData.ZoneGameData zoneData = null;

            m_activeZone = null;

            // Game time is frozen before anything is torn down.
            Time.timeScale = 0f;
            try
            {
				GameState.Instance.HandleBeginLevelSwitch(mapData);

                // The cross-scene root is hidden for the switch; ActivateScene shows it again for
                // local scenes that are not world maps.
                RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).gameObject.SetActive(false);

                Debug.Log("-- Deactivating Previous Zone");
                if (SingletonBehavior<ZoneManager>.Instance)
                {
                    SingletonBehavior<ZoneManager>.Instance.DeactivateCurrentZoneRoot();
                }

                zoneData = ZoneManager.GetZoneDataForMap(mapData);
                if (zoneData != null && !zoneData.ZoneMap.IsEmpty())
                {
                    m_activeZone = zoneData.ZoneMap;
                }

                // Switching to the map that is already active reloads it from scratch by unloading
                // every scene.
                if (ActiveScene != null && mapData == ActiveScene.SceneMapData)
                {
                    forceUnloadAllScenes = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ClearAsyncCoroutine();
                GameState.ReturnToMainMenuFromError();
                yield break;
            }

            yield return null;

            // Nested routines are stepped by hand and their values re-yielded, so they run inside
            // this coroutine rather than as separate ones.
            IEnumerator FadeLoadScreenRoutine = SingletonBehavior<UILoadingScreen>.Instance.FadeOnLoadScreen(mapData);
            while (FadeLoadScreenRoutine.MoveNext())
            {
                yield return FadeLoadScreenRoutine.Current;
            }

            // DesignGlobal is loaded only on the first scene load, before any map scene.
            if (GameState.IsFirstSceneLoad)
            {
                yield return LoadDesignGlobalObjectsRoutine();
            }

            if (forceUnloadAllScenes)
            {
                Debug.Log("-- Force Unloading Previous Scenes");

                // Walks from the end so RemoveAt does not shift records still to be visited; each
                // delete finishes before the next begins.
                for (int i = m_loadedScenes.Count - 1; i >= 0; i--)
                {
                    IEnumerator unloadRoutine = m_loadedScenes[i].DeleteSceneRoutine();
                    while (unloadRoutine.MoveNext())
                    {
                        yield return unloadRoutine.Current;
                    }
                    m_loadedScenes.RemoveAt(i);
                }
            }

            try
            {
                for (int i = 0; i < m_loadedScenes.Count; i++)
                {
                    // Matches by hash code, and the loop does not stop at a match, so the last
                    // matching record wins.
                    if (m_loadedScenes[i].SceneMapData != null && m_loadedScenes[i].SceneMapData.GetHashCode() == mapData.GetHashCode())
                    {
                        sceneToActivate = m_loadedScenes[i];
                    }
                    if (zoneData != null && m_loadedScenes[i].SceneMapData != null && m_loadedScenes[i].SceneMapData.GetHashCode() == zoneData.ZoneMap.GetHashCode())
                    {
                        zoneSceneToActivate = m_loadedScenes[i];
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ClearAsyncCoroutine();
                GameState.ReturnToMainMenuFromError();
                yield break;
            }

            // Nothing is unloaded when the target is already Active; otherwise scenes outside the
            // target's zone are removed before loading.
            if (sceneToActivate == null || sceneToActivate.CurrentLoadState != SceneLoadState.Active)
            {
                Debug.Log("-- Unloading Scenes Not In Active Zone List");
                IEnumerator removeNonZoneScenesRoutine = RemoveLoadedScenesNotInActiveZoneList(mapData);
                while (removeNonZoneScenesRoutine.MoveNext())
                {
                    yield return removeNonZoneScenesRoutine.Current;
                }
            }

            // Runs after the unloads and before the target record is created.
            IEnumerator dataReloadRoutine = CheckReloadData();
            while (dataReloadRoutine.MoveNext())
            {
                yield return dataReloadRoutine.Current;
            }

            try
            {
                if (ActiveScene != null)
                {
                    Debug.Log("-- Deactivating Previous Scene");
                    ActiveScene.DeactivateScene();
                }

                GameState.Instance.SetActiveScene(mapData.SceneName);

                // Created here, after the unloads, so the new record cannot be removed by them.
                if (sceneToActivate == null)
                {
                    LoadedScene createdScene = new LoadedScene(mapData);
                    m_loadedScenes.Add(createdScene);
                    sceneToActivate = createdScene;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ClearAsyncCoroutine();
                GameState.ReturnToMainMenuFromError();
                yield break;
            }

            Debug.Log("-- Unloading Unused Assets 1");
            // Frees assets left behind by the unloaded scenes before the new scene loads.
            ResourceManager.RemoveNullEntriesFromAssetCache();
            AsyncOperation asyncUnloadOperation = Resources.UnloadUnusedAssets();
            while (!asyncUnloadOperation.isDone)
            {
                yield return null;
            }

            // The companion scene is loaded and waited for before the main scene's load begins.
            if (sceneToActivate.HasNativeAssetsScene())
            {
                Debug.Log("-- Loading NAV scene");
                IEnumerator nativeAssetsSceneLoadRoutine = LoadNativeAssetsScene(sceneToActivate);
                while (nativeAssetsSceneLoadRoutine.MoveNext())
                {
                    yield return nativeAssetsSceneLoadRoutine.Current;
                }
            }

            try
            {
                // A scene already mid-load or ready is not restarted; one already Active ends the
                // switch here.
                if (sceneToActivate.CurrentLoadState == SceneLoadState.NotLoaded)
                {
                    Debug.Log("-- Begin active scene load");
					sceneToActivate.StartSceneLoad(); //Get this scene going. It will take a while...                
                }
                else if (sceneToActivate.CurrentLoadState == SceneLoadState.Active)
                {
                    ClearAsyncCoroutine();
                    yield break;
                }

                // The zone record is created only after the main load has started, and its own
                // load begins only once the main scene is ready.
                if (m_activeZone != null && zoneSceneToActivate == null)
                {
                    LoadedScene createdScene = new LoadedScene(m_activeZone);
                    m_loadedScenes.Add(createdScene);
                    zoneSceneToActivate = createdScene;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ClearAsyncCoroutine();
                GameState.ReturnToMainMenuFromError();
                yield break;
            }

            Debug.Log("-- Wait for scene load complete");
            // Waits, with no time limit, for ReadyForActivation or Active.
            while (sceneToActivate.CurrentLoadState != SceneLoadState.ReadyForActivation && sceneToActivate.CurrentLoadState != SceneLoadState.Active)
            {
                yield return null; // Wait until the game is loaded and set up for activation
            }

            // Load zone after scene...
            if (zoneSceneToActivate != null)
            {
                if (zoneSceneToActivate.CurrentLoadState == SceneLoadState.NotLoaded)
                {
                    Debug.Log("-- Begin zone scene load");
                    zoneSceneToActivate.StartSceneLoad(); //Get this scene going. It will take a while...
                }

                Debug.Log("-- Wait for zone scene load complete");
                while (zoneSceneToActivate.CurrentLoadState != SceneLoadState.ReadyForActivation && zoneSceneToActivate.CurrentLoadState != SceneLoadState.Active)
                {
                    yield return null; // Wait until the game is loaded and set up for activation
                }
            }

            Debug.Log("-- Signal Scenes Fully Preactivated");
            // Raised while the target is still hidden under the load screen.
            SignalScenesFullyPreactivated(sceneToActivate);

            //Allow the scenes to complete their preactivation and event registering to prevent activating scene issues
            yield return null;

            Debug.Log("-- Unload Unused Assets 2");
            ResourceManager.RemoveNullEntriesFromAssetCache();
            asyncUnloadOperation = Resources.UnloadUnusedAssets();
            while (!asyncUnloadOperation.isDone)
            {
                yield return null;
            }

            Debug.Log("-- Begin Loading screen unfade");
            yield return null;

            // The load screen is faded off before the scenes are activated, with time still
            // frozen.
            IEnumerator FadeOffLoadScreenRoutine = SingletonBehavior<UILoadingScreen>.Instance.FadeOffLoadScreen();
            while (FadeOffLoadScreenRoutine.MoveNext())
            {
                yield return FadeOffLoadScreenRoutine.Current;
            }

            yield return null;

            try
            {
                if (SingletonBehavior<ZoneManager>.Instance)
                {
                    // ZoneManager learns the new map before ActivateScene runs the conditional
                    // toggles.
                    SingletonBehavior<ZoneManager>.Instance.SetActiveMap(mapData.MapType);
                }

                Debug.Log("-- Activate Scenes");
                ActivateScene(sceneToActivate, zoneSceneToActivate);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ClearAsyncCoroutine();
                GameState.ReturnToMainMenuFromError();
                yield break;
            }

            Debug.Log("-- Finalize Level Load");
            IEnumerator finalizeLevelLoadRoutine = GameFinalizeLevelLoad();
            while (finalizeLevelLoadRoutine.MoveNext())
            {
                yield return finalizeLevelLoadRoutine.Current;
            }

            // Reached only on success; every failure path clears the switch earlier.
            ClearAsyncCoroutine();
        }

        /// <summary>
        /// Mods are switched off when any enabled challenge disables them, then the mod reload
        /// routine is stepped. It yields only when a step returns a value or took at least 100 ms,
        /// since the timer restarts after every step. Example: three null steps of 40 ms each run
        /// in one frame, while a single 120 ms step yields.
        /// </summary>
        private IEnumerator CheckReloadData()
        {
            ModManager.Enabled = !GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.DisablesModsPredicate);

            IEnumerator modReloadEnumerator = ModManager.CheckReloadModsRoutine();
            Stopwatch modReloadTimer = new Stopwatch();

            while (modReloadEnumerator.MoveNext())
            {
                if (modReloadEnumerator.Current != null || modReloadTimer.ElapsedMilliseconds >= 100)
                {
                    yield return modReloadEnumerator.Current;
                }

                modReloadTimer.Reset();
                modReloadTimer.Start();
            }
        }

        /// <summary>
        /// Marks the switch as finished and restores the default background priority; it does not
        /// stop the coroutine.
        /// </summary>
        private void ClearAsyncCoroutine()
        {
            m_asyncLoadAndSwitchToSceneCoroutine = null;
            Application.backgroundLoadingPriority = s_defaultLoadingThreadPriority;
        }

        /// <summary>
        /// Requires SceneRoot. Level info and the stream tile manager are found even when inactive
        /// and marked before listeners are told.
        /// </summary>
        private void SignalScenesFullyPreactivated(LoadedScene sceneToActivate)
        {
            // Mark the level info if it exists
            LevelInfo levelInfo = sceneToActivate.SceneRoot.GetComponentInChildren<LevelInfo>(true);

            if (levelInfo)
            {
                levelInfo.MarkAsInstance();
            }

            // Mark the stream tile manager if it exists
            StreamTileManager streamTileManager = sceneToActivate.SceneRoot.GetComponentInChildren<StreamTileManager>(true);

            if (streamTileManager)
            {
                streamTileManager.MarkAsInstance();
            }

            OnScenesPreactivated.Trigger();
        }

        /// <summary>
        /// Adds records for the map, for its zone's maps unless streaming is disabled, and for the
        /// zone map, skipping any candidate whose hash matches an existing record. A map listed
        /// twice is added once, because each new record is already in the list when later
        /// candidates are checked. Records start NotLoaded, and only the streaming in Update starts
        /// them. Example: a map in a three-map zone gives five candidates, and those already known
        /// are skipped.
        /// </summary>
        public void AddScenesToPreloadToLoadList(GameData.MapGameData mapData)
        {
            if (mapData == null)
                return;

            List<GameData.MapGameData> scenesToLoad = new List<GameData.MapGameData>();
            scenesToLoad.Add(mapData);

            GameData.ZoneGameData zoneData = ZoneManager.GetZoneDataForMap(mapData);
            if (zoneData != null)
            {
                if (EnableSceneStreaming != SceneStreamingMode.Disabled)
                {
                    scenesToLoad.AddRange(zoneData.MapsInZone);
                }

                scenesToLoad.Add(zoneData.ZoneMap);
            }

            for (int i = 0; i < scenesToLoad.Count; i++)
            {
                bool found = false;
                GameData.MapGameData sceneToLoad = scenesToLoad[i];

                for (int j = 0; j < m_loadedScenes.Count; j++)
                {
                    try
                    {
                        // A record without map data throws here; the exception is logged and the
                        // comparison moves on to the next record.
                        if (m_loadedScenes[j].SceneMapData.GetHashCode() == sceneToLoad.GetHashCode())
                        {
                            found = true;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }

                if (!found)
                {
                    var newAdditiveScene = new LoadedScene(sceneToLoad);
                    m_loadedScenes.Add(newAdditiveScene);
                }
            }
        }

        /// <summary>
        /// Compares with ==, so a null map matches the first record without map data. A new
        /// record's constructor runs before the record is added, so its layers are created and
        /// listed ahead of it.
        /// </summary>
        public LoadedScene GetOrCreateLoadedScene(GameData.MapGameData mapData)
        {
            foreach (var loadedScene in m_loadedScenes)
            {
                if (loadedScene.SceneMapData == mapData)
                    return loadedScene;
            }

            var newLoadedScene = new LoadedScene(mapData);
            m_loadedScenes.Add(newLoadedScene);
            return newLoadedScene;
        }

        /// <summary>
        /// Deletes every record the new map does not keep. Records of the same map type are kept,
        /// and when the map has a zone, so are the zone map and, unless streaming is disabled, the
        /// zone's maps and the layers they list directly. Records without map data are always
        /// deleted, and a null newScene removes nothing.
        /// </summary>
        private IEnumerator RemoveLoadedScenesNotInActiveZoneList(GameData.MapGameData newScene)
        {
            if (newScene != null)
            {
                // Walks from the end so RemoveAt does not shift records still to be visited.
                for (int i = m_loadedScenes.Count - 1; i >= 0; i--)
                {
                    LoadedScene loadedScene = m_loadedScenes[i];

                    bool mapFoundInLoadList = loadedScene.SceneMapData != null && loadedScene.SceneMapData.MapType == newScene.MapType;

                    GameData.ZoneGameData newZoneData = ZoneManager.GetZoneDataForMap(newScene);

                    //Make specific exception for zone play. Check for all zone maps, allowing it to remain around
                    if (newZoneData != null)
                    {
                        if (EnableSceneStreaming != SceneStreamingMode.Disabled)
                        {
                            for (int j = 0; j < newZoneData.MapsInZone.Count && !mapFoundInLoadList; j++)
                            {
                                GameData.MapGameData newMapData = newZoneData.MapsInZone[j];

                                if (loadedScene.SceneMapData != null)
                                {
                                    if (loadedScene.SceneMapData.MapType == newMapData.MapType || newMapData.AdditiveSceneLayers.Contains(loadedScene.SceneMapData))
                                    {
                                        mapFoundInLoadList = true;
                                    }
                                }
                            }
                        }

                        if (loadedScene.SceneMapData != null && loadedScene.SceneMapData.MapType == newZoneData.ZoneMap.MapType)
                        {
                            mapFoundInLoadList = true;
                        }
                    }

                    if (!mapFoundInLoadList)
                    {
                        IEnumerator unloadRoutine = loadedScene.DeleteSceneRoutine();
                        while (unloadRoutine.MoveNext())
                        {
                            yield return unloadRoutine.Current;
                        }
                        m_loadedScenes.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// For the scene open at startup, this finds its record by root and runs default-value
        /// initialization and preactivation for it and the zone synchronously. It then signals,
        /// activates and finalizes as a switch would, with no load screen and no time freeze.
        /// </summary>
        private void AddCurrentUnitySceneToLoadedScenesList()
        {
            RootObjectContainer rootObject = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);

            if (rootObject)
            {
                GameState.IsLoading = true; //This will clear the game on the first return from the main menu. This must be done since there is modifications made between the editor and a build.

                LoadedScene activeScene = null;
                for (int i = 0; i < m_loadedScenes.Count; i++)
                {
                    if (m_loadedScenes[i].SceneRoot == rootObject)
                    {
                        activeScene = m_loadedScenes[i];
                        break;
                    }
                }

                if (activeScene != null)
                {
                    if (activeScene.UnityScene.IsValid())
                    {
                        GameState.Instance.SetActiveScene(activeScene.UnityScene.name);
                    }

                    RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).gameObject.SetActive(false);

                    IEnumerator routine = activeScene.InitializeOnyxBehaviorDefaultValuesRoutine();
                    // Drained in a plain loop, so yielded waits are ignored and the whole pass
                    // runs within this frame.
                    while (routine.MoveNext()) { }

                    LoadedScene zoneScene = GetCurrentLoadedZoneScene();
                    if (zoneScene != null)
                    {
                        routine = zoneScene.InitializeOnyxBehaviorDefaultValuesRoutine();
                        while (routine.MoveNext()) { }
                    }

                    routine = activeScene.PreActivateOnyxBehaviorRoutine();
                    while (routine.MoveNext()) { }
                    if (zoneScene != null)
                    {
                        routine = zoneScene.PreActivateOnyxBehaviorRoutine();
                        while (routine.MoveNext()) { }
                    }

                    SignalScenesFullyPreactivated(activeScene);
                    ActivateScene(activeScene, GetCurrentLoadedZoneScene());
                    StartCoroutine(GameFinalizeLevelLoad());
                }
            }
        }

        /// <summary>
        /// Calls FinalizeLevelLoad one frame after activation.
        /// </summary>
        private IEnumerator GameFinalizeLevelLoad()
        {
            yield return null;
            GameState.Instance.FinalizeLevelLoad();
        }

        /// <summary>
        /// Returns the first record whose root is a zone container; records without a root, such as
        /// ones not yet loaded, are skipped.
        /// </summary>
        private LoadedScene GetCurrentLoadedZoneScene()
        {
            for (int i = 0; i < m_loadedScenes.Count; i++)
            {
                if (m_loadedScenes[i].SceneRoot != null && m_loadedScenes[i].SceneRoot.Type == RootObjectContainer.ContainerType.Zone)
                {
                    return m_loadedScenes[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by container reference; returns null for containers outside every known scene.
        /// </summary>
        private LoadedScene GetLoadedSceneForRootObjectContainer(RootObjectContainer rootObjectContainer)
        {
            for (int i = 0; i < m_loadedScenes.Count; i++)
            {
                if (m_loadedScenes[i].SceneRoot == rootObjectContainer)
                {
                    return m_loadedScenes[i];
                }
            }

            return null;
        }

        public bool IsSwitchingScenes()
        {
            return m_asyncLoadAndSwitchToSceneCoroutine != null;
        }

        /// <summary>
        /// True while a switch runs or any record, with its layers, is mid-load.
        /// </summary>
        public bool IsAnySceneLoading()
        {
            if (m_asyncLoadAndSwitchToSceneCoroutine != null)
            {
                return true;
            }

            for (int i = 0; i < m_loadedScenes.Count; i++)
            {
                if (m_loadedScenes[i].IsLoading())
                {
                    return true;
                }
            }

            // HardLoadingToMainMenu is set to true when we are about to do a single mode scene load to the
            // main menu. A single mode scene load is allowed to run async during the frame, so code calling
            // IsAnySceneLoading() during the same frame must still be told that a load is in progress, or it
            // may think this is the first scene ever loaded and try to load the scene again.
            if (HardLoadingToMainMenu)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only when nothing is loading. An empty list means first use or a reset, so the open
        /// scenes are adopted. Otherwise, in StreamInAdjacentScenes mode, it starts the first
        /// record that is not fully loaded, one per call, so background loads run one at a time.
        /// </summary>
        private void ProcessSceneLoadStarting()
        {
            if (!IsAnySceneLoading())
            {
                if (m_loadedScenes.Count == 0)
                {
                    SetupStartingScenes();
                }
                else
                {
                    for (int i = 0; i < m_loadedScenes.Count; i++)
                    {
                        if (!m_loadedScenes[i].IsLoaded() && EnableSceneStreaming == SceneStreamingMode.StreamInAdjacentScenes)
                        {
                            m_loadedScenes[i].StartSceneLoad();
                            break;
                        }
                    }
                }
            }
        }
    }
}
