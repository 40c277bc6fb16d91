// Stand-in for the engine's player loop: component life cycle, frames (OnGUI once a frame), Time, coroutines, Invoke, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
namespace UnityEngine {
/// <summary>The engine's main loop. A host creates GameObjects, adds components (Awake/OnEnable run at once) and calls RunFrame() once per frame.</summary>
public static class PlayerLoop {
  internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
  static readonly List<MonoBehaviour> s_startPending = new List<MonoBehaviour>();
  static readonly List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();
  /// <summary>Set by Application.Quit; the host stops running frames.</summary>
  public static bool quitRequested { get; internal set; }
  public static int exitCode { get; internal set; }
  /// <summary>The project's script execution order (lower runs first, 0 for unlisted types); Start and the Update calls follow it.</summary>
  public static Func<Type, int> executionOrder { get; set; }
  static MonoBehaviour[] Ordered(List<MonoBehaviour> list) {
    var a = list.ToArray(); var f = executionOrder; if (f == null) return a;
    return a.Select((b, i) => (b, i, o: f(b.GetType()))).OrderBy(x => x.o).ThenBy(x => x.i).Select(x => x.b).ToArray(); }

  /// <summary>Runs one frame with the real time elapsed since the last one (or 1/Time.captureFramerate when that is set).</summary>
  public static void RunFrame() => RunFrame(-1f);
  /// <summary>Runs one frame that lasts deltaTime seconds of unscaled time.</summary>
  public static void RunFrame(float deltaTime) {
    SceneManagement.SceneManager.ProcessPending();
    Time.BeginFrame(deltaTime);
    s_behaviours.RemoveAll(b => b.m_destroyed);
    RunStarts();
    for (int n = 0; Time.m_fixedTime + Time.fixedDeltaTime <= Time.m_time + 1e-5f; n++) {
      // Past 51 fixed steps in one frame, the rest of the backlog is dropped. Unity instead bounds
      // the backlog through maximumDeltaTime.
      if (n > 50) { Time.m_fixedTime = Time.m_time; break; }
      Time.m_fixedTime += Time.fixedDeltaTime; Time.inFixedTimeStep = true;
      try { Call("FixedUpdate"); Physics.StepTriggers(); Coroutines.Resume(Coroutines.Phase.Fixed); } finally { Time.inFixedTimeStep = false; } }
    RunStarts();
    Call("Update");
    Invokes.Run();
    Coroutines.Resume(Coroutines.Phase.Update);
    Call("LateUpdate");
    // OnGUI runs once per frame with no GUI event behind it. Unity calls it once per GUI event,
    // such as Layout and Repaint, so often several times a frame.
    Call("OnGUI");
    ProcessDestroys();
    Coroutines.Resume(Coroutines.Phase.EndOfFrame);
    ProcessDestroys();
  }
  /// <summary>Wakes objects built inactive as the engine wakes a loaded scene: every object is made active, then Awake/OnEnable
  /// run for all their components (children included) in script execution order, so each Awake sees the whole scene built.</summary>
  public static void ActivateAsScene(params GameObject[] objects) {
    var comps = new List<Component>();
    void Collect(GameObject g) { if (!g.m_activeSelf) return; comps.AddRange(g.m_components); foreach (var t in g.transform.m_children) Collect(t.m_go); }
    foreach (var g in objects) { g.m_activeSelf = true; }
    foreach (var g in objects) if (g.activeInHierarchy) Collect(g);
    var f = executionOrder ?? (_ => 0);
    foreach (var c in comps.Distinct().Select((c, i) => (c, i)).OrderBy(x => x.c is MonoBehaviour ? f(x.c.GetType()) : int.MinValue).ThenBy(x => x.i).Select(x => x.c).ToArray())
      if (c.m_go.activeInHierarchy) Wake(c); }
  /// <summary>Calls the [RuntimeInitializeOnLoadMethod] static methods of the given assemblies, as the engine does when the game starts.</summary>
  public static void RunInitializeOnLoadMethods(RuntimeInitializeLoadType loadType, params Assembly[] assemblies) {
    foreach (var a in assemblies) foreach (var t in Messages.Types(a)) foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
      var at = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>(); if (at == null || at.loadType != loadType || m.GetParameters().Length != 0) continue;
      try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); } } }

  static void RunStarts() {
    while (s_startPending.Count > 0) {
      var list = Ordered(s_startPending); s_startPending.Clear();
      foreach (var mb in list) if (!mb.m_destroyed && !mb.m_started && mb.m_enabledState) { mb.m_started = true; Messages.Send(mb, "Start"); } } }
  static void Call(string message) {
    foreach (var mb in Ordered(s_behaviours)) {
      if (!mb.m_started || !mb.m_enabledState || mb.m_destroyed) continue;
      var m = Messages.Find(mb.GetType(), message, false); if (m == null || m.GetParameters().Length != 0) continue;
      try { m.Invoke(mb, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException, mb); } } }

  internal static Component Add(GameObject go, Type type) {
    if (go.m_destroyed) return null;
    if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type == typeof(Transform)) { Debug.LogError($"AddComponent: '{type.Name}' can't be added to '{go.name}'."); return null; }
    if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null) return null;
    foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
      foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
        if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform) && go.GetComponent(t) == null) Add(go, t);
    var c = (Component)Activator.CreateInstance(type, true);
    Attach(go, c);
    if (go.activeInHierarchy) Wake(c);
    return c; }
  internal static void Attach(GameObject go, Component c) { c.m_go = go; go.m_components.Add(c); if (c is MonoBehaviour mb) s_behaviours.Add(mb); }

  // Awake (once), then OnEnable when the behaviour is enabled.
  internal static void Wake(Component c) {
    if (c.m_destroyed) return;
    if (!c.m_awoken) { c.m_awoken = true; if (c is MonoBehaviour) Messages.Send(c, "Awake"); if (c.m_destroyed || !c.m_go.activeInHierarchy) return; }
    if (c is Behaviour b && b.m_enabled && !b.m_enabledState) {
      b.m_enabledState = true;
      if (b is MonoBehaviour mb) { Messages.Send(mb, "OnEnable"); if (!mb.m_started) s_startPending.Add(mb); } } }
  static void Sleep(Component c, bool stopRoutines) {
    if (c is Behaviour b && b.m_enabledState) { b.m_enabledState = false; if (b is MonoBehaviour) Messages.Send(b, "OnDisable"); }
    if (stopRoutines && c is MonoBehaviour m) Coroutines.Stop(m, _ => true); }
  internal static void EnabledChanged(Behaviour b) {
    if (b.m_go == null || !b.m_awoken || b.m_destroyed || !b.m_go.activeInHierarchy) return;
    if (b.m_enabled) Wake(b); else Sleep(b, false); }
  internal static void Propagate(GameObject go, bool active) {
    foreach (var c in go.m_components.ToArray()) { if (active) Wake(c); else Sleep(c, true); }
    foreach (var t in go.transform.m_children.ToArray()) if (t.m_go.m_activeSelf && !t.m_destroyed) Propagate(t.m_go, active); }

  internal static void QueueDestroy(Object o, float t) => s_destroyQueue.Add((o, Time.time + t));
  static void ProcessDestroys() {
    for (;;) {
      int i = s_destroyQueue.FindIndex(d => d.time <= Time.time); if (i < 0) return;
      var o = s_destroyQueue[i].obj; s_destroyQueue.RemoveAt(i); DestroyNow(o); } }
  internal static void DestroyNow(Object o) {
    if (o is null || o.m_destroyed) return;
    switch (o) {
      case GameObject go: DestroyTree(go); break;
      case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
      case Component c:
        Sleep(c, true); if (c.m_awoken && c is MonoBehaviour) Messages.Send(c, "OnDestroy");
        Kill(c); c.m_go?.m_components.Remove(c); break;
      case ScriptableObject so: Messages.Send(so, "OnDisable"); Messages.Send(so, "OnDestroy"); so.m_destroyed = true; ScriptableObject.s_all.Remove(so); break;
      default: o.m_destroyed = true; break; } }
  static void Kill(Component c) { c.m_destroyed = true; if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); Invokes.Cancel(mb, null); } }
  static void DestroyTree(GameObject go) {
    var all = new List<GameObject>(); void Collect(GameObject g) { all.Add(g); foreach (var t in g.transform.m_children) Collect(t.m_go); } Collect(go);
    foreach (var g in all) foreach (var c in g.m_components.ToArray()) Sleep(c, true);
    foreach (var g in all) foreach (var c in g.m_components.ToArray()) if (c.m_awoken && !c.m_destroyed && c is MonoBehaviour) Messages.Send(c, "OnDestroy");
    foreach (var g in all) { foreach (var c in g.m_components) Kill(c); g.m_destroyed = true; }
    go.transform.m_parent?.m_children.Remove(go.transform);
    GameObject.s_all.RemoveAll(g => g.m_destroyed); }
}

