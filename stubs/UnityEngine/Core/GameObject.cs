// Stand-in for the engine's UnityEngine.GameObject: components, active state, tag, layer, lookup by name and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
namespace UnityEngine {
public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
public sealed class GameObject : Object {
  internal static readonly List<GameObject> s_all = new List<GameObject>();
  internal readonly List<Component> m_components = new List<Component>();
  internal bool m_activeSelf = true;
  internal int m_scene;
  Transform m_transform;
  public GameObject() : this("New Game Object") { }
  public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
  public GameObject(string name) {
    this.name = name; m_scene = SceneManager.s_active.handle;
    m_transform = new Transform(); m_transform.m_go = this; m_components.Add(m_transform);
    s_all.Add(this); }
  public Transform transform => m_transform;
  public GameObject gameObject => this;
  /// <summary>
  /// Accepts any int in this stub; Unity logs an error for a layer outside 0 to 31.
  /// </summary>
  public int layer { get; set; }
  public bool isStatic { get; set; }
  /// <summary>
  /// Any string is accepted here; Unity throws when the tag is not defined in the tag manager.
  /// </summary>
  public string tag { get; set; } = "Untagged";
  public Scene scene => SceneManager.ByHandle(m_transform.root.gameObject.m_scene);
  public bool activeSelf => m_activeSelf;
  public bool activeInHierarchy { get { for (var t = m_transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false; return true; } }
  [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
  public void SetActive(bool value) {
    if (m_activeSelf == value || m_destroyed) return;
    bool was = activeInHierarchy; m_activeSelf = value;
    if (was != activeInHierarchy) PlayerLoop.Propagate(this, !was); }

  public Component AddComponent(Type type) => PlayerLoop.Add(this, type);
  public T AddComponent<T>() where T : Component => (T)PlayerLoop.Add(this, typeof(T));

  IEnumerable<Component> Own(Type t) { foreach (var c in m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) yield return c; }
  static Type Named(string n) => Messages.FindType(n);
  public Component GetComponent(Type type) { foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c; return null; }
  public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
  public Component GetComponent(string type) { var t = Named(type); return t == null ? null : GetComponent(t); }
  public T[] GetComponents<T>() => Own(typeof(T)).Cast<T>().ToArray();
  public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Own(typeof(T)).Cast<T>()); }

  IEnumerable<GameObject> Below(bool includeInactive) {
    if (!includeInactive && !activeInHierarchy) yield break;
    var stack = new Stack<Transform>(); stack.Push(m_transform);
    while (stack.Count > 0) { var t = stack.Pop(); if (!includeInactive && !t.m_go.m_activeSelf) continue; yield return t.m_go;
      for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]); } }
  IEnumerable<GameObject> Above(bool includeInactive) { for (var t = m_transform; t != null; t = t.m_parent) if (includeInactive || t.m_go.activeInHierarchy) yield return t.m_go; }
  IEnumerable<Component> InChildren(Type t, bool inc) => Below(inc).SelectMany(g => g.Own(t));
  IEnumerable<Component> InParent(Type t, bool inc) => Above(inc).SelectMany(g => g.Own(t));
  public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
  public T GetComponentInChildren<T>() => (T)(object)InChildren(typeof(T), false).FirstOrDefault();
  public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)InChildren(typeof(T), includeInactive).FirstOrDefault();
  public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).ToArray();
  public T[] GetComponentsInChildren<T>() => InChildren(typeof(T), false).Cast<T>().ToArray();
  public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
  public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
  public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(InChildren(typeof(T), includeInactive).Cast<T>()); }
  public T GetComponentInParent<T>() => (T)(object)InParent(typeof(T), false).FirstOrDefault();
  public T GetComponentInParent<T>(bool includeInactive) => (T)(object)InParent(typeof(T), includeInactive).FirstOrDefault();
  public T[] GetComponentsInParent<T>(bool includeInactive) => InParent(typeof(T), includeInactive).Cast<T>().ToArray();
  public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
  public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
  public void SendMessage(string methodName, object value, SendMessageOptions options) {
    if (!Messages.Deliver(new[] { this }, methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!"); }
  public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
  public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
    if (!Messages.Deliver(Below(false).ToArray(), methodName, parameter) && options == SendMessageOptions.RequireReceiver) Debug.LogError($"BroadcastMessage {methodName} has no receiver!"); }
  public static GameObject CreatePrimitive(PrimitiveType type) {
    var g = new GameObject(type.ToString());
    // The filter gets a new Mesh with only its name set, whereas Unity assigns its built-in
    // primitive geometry.
    g.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() }; g.AddComponent<MeshRenderer>();
    switch (type) { case PrimitiveType.Cube: g.AddComponent<BoxCollider>(); break; case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
      case PrimitiveType.Capsule: case PrimitiveType.Cylinder: g.AddComponent<CapsuleCollider>(); break; default: g.AddComponent<MeshCollider>(); break; }
    return g; }
  /// <summary>
  /// An undefined tag just yields an empty array here; Unity throws when the tag is not defined.
  /// </summary>
  public static GameObject[] FindGameObjectsWithTag(string tag) => s_all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
}
}
