// Stand-in for the engine's UnityEngine.SceneManagement: loading a scene makes an empty scene of that name and raises the scene events.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine.SceneManagement {
public enum LoadSceneMode { Single, Additive }

public struct Scene : IEquatable<Scene> {
  internal int m_Handle;
  internal SceneManager.Data D => SceneManager.Get(m_Handle);
  public int handle => m_Handle;
  public string name { get => D?.name; set { if (D != null) D.name = value; } }
  public string path => D?.path;
  public int buildIndex => D?.buildIndex ?? -1;
  public bool isLoaded => D != null && D.loaded;
  public bool IsValid() => D != null;
  public GameObject[] GetRootGameObjects() { int h = m_Handle; return GameObject.s_all.Where(g => !g.m_destroyed && g.transform.m_parent == null && g.m_scene == h).ToArray(); }
  public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
  public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
  public bool Equals(Scene o) => m_Handle == o.m_Handle;
  public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
  public override int GetHashCode() => m_Handle;
}

/// <summary>Scenes hold no content here: loading one creates an empty scene (built-in index given on its first load), unloading destroys its root objects.</summary>
public static class SceneManager {
  internal sealed class Data { public int handle, buildIndex; public string name, path; public bool loaded = true; }
  static readonly List<Data> s_loaded = new List<Data>();
  static readonly Dictionary<string, int> s_index = new Dictionary<string, int>();
  static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();
  static readonly Data s_ddol = new Data { handle = -1, name = "DontDestroyOnLoad", path = "", buildIndex = -1 };
  static Data s_activeData;
  static int s_next;
  public static event Action<Scene, LoadSceneMode> sceneLoaded;
  public static event Action<Scene> sceneUnloaded;
  public static event Action<Scene, Scene> activeSceneChanged;
  /// <summary>
  /// The stub starts with a scene named Start, with build index 0, already loaded and active; in
  /// Unity the first scene is the one the player was started with.
  /// </summary>
  static SceneManager() { s_activeData = Make("Start"); s_loaded.Add(s_activeData); }
  static Data Make(string name) {
    // Build indices come from the order in which names are first loaded, not from a build list as
    // in Unity.
    if (!s_index.TryGetValue(name, out int bi)) s_index[name] = bi = s_index.Count;
    return new Data { handle = ++s_next, name = name, path = "Assets/" + name + ".unity", buildIndex = bi }; }
  static Scene S(Data d) => new Scene { m_Handle = d?.handle ?? 0 };
  internal static Data Get(int h) => h == s_ddol.handle ? s_ddol : s_loaded.FirstOrDefault(d => d.handle == h);
  internal static Scene s_active => S(s_activeData);
  internal static Scene ByHandle(int h) => new Scene { m_Handle = h };
  internal static void MoveToDontDestroy(GameObject root) => root.m_scene = s_ddol.handle;
  public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go.transform.m_parent == null && Get(scene.handle) != null) go.m_scene = scene.handle; }

  public static int sceneCount => s_loaded.Count;
  public static Scene GetActiveScene() => S(s_activeData);
  public static bool SetActiveScene(Scene scene) {
    var d = Get(scene.handle); if (d == null || d == s_ddol) return false;
    var old = s_activeData; s_activeData = d; if (old != d) activeSceneChanged?.Invoke(S(old), scene); return true; }
  public static Scene GetSceneAt(int index) => S(s_loaded[index]);
  public static Scene GetSceneByName(string name) => S(s_loaded.FirstOrDefault(d => d.name == name || d.path == name));

  static string NameOf(int buildIndex) => s_index.FirstOrDefault(kv => kv.Value == buildIndex).Key ?? "Scene" + buildIndex;
  /// <summary>
  /// Any name loads here as an empty scene, while Unity logs an error and loads nothing for a scene
  /// missing from the build.
  /// </summary>
  public static void LoadScene(string sceneName, LoadSceneMode mode) => s_pending.Add((sceneName, mode, null));
  public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
    var op = new AsyncOperation { m_ready = () => false }; s_pending.Add((sceneName, mode, op)); return op; }
  // Called at the start of each frame: loads the scenes asked for during the last one.
  internal static void ProcessPending() {
    foreach (var p in s_pending.ToArray()) {
      if (p.op != null && !p.op.allowSceneActivation) continue;
      s_pending.Remove(p); Load(p.name, p.mode);
      if (p.op != null) { p.op.m_ready = null; _ = p.op.isDone; } } }
  static void Load(string name, LoadSceneMode mode) {
    if (mode == LoadSceneMode.Single) foreach (var d in s_loaded.ToArray()) Unload(d, true);
    var n = Make(name); s_loaded.Add(n);
    if (mode == LoadSceneMode.Single) { var old = s_activeData; s_activeData = n; Time.m_levelLoadTime = Time.time; activeSceneChanged?.Invoke(S(old), S(n)); }
    sceneLoaded?.Invoke(S(n), mode); }
  static bool Unload(Data d, bool force) {
    if (d == null || (!force && s_loaded.Count <= 1)) return false;
    foreach (var g in S(d).GetRootGameObjects()) PlayerLoop.DestroyNow(g);
    s_loaded.Remove(d); d.loaded = false;
    if (s_activeData == d && s_loaded.Count > 0) { s_activeData = s_loaded[0]; activeSceneChanged?.Invoke(S(d), S(s_activeData)); }
    sceneUnloaded?.Invoke(S(d)); return true; }
  static Data Find(string nameOrPath) => s_loaded.FirstOrDefault(d => d.name == nameOrPath || d.path == nameOrPath);
  static AsyncOperation Op(bool ok) => ok ? new AsyncOperation() : null;
  public static bool UnloadScene(string sceneName) => Unload(Find(sceneName), false);
  public static bool UnloadScene(int sceneBuildIndex) => Unload(s_loaded.FirstOrDefault(d => d.buildIndex == sceneBuildIndex), false);
  public static bool UnloadScene(Scene scene) => Unload(Get(scene.handle) == s_ddol ? null : Get(scene.handle), false);
  /// <summary>
  /// The unload is done before this returns, whereas Unity unloads over later frames.
  /// </summary>
  public static AsyncOperation UnloadSceneAsync(string sceneName) => Op(UnloadScene(sceneName));
  public static AsyncOperation UnloadSceneAsync(Scene scene) => Op(UnloadScene(scene));
}
}