// Reflection over the engine's messages (Awake, Update, SendMessage targets, ...).
static class Messages {
  static readonly Dictionary<(Type, string, bool), MethodInfo> s_cache = new Dictionary<(Type, string, bool), MethodInfo>();
  static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
  internal static IEnumerable<Type> Types(Assembly a) { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } }
  internal static Type FindType(string name) {
    if (s_types.TryGetValue(name, out var t)) return t;
    foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) foreach (var x in Types(a))
      if ((x.Name == name || x.FullName == name) && typeof(Object).IsAssignableFrom(x)) { t = x; break; }
    return s_types[name] = t; }
  // A method of that name taking no argument (withArg false) or one (withArg true); falls back to the other form.
  internal static MethodInfo Find(Type type, string name, bool withArg) {
    var key = (type, name, withArg);
    if (s_cache.TryGetValue(key, out var r)) return r;
    MethodInfo zero = null, one = null;
    for (var t = type; t != null && t != typeof(object) && (zero == null || one == null); t = t.BaseType)
      foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
        if (m.Name != name || m.IsGenericMethodDefinition) continue; int n = m.GetParameters().Length;
        if (n == 0 && zero == null) zero = m; else if (n == 1 && one == null) one = m; }
    return s_cache[key] = withArg ? one ?? zero : zero ?? one; }
  internal static object Call(Object target, MethodInfo m, object arg) {
    try { var r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
      if (r is IEnumerator e && target is MonoBehaviour mb) Coroutines.Start(mb, e, m.Name); return r; }
    catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); return null; } }
  internal static void Send(Object target, string name) { var m = Find(target.GetType(), name, false); if (m != null && m.GetParameters().Length == 0) Call(target, m, null); }
  internal static bool Deliver(GameObject[] gos, string name, object value) {
    bool any = false;
    foreach (var g in gos) foreach (var c in g.m_components.ToArray()) {
      if (c.m_destroyed || c is not MonoBehaviour) continue;
      var m = Find(c.GetType(), name, value != null); if (m == null) continue; any = true; Call(c, m, value); }
    return any; }
}

