// Stand-in for the engine's UnityEngine.Application, Debug and PlayerPrefs: paths from data/ and environment variables, console logging
// (log events raised as the engine raises them), a preferences file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace UnityEngine {
public enum LogType { Error, Assert, Warning, Log, Exception }
public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PS4 = 25, XboxOne = 27, Switch = 32 }
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

public static class Application {
  public delegate void LogCallback(string condition, string stackTrace, LogType type);
  public static event LogCallback logMessageReceived;
  public static event LogCallback logMessageReceivedThreaded;
  public static event Action quitting;
  // The thread that started the engine, the only one whose logs reach logMessageReceived; logMessageReceivedThreaded hears every
  // thread. A handler that throws is reported on the console, and the log call goes on.
  static readonly System.Threading.Thread s_mainThread = System.Threading.Thread.CurrentThread;
  internal static void RaiseLog(string msg, string trace, LogType type) {
    if (System.Threading.Thread.CurrentThread == s_mainThread) Raise(logMessageReceived, msg, trace, type);
    Raise(logMessageReceivedThreaded, msg, trace, type); }
  static void Raise(LogCallback handlers, string msg, string trace, LogType type) {
    if (handlers == null) return;
    foreach (LogCallback h in handlers.GetInvocationList())
      try { h(msg, trace, type); } catch (Exception e) { Console.Error.WriteLine("Exception: " + e); } }
  static string s_data, s_persistent, s_temp;
  static string Dir(string env, string fallback) { var p = Environment.GetEnvironmentVariable(env); p = string.IsNullOrEmpty(p) ? fallback : Path.GetFullPath(p); Directory.CreateDirectory(p); return p; }
  /// <summary>The data/ folder: UNITY_DATA_PATH, else the nearest data/ folder above the working directory.</summary>
  public static string dataPath { get {
    if (s_data != null) return s_data;
    var env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
    if (!string.IsNullOrEmpty(env)) return s_data = Path.GetFullPath(env).TrimEnd('/', '\\');
    for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent) { var c = Path.Combine(d.FullName, "data"); if (Directory.Exists(c)) return s_data = c; }
    return s_data = Path.Combine(Directory.GetCurrentDirectory(), "data"); } }
  /// <summary>
  /// Unity keeps persistent data in a per-user folder named after the company and product. Here it
  /// is UNITY_PERSISTENT_PATH or a fixed folder under the system temp path, created on first use.
  /// </summary>
  public static string persistentDataPath => s_persistent ??= Dir("UNITY_PERSISTENT_PATH", Path.Combine(Path.GetTempPath(), "UnityPlayer", "persistent"));
  public static string temporaryCachePath => s_temp ??= Dir("UNITY_TEMP_PATH", Path.Combine(Path.GetTempPath(), "UnityPlayer", "cache"));
  public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
  public static bool isPlaying => true;
  public static bool isEditor => false;
  public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
  public static int targetFrameRate { get; set; } = -1;
  public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
  /// <summary>
  /// Always reports a local-network connection, whereas Unity reports the device's actual state,
  /// including NotReachable.
  /// </summary>
  public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
  /// <summary>
  /// Only prints the link, whereas Unity opens it in the default browser or the platform's handler.
  /// </summary>
  public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
  /// <summary>Sends OnApplicationQuit to the behaviours and raises quitting; the host sees PlayerLoop.quitRequested and stops.</summary>
  public static void Quit() => Quit(0);
  public static void Quit(int exitCode) {
    if (PlayerLoop.quitRequested) return; PlayerLoop.quitRequested = true; PlayerLoop.exitCode = exitCode;
    foreach (var mb in PlayerLoop.s_behaviours.ToArray()) if (mb && mb.m_awoken) Messages.Send(mb, "OnApplicationQuit");
    quitting?.Invoke(); }
}

public static class Debug {
  /// <summary>
  /// The context argument is ignored here, whereas in Unity it links the message to that object in
  /// the editor.
  /// </summary>
  static void Write(LogType type, object message, Object context) {
    string msg = message is null ? "Null" : message.ToString(), trace = type == LogType.Log ? "" : Environment.StackTrace;
    var w = type == LogType.Log ? Console.Out : Console.Error;
    w.WriteLine(type == LogType.Log ? msg : $"{type}: {msg}");
    Application.RaiseLog(msg, trace, type); }
  public static void Log(object message) => Write(LogType.Log, message, null);
  public static void LogWarning(object message) => Write(LogType.Warning, message, null);
  public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
  public static void LogError(object message) => Write(LogType.Error, message, null);
  public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
  public static void LogException(Exception exception) => LogException(exception, null);
  public static void LogException(Exception exception, Object context) {
    Console.Error.WriteLine("Exception: " + exception);
    Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }
  public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
  /// <summary>
  /// Draws nothing, whereas Unity draws the line in the Scene view (and in the Game view with
  /// gizmos on) for the given duration.
  /// </summary>
  public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
}

/// <summary>Preferences kept as JSON in persistentDataPath/PlayerPrefs.json, written on every change.</summary>
public static class PlayerPrefs {
  static JObject s_prefs;
  static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
  static JObject Prefs => s_prefs ??= File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
  static void Set(string key, JToken v) { Prefs[key] = v; Save(); }
  public static void Save() => File.WriteAllText(FilePath, Prefs.ToString(Formatting.Indented));
  public static bool HasKey(string key) => Prefs.ContainsKey(key);
  public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
  public static void DeleteAll() { Prefs.RemoveAll(); Save(); }
  public static void SetInt(string key, int value) => Set(key, value);
  public static void SetFloat(string key, float value) => Set(key, value);
  public static void SetString(string key, string value) => Set(key, value);
  public static int GetInt(string key, int defaultValue = 0) => Prefs[key] is JValue v && v.Type == JTokenType.Integer ? (int)v : defaultValue;
  public static float GetFloat(string key, float defaultValue = 0f) => Prefs[key] is JValue v && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? (float)v : defaultValue;
  public static string GetString(string key, string defaultValue = "") => Prefs[key] is JValue v && v.Type == JTokenType.String ? (string)v : defaultValue;
}
}
