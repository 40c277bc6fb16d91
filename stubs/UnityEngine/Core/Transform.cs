// Stand-in for the engine's UnityEngine.Transform: parent/child hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine {
public enum Space { World = 0, Self = 1 }
public class Transform : Component, IEnumerable {
  internal Transform m_parent;
  internal readonly List<Transform> m_children = new List<Transform>();
  Vector3 m_lp, m_ls = Vector3.one; Quaternion m_lr = Quaternion.identity;
  protected internal Transform() { }
  public bool hasChanged { get; set; } = true;
  public Vector3 localPosition { get => m_lp; set { m_lp = value; hasChanged = true; } }
  public Quaternion localRotation { get => m_lr; set { m_lr = value.normalized; hasChanged = true; } }
  public Vector3 localScale { get => m_ls; set { m_ls = value; hasChanged = true; } }
  public Vector3 localEulerAngles { get => m_lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
  Matrix4x4 LocalMatrix => Matrix4x4.TRS(m_lp, m_lr, m_ls);
  public Matrix4x4 localToWorldMatrix => m_parent == null ? LocalMatrix : m_parent.localToWorldMatrix * LocalMatrix;
  public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
  public Vector3 position {
    get => m_parent == null ? m_lp : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_lp);
    set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
  public Quaternion rotation {
    get => m_parent == null ? m_lr : m_parent.rotation * m_lr;
    set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
  public Vector3 lossyScale => m_parent == null ? m_ls : Vector3.Scale(m_parent.lossyScale, m_ls);
  public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
  public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
  public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

  public Transform parent { get => m_parent; set => SetParent(value); }
  public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
  public int childCount => m_children.Count;
  public Transform GetChild(int index) => m_children[index];
  public void SetParent(Transform p) => SetParent(p, true);
  public void SetParent(Transform p, bool worldPositionStays) {
    if (p is not null && p.m_destroyed) p = null;
    if (ReferenceEquals(p, m_parent)) return;
    for (var a = p; a != null; a = a.m_parent) if (ReferenceEquals(a, this)) { Debug.LogError("Can't parent a Transform to itself or a child of it."); return; }
    Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation; bool was = m_go.activeInHierarchy; int scene = root.m_go.m_scene;
    m_parent?.m_children.Remove(this); m_parent = p; p?.m_children.Add(this);
    if (p == null) m_go.m_scene = scene;
    if (worldPositionStays) { position = wp; rotation = wr; var s = p == null ? Vector3.one : p.lossyScale; localScale = new Vector3(s.x != 0 ? ws.x / s.x : 0, s.y != 0 ? ws.y / s.y : 0, s.z != 0 ? ws.z / s.z : 0); }
    hasChanged = true;
    if (was != m_go.activeInHierarchy) PlayerLoop.Propagate(m_go, !was); }
  /// <summary>
  /// Root transforms report sibling index 0 and ignore SetSiblingIndex in this stub, whereas Unity
  /// keeps and changes the order of root objects within their scene.
  /// </summary>
  public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
  public void SetSiblingIndex(int index) { if (m_parent == null) return; var l = m_parent.m_children; l.Remove(this); l.Insert(Math.Max(0, Math.Min(index, l.Count)), this); }
  public void SetAsFirstSibling() => SetSiblingIndex(0);
  public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
  public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (ReferenceEquals(t, p)) return true; return false; }
  public Transform Find(string n) {
    var t = this;
    foreach (var part in n.Split('/')) { if (part.Length == 0) continue; Transform next = null;
      foreach (var c in t.m_children) if (c.name == part) { next = c; break; }
      if (next == null) return null; t = next; }
    return t; }
  public IEnumerator GetEnumerator() { for (int i = 0; i < m_children.Count; i++) yield return m_children[i]; }

  public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
  public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
  public Vector3 TransformDirection(Vector3 d) => rotation * d;
  public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
  public void Rotate(Vector3 euler, Space relativeTo = Space.Self) { var q = Quaternion.Euler(euler); if (relativeTo == Space.Self) localRotation = m_lr * q; else rotation = q * rotation; }
  public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) { if (relativeTo == Space.Self) axis = TransformDirection(axis); rotation = Quaternion.AngleAxis(angle, axis) * rotation; }
  public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
  public void LookAt(Vector3 worldPosition, Vector3 worldUp) { var d = worldPosition - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp); }
}
}