// Deep copies for Instantiate: a GameObject with its children and components, their serialized fields remapped to the copies.
static class Cloner {
  const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
  internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 p, Quaternion r)? at) {
    if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
    var srcGo = original as GameObject ?? (original as Component)?.gameObject;
    if (srcGo == null) {
      var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
      copy.NewId(); copy.name = original.name + "(Clone)";
      if (copy is ScriptableObject so) { ScriptableObject.s_all.Add(so); CopyFields(original, copy, new Dictionary<Object, Object>(), 0); }
      return copy; }
    var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
    var root = Tree(srcGo, map); root.name = srcGo.name + "(Clone)";
    foreach (var kv in map.ToArray()) if (kv.Key is Component c && c is not Transform) {
      (c as ISerializationCallbackReceiver)?.OnBeforeSerialize();
      CopyFields(c, kv.Value, map, 0);
      (kv.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize(); }
    var rt = root.transform;
    if (parent) rt.SetParent(parent, worldStays);
    if (at != null) { rt.position = at.Value.p; rt.rotation = at.Value.r; }
    root.SetActive(srcGo.m_activeSelf);
    return map[original]; }
  static GameObject Tree(GameObject src, Dictionary<Object, Object> map) {
    var g = new GameObject(src.name) { m_activeSelf = false, tag = src.tag, layer = src.layer, isStatic = src.isStatic, hideFlags = src.hideFlags };
    var st = src.transform; var gt = g.transform;
    gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
    map[src] = g; map[st] = gt;
    foreach (var c in src.m_components) {
      if (c is Transform || c.m_destroyed) continue;
      var d = (Component)Activator.CreateInstance(c.GetType(), true); PlayerLoop.Attach(g, d);
      if (c is Behaviour b) ((Behaviour)d).m_enabled = b.m_enabled;
      map[c] = d; }
    foreach (var ct in st.m_children) {
      var child = Tree(ct.m_go, map); child.m_activeSelf = ct.m_go.m_activeSelf;
      child.transform.m_parent = gt; gt.m_children.Add(child.transform); }
    return g; }
  static bool Stop(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
  static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
    for (var t = src.GetType(); !Stop(t); t = t.BaseType) {
      bool engine = t.Assembly == typeof(Object).Assembly;
      foreach (var f in t.GetFields(Fields)) {
        if (f.IsInitOnly || f.IsLiteral) continue;
        if (!engine && (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
        f.SetValue(dst, Copy(f.GetValue(src), map, engine, depth)); } } }
  static bool Serializable(Type t) {
    if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return true;
    if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
    // A class of the .NET libraries (BitArray) is not serialized: the copy keeps the value its constructor gave it.
    return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && !(t.IsClass && t.Namespace?.StartsWith("System") == true); }
  static object Copy(object v, Dictionary<Object, Object> map, bool engine, int depth) {
    switch (v) {
      // A null stays null in the copy. Unity's serializer instead gives a null field of a
      // [Serializable] class a new default instance.
      case null: return null;
      case Object o: return map.TryGetValue(o, out var m) ? m : o;
      case string _: return v;
    }
    var t = v.GetType();
    // Past depth 7 a value is shared with the original instead of copied. Unity's serializer has a
    // depth limit of 10.
    if (t.IsPrimitive || t.IsEnum || t == typeof(Guid) || engine || depth > 7) return v;
    if (v is Array a) { var r = Array.CreateInstance(t.GetElementType(), a.Length); for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, false, depth + 1), i); return r; }
    if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { var r = (IList)Activator.CreateInstance(t); foreach (var x in l) r.Add(Copy(x, map, false, depth + 1)); return r; }
    if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
    object n; try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
    CopyFields(v, n, map, depth + 1); return n; }
}

