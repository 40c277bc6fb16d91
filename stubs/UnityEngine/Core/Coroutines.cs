// Stand-in for the engine's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitUntil, AsyncOperation, ...) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine {
public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForFixedUpdate : YieldInstruction { }
public abstract class CustomYieldInstruction : IEnumerator {
  public abstract bool keepWaiting { get; }
  public object Current => null;
  public bool MoveNext() => keepWaiting;
  public virtual void Reset() { } }
public class WaitForSecondsRealtime : CustomYieldInstruction {
  float m_until = -1;
  public float waitTime { get; set; }
  public WaitForSecondsRealtime(float time) { waitTime = time; }
  public override bool keepWaiting { get { if (m_until < 0) m_until = Time.realtimeSinceStartup + waitTime; if (Time.realtimeSinceStartup < m_until) return true; m_until = -1; return false; } } }
public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> m_p; public WaitUntil(Func<bool> predicate) { m_p = predicate; } public override bool keepWaiting => !m_p(); }
public class AsyncOperation : YieldInstruction {
  internal Func<bool> m_ready;
  bool m_done;
  public bool isDone { get { if (!m_done && (m_ready == null || m_ready())) { m_done = true; completed?.Invoke(this); } return m_done; } }
  /// <summary>
  /// Progress jumps straight from 0.9 to 1 when the operation completes, unlike Unity, which
  /// reports real progress while loading.
  /// </summary>
  public float progress => isDone ? 1f : 0.9f;
  /// <summary>
  /// Stored but never read here, so the operation completes even when this is false; in Unity,
  /// false holds isDone at false and progress at 0.9 until it is set back to true.
  /// </summary>
  public bool allowSceneActivation { get; set; } = true;
  public event Action<AsyncOperation> completed;
}

public sealed class Coroutine : YieldInstruction {
  internal MonoBehaviour owner; internal IEnumerator routine; internal string methodName;
  internal object wait; internal int frame; internal float until; internal Coroutine parent, child; internal bool done;
}

static class Coroutines {
  internal enum Phase { Fixed, Update, EndOfFrame }
  static readonly List<Coroutine> s_all = new List<Coroutine>();
  internal static Coroutine Start(MonoBehaviour mb, IEnumerator e, string name) {
    if (e == null) throw new NullReferenceException("routine is null");
    if (mb.m_go == null || !mb.m_go.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!"); return null; }
    var c = new Coroutine { owner = mb, routine = e, methodName = name };
    s_all.Add(c); Step(c); return c; }
  static void Step(Coroutine c) {
    if (c.done) return;
    object y;
    try { if (!c.routine.MoveNext()) { Finish(c); return; } y = c.routine.Current; }
    catch (Exception ex) { Debug.LogException(ex, c.owner); Finish(c); return; }
    if (c.done) return;
    c.wait = y; c.frame = Time.frameCount; c.child = null;
    switch (y) {
      case WaitForSeconds w: c.until = Time.time + w.m_Seconds; break;
      case Coroutine sub: if (!sub.done) sub.parent = c; break;
      case IEnumerator e: var s = new Coroutine { owner = c.owner, routine = e, parent = c }; c.wait = s; c.child = s; s_all.Add(s); Step(s); break;
    } }
  static void Finish(Coroutine c) {
    c.done = true; s_all.Remove(c);
    var p = c.parent; c.parent = null;
    if (p != null && !p.done && ReferenceEquals(p.wait, c)) Step(p); }
  static void Kill(Coroutine c) { c.done = true; s_all.Remove(c); if (c.child != null) Kill(c.child); }
  internal static void Stop(MonoBehaviour mb, Func<Coroutine, bool> which) {
    foreach (var c in s_all.ToArray()) if (ReferenceEquals(c.owner, mb) && !c.done && which(c)) Kill(c); }
  internal static void Resume(Phase phase) {
    foreach (var c in s_all.ToArray()) {
      if (c.done) continue;
      if (!c.owner || !c.owner.m_go.activeInHierarchy) { Kill(c); continue; }
      var w = c.wait; bool next = Time.frameCount > c.frame;
      bool ready = phase switch {
        Phase.Fixed => w is WaitForFixedUpdate,
        Phase.EndOfFrame => w is WaitForEndOfFrame,
        _ => w switch {
          WaitForFixedUpdate _ => false, WaitForEndOfFrame _ => false,
          WaitForSeconds _ => next && Time.time >= c.until,
          Coroutine sub => sub.done && next,
          AsyncOperation op => op.isDone,
          _ => next } };
      if (ready) Step(c); } }
}

static class Invokes {
  sealed class Entry { public MonoBehaviour mb; public string name; public float time, repeat; public bool dead; }
  static readonly List<Entry> s_list = new List<Entry>();
  internal static void Add(MonoBehaviour mb, string name, float t, float repeat) => s_list.Add(new Entry { mb = mb, name = name, time = Time.time + t, repeat = repeat });
  internal static void Cancel(MonoBehaviour mb, string name) { foreach (var e in s_list) if (ReferenceEquals(e.mb, mb) && (name == null || e.name == name)) e.dead = true; s_list.RemoveAll(e => e.dead); }
  internal static void Run() {
    foreach (var e in s_list.ToArray()) {
      if (e.dead) continue;
      if (!e.mb) { e.dead = true; continue; }
      if (Time.time < e.time) continue;
      if (e.repeat > 0) e.time += e.repeat; else e.dead = true;
      var m = Messages.Find(e.mb.GetType(), e.name, false);
      if (m == null) Debug.LogError($"Trying to Invoke method: {e.mb.GetType().Name}.{e.name} couldn't be called."); else Messages.Call(e.mb, m, null); }
    s_list.RemoveAll(e => e.dead); }
}
}
