// Stand-in for the engine's object model (UnityEngine.Object, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine {
[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Object {
  static int s_nextId;
  internal int m_id = ++s_nextId;
  internal bool m_destroyed;
  string m_name = "";
  public virtual string name { get => m_name; set => m_name = value; }
  public HideFlags hideFlags { get; set; }
  public int GetInstanceID() => m_id;
  internal void NewId() { m_id = ++s_nextId; m_destroyed = false; }
  public override int GetHashCode() => m_id;
  public override bool Equals(object o) => o is Object x ? this == x : o == null && m_destroyed;
  public override string ToString() => $"{name} ({GetType().FullName})";
  static bool Same(Object a, Object b) {
    bool an = a is null, bn = b is null;
    if (an && bn) return true; if (bn) return a.m_destroyed; if (an) return b.m_destroyed; return ReferenceEquals(a, b); }
  public static bool operator ==(Object a, Object b) => Same(a, b);
  public static bool operator !=(Object a, Object b) => !Same(a, b);
  public static implicit operator bool(Object o) => o is not null && !o.m_destroyed;

  public static void Destroy(Object obj) => Destroy(obj, 0f);
  public static void Destroy(Object obj, float t) { if (obj) PlayerLoop.QueueDestroy(obj, t); }
  public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);
  /// <summary>
  /// The allowDestroyingAssets argument is ignored, so assets are destroyed either way, whereas
  /// Unity refuses to destroy an asset unless it is true.
  /// </summary>
  public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => PlayerLoop.DestroyNow(obj);
  public static void DontDestroyOnLoad(Object target) { var go = target as GameObject ?? (target as Component)?.gameObject; if (go) SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject); }
  public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
  public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);
  public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, (position, rotation));
  public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, (position, rotation));

  // Loaded objects of a type: components of active objects, active GameObjects, and live scriptable objects.
  internal static IEnumerable<Object> Loaded(Type type, bool includeInactive) {
    if (type == typeof(GameObject)) { foreach (var g in GameObject.s_all.ToArray()) if (includeInactive || g.activeInHierarchy) yield return g; yield break; }
    if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object)) {
      foreach (var g in GameObject.s_all.ToArray()) if (includeInactive || g.activeInHierarchy) foreach (var c in g.m_components.ToArray()) if (type.IsInstanceOfType(c) && c) yield return c; }
    if (!typeof(Component).IsAssignableFrom(type)) foreach (var o in ScriptableObject.s_all.ToArray()) if (type.IsInstanceOfType(o) && o) yield return o;
  }
  public static Object FindObjectOfType(Type type) => Loaded(type, false).FirstOrDefault();
  public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
  public static T[] FindObjectsOfType<T>() where T : Object => Loaded(typeof(T), false).Cast<T>().ToArray();
}

public class Component : Object {
  internal GameObject m_go;
  internal bool m_awoken, m_enabledState, m_started;
  public GameObject gameObject => m_go;
  public Transform transform => m_go?.transform;
  public override string name { get => m_go?.name; set { if (m_go != null) m_go.name = value; } }
  public string tag { get => m_go.tag; set => m_go.tag = value; }
  public T GetComponent<T>() => m_go.GetComponent<T>();
  public Component GetComponent(string type) => m_go.GetComponent(type);
  public Component GetComponentInChildren(Type t, bool includeInactive) => m_go.GetComponentInChildren(t, includeInactive);
  public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
  public T GetComponentInChildren<T>(bool includeInactive) => m_go.GetComponentInChildren<T>(includeInactive);
  public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
  public T GetComponentInParent<T>(bool includeInactive) => m_go.GetComponentInParent<T>(includeInactive);
  public T[] GetComponents<T>() => m_go.GetComponents<T>();
  public void GetComponents<T>(List<T> results) => m_go.GetComponents(results);
  public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => m_go.GetComponentsInChildren(t, includeInactive);
  public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
  public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
  public void GetComponentsInChildren<T>(List<T> results) => m_go.GetComponentsInChildren(false, results);
  public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_go.GetComponentsInChildren(includeInactive, results);
  public T[] GetComponentsInParent<T>(bool includeInactive) => m_go.GetComponentsInParent<T>(includeInactive);
  public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
  public void SendMessage(string methodName, object value, SendMessageOptions options) => m_go.SendMessage(methodName, value, options);
}

public class Behaviour : Component {
  internal bool m_enabled = true;
  public bool enabled { get => m_enabled; set { if (m_enabled == value) return; m_enabled = value; PlayerLoop.EnabledChanged(this); } }
  public bool isActiveAndEnabled => m_enabledState && !m_destroyed;
}

public class MonoBehaviour : Behaviour {
  public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
  public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.routine == routine);
  public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
  public void StopAllCoroutines() => Coroutines.Stop(this, c => true);
  public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
}

public class ScriptableObject : Object {
  internal static readonly List<ScriptableObject> s_all = new List<ScriptableObject>();
  public ScriptableObject() { s_all.Add(this); }
  public static ScriptableObject CreateInstance(Type type) { var so = (ScriptableObject)Activator.CreateInstance(type, true); so.name = ""; Messages.Send(so, "Awake"); Messages.Send(so, "OnEnable"); return so; }
  public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
}
}