public static class Time {
  static readonly Stopwatch s_clock = Stopwatch.StartNew();
  static double s_offset, s_lastReal;
  internal static float m_time, m_delta, m_fixedTime, m_levelLoadTime;
  public static float time => inFixedTimeStep ? m_fixedTime : m_time;
  public static float deltaTime => inFixedTimeStep ? fixedDeltaTime : m_delta;
  public static float unscaledTime { get; private set; }
  public static float unscaledDeltaTime { get; private set; }
  public static float smoothDeltaTime { get; private set; }
  public static float fixedDeltaTime { get; set; } = 0.02f;
  public static float maximumDeltaTime { get; set; } = 1f / 3f;
  public static float timeScale { get; set; } = 1f;
  public static int frameCount { get; private set; }
  public static int captureFramerate { get; set; }
  public static bool inFixedTimeStep { get; internal set; }
  public static float timeSinceLevelLoad => time - m_levelLoadTime;
  public static float realtimeSinceStartup => (float)(s_clock.Elapsed.TotalSeconds + s_offset);
  internal static void BeginFrame(float dt) {
    double now = s_clock.Elapsed.TotalSeconds + s_offset;
    // An explicit deltaTime is used as given, without the maximumDeltaTime clamp that Unity
    // applies to frame time.
    float u = dt >= 0 ? dt : captureFramerate > 0 ? 1f / captureFramerate : frameCount == 0 ? 0.02f : (float)Math.Min(now - s_lastReal, maximumDeltaTime);
    s_lastReal = now; frameCount++;
    unscaledDeltaTime = u; unscaledTime += u; m_delta = u * timeScale; m_time += m_delta;
    smoothDeltaTime = frameCount == 1 ? m_delta : smoothDeltaTime + (m_delta - smoothDeltaTime) * 0.2f;
    // When given or capture frame times run ahead of the clock, realtimeSinceStartup is pushed
    // forward to match unscaledTime. In Unity it follows the real clock only.
    if (unscaledTime > now) { s_offset += unscaledTime - now; s_lastReal = unscaledTime; } }
}
}
