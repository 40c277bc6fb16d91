// Stand-in for the engine's asset loading (UnityEngine.Resources, AssetBundle, TextAsset): files under data/, null for what no file holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
namespace UnityEngine {
public class TextAsset : Object {
  readonly byte[] m_bytes;
  public TextAsset() : this("") { }
  public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
  internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
  public string text => Encoding.UTF8.GetString(m_bytes);
  public byte[] bytes => m_bytes;
  public override string ToString() => text;
}

/// <summary>Reads data/Resources/&lt;path&gt;.&lt;any extension&gt; as a TextAsset; other asset kinds have no file form and come back null.</summary>
public static class Resources {
  static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
  static string Root => Path.Combine(Application.dataPath, "Resources");
  static Object File1(string file) {
    if (s_loaded.TryGetValue(file, out var o) && o) return o;
    return s_loaded[file] = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)); }
  public static Object Load(string path) => Load(path, typeof(Object));
  public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
  public static Object Load(string path, Type systemTypeInstance) {
    var full = Path.Combine(Root, path); var dir = Path.GetDirectoryName(full);
    if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return null;
    var f = Directory.EnumerateFiles(dir, Path.GetFileName(full) + ".*").OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
    return f == null ? null : File1(f); }
  public static void UnloadAsset(Object assetToUnload) { foreach (var k in s_loaded.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToArray()) s_loaded.Remove(k); }
  public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
  public static Object[] FindObjectsOfTypeAll(Type type) => Object.Loaded(type, true).Concat(s_loaded.Values.Where(o => o && type.IsInstanceOfType(o))).Distinct().ToArray();
}

public class AssetBundleRequest : AsyncOperation { internal Object[] m_assets; public Object asset => m_assets.Length > 0 ? m_assets[0] : null; public Object[] allAssets => m_assets; }

/// <summary>A bundle file is read as a zip archive whose entries are its assets (TextAssets named by file name, lower case, no extension); any other file is an empty bundle.</summary>
public class AssetBundle : Object {
  static readonly List<AssetBundle> s_open = new List<AssetBundle>();
  readonly Dictionary<string, (string path, byte[] data)> m_entries = new Dictionary<string, (string, byte[])>(StringComparer.OrdinalIgnoreCase);
  readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
  public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
  public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) {
    if (!File.Exists(path)) { Debug.LogError($"Unable to open archive file: {path}"); return null; }
    var b = new AssetBundle { name = Path.GetFileName(path) };
    try { using var z = ZipFile.OpenRead(path);
      foreach (var e in z.Entries) { if (e.FullName.EndsWith("/")) continue; using var s = e.Open(); var ms = new MemoryStream(); s.CopyTo(ms); b.m_entries[Path.GetFileNameWithoutExtension(e.Name)] = (e.FullName, ms.ToArray()); } }
    catch (InvalidDataException) { }
    s_open.Add(b); return b; }
  static string Key(string n) => Path.GetFileNameWithoutExtension(n);
  public bool Contains(string name) => m_entries.ContainsKey(Key(name));
  public string[] GetAllAssetNames() => m_entries.Values.Select(v => v.path.ToLowerInvariant()).ToArray();
  public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
  public Object LoadAsset(string name, Type type) {
    var k = Key(name);
    if (!type.IsAssignableFrom(typeof(TextAsset)) || !m_entries.TryGetValue(k, out var e)) return null;
    if (!m_loaded.TryGetValue(k, out var o) || !o) m_loaded[k] = o = new TextAsset(k, e.data);
    return o; }
  public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
  public AssetBundleRequest LoadAssetAsync(string name, Type type) { var o = LoadAsset(name, type); return new AssetBundleRequest { m_assets = o ? new[] { o } : new Object[0] }; }
  public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
  public Object[] LoadAllAssets(Type type) => m_entries.Keys.Select(k => LoadAsset(k, type)).Where(o => o).ToArray();
  public void Unload(bool unloadAllLoadedObjects) {
    if (unloadAllLoadedObjects) foreach (var o in m_loaded.Values) if (o) o.m_destroyed = true;
    m_loaded.Clear(); s_open.Remove(this); m_destroyed = true; }
}
}
