// Stand-in for the engine's asset loading (UnityEngine.Resources, AssetBundle, TextAsset): files under data/, null for what no file holds.
// Prefabs are placeholders: JSON files under data/prefabs/ read into a GameObject with the game's components (no art).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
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

/// <summary>A placeholder prefab file: {"name", "tag", "layer", "active", "position", "components": [{"type": "Game.Health", "&lt;serialized field&gt;": value, ...}],
/// "children": [ the same form ]}, read into a GameObject kept as an asset: in no scene, not woken, for Instantiate to copy.
/// Fields are set as the engine serializes them (public or [SerializeField], not [NonSerialized]); a component's [RequireComponent]s are added as the editor would.</summary>
static class Prefabs {
  internal static string Root => Path.Combine(Application.dataPath, "prefabs");
  sealed class Fields : DefaultContractResolver {
    protected override List<MemberInfo> GetSerializableMembers(Type t) {
      var r = new List<MemberInfo>();
      for (var b = t; b != null && b != typeof(object); b = b.BaseType)
        foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) r.Add(f);
      return r; }
    protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms) { var p = base.CreateProperty(m, ms); p.Readable = p.Writable = true; return p; } }
  static readonly JsonSerializer s_json = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new Fields() });
  internal static string Find(string dir, string name) => Directory.Exists(dir) ? Directory.EnumerateFiles(dir, "*.json").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
  internal static Object Load(string file, Type type) { var g = Build(JObject.Parse(File.ReadAllText(file)), null); return type.IsAssignableFrom(typeof(GameObject)) ? g : g.GetComponent(type); }
  static GameObject Build(JObject o, Transform parent) {
    var g = new GameObject((string)o["name"] ?? "") { tag = (string)o["tag"] ?? "Untagged", layer = (int?)o["layer"] ?? 0, m_activeSelf = (bool?)o["active"] ?? true, m_scene = 0 };
    GameObject.s_all.Remove(g);
    if (parent != null) { g.transform.m_parent = parent; parent.m_children.Add(g.transform); }
    if (o["position"] is JToken p) g.transform.localPosition = p.ToObject<Vector3>(s_json);
    var made = new List<Component>();
    foreach (JObject c in o["components"] ?? new JArray()) {
      var t = Messages.FindType((string)c["type"]);
      if (t == null) { Debug.LogError($"Prefab '{g.name}': no component type '{c["type"]}'."); continue; }
      var comp = Add(g, t);
      foreach (var kv in c) {
        if (kv.Key == "type") continue;
        if (kv.Key == "enabled" && comp is Behaviour b) { b.m_enabled = (bool)kv.Value; continue; }
        var f = Field(t, kv.Key); if (f == null) { Debug.LogError($"Prefab '{g.name}': {t.Name} has no field '{kv.Key}'."); continue; }
        f.SetValue(comp, kv.Value.ToObject(f.FieldType, s_json)); }
      made.Add(comp); }
    foreach (var comp in made) (comp as ISerializationCallbackReceiver)?.OnAfterDeserialize();
    foreach (JObject ch in o["children"] ?? new JArray()) Build(ch, g.transform);
    return g; }
  static Component Add(GameObject g, Type t) {
    foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
      foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
        if (r != null && !r.IsAbstract && r != typeof(Transform) && g.GetComponent(r) == null) Add(g, r);
    var c = g.GetComponent(t); if (c != null && c.GetType() == t) return c;
    c = (Component)Activator.CreateInstance(t, true); c.m_go = g; g.m_components.Add(c); return c; }
  static FieldInfo Field(Type t, string name) {
    for (var b = t; b != null; b = b.BaseType) { var f = b.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly); if (f != null) return f; }
    return null; }
}

/// <summary>Reads data/Resources/&lt;path&gt;.&lt;any extension&gt; as a TextAsset, and a GameObject or component from the placeholder prefab data/prefabs/&lt;path&gt;.json; other asset kinds have no file form and come back null.</summary>
public static class Resources {
  static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
  static string Root => Path.Combine(Application.dataPath, "Resources");
  static Object File1(string file) {
    if (s_loaded.TryGetValue(file, out var o) && o) return o;
    return s_loaded[file] = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)); }
  public static Object Load(string path) => Load(path, typeof(Object));
  public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
  public static Object Load(string path, Type systemTypeInstance) {
    if (typeof(GameObject).IsAssignableFrom(systemTypeInstance) || typeof(Component).IsAssignableFrom(systemTypeInstance)) {
      var pf = Prefabs.Find(Path.GetDirectoryName(Path.Combine(Prefabs.Root, path)), Path.GetFileName(path));
      if (pf == null) return null;
      if (!s_loaded.TryGetValue(pf, out var go) || !go) s_loaded[pf] = go = Prefabs.Load(pf, typeof(GameObject));
      return systemTypeInstance.IsInstanceOfType(go) ? go : ((GameObject)go).GetComponent(systemTypeInstance); }
    var full = Path.Combine(Root, path); var dir = Path.GetDirectoryName(full);
    if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return null;
    var f = Directory.EnumerateFiles(dir, Path.GetFileName(full) + ".*").OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
    return f == null ? null : File1(f); }
  /// <summary>
  /// Only drops the cached entries for the object, so the next Load reads the file again. Unity
  /// unloads the asset from memory and refuses GameObjects and components, which are accepted here.
  /// </summary>
  public static void UnloadAsset(Object assetToUnload) { foreach (var k in s_loaded.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToArray()) s_loaded.Remove(k); }
  /// <summary>
  /// Unloads nothing and keeps every cache, whereas Unity frees assets that are no longer
  /// referenced.
  /// </summary>
  public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
  public static Object[] FindObjectsOfTypeAll(Type type) => Object.Loaded(type, true).Concat(s_loaded.Values.Where(o => o && type.IsInstanceOfType(o))).Distinct().ToArray();
}

public class AssetBundleRequest : AsyncOperation { internal Object[] m_assets; public Object asset => m_assets.Length > 0 ? m_assets[0] : null; public Object[] allAssets => m_assets; }

/// <summary>A bundle file is read as a zip archive whose entries are its assets (TextAssets named by file name, lower case, no extension; a .shader
/// entry is a Shader named as its source names it); any other file is
/// a bundle of the placeholder prefabs in data/prefabs/&lt;bundle file name without extension&gt;/ (GameObjects, or a component of one where a component type is asked).</summary>
public class AssetBundle : Object {
  static readonly List<AssetBundle> s_open = new List<AssetBundle>();
  readonly Dictionary<string, (string path, byte[] data)> m_entries = new Dictionary<string, (string, byte[])>(StringComparer.OrdinalIgnoreCase);
  readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
  string m_prefabs;
  public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
  /// <summary>
  /// The crc and offset are ignored, and the same file can be opened more than once. Unity checks a
  /// non-zero crc, reads the bundle from the offset, and refuses a bundle whose contents are
  /// already loaded.
  /// </summary>
  public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) {
    if (!File.Exists(path)) { Debug.LogError($"Unable to open archive file: {path}"); return null; }
    var b = new AssetBundle { name = Path.GetFileName(path) };
    try { using var z = ZipFile.OpenRead(path);
      foreach (var e in z.Entries) { if (e.FullName.EndsWith("/")) continue; using var s = e.Open(); var ms = new MemoryStream(); s.CopyTo(ms); b.m_entries[Path.GetFileNameWithoutExtension(e.Name)] = (e.FullName, ms.ToArray()); } }
    catch (InvalidDataException) { b.m_prefabs = Path.Combine(Prefabs.Root, Path.GetFileNameWithoutExtension(path)); }
    s_open.Add(b); return b; }
  static string Key(string n) => Path.GetFileNameWithoutExtension(n);
  string Prefab(string k) => m_prefabs == null ? null : Prefabs.Find(m_prefabs, k);
  public bool Contains(string name) => m_entries.ContainsKey(Key(name)) || Prefab(Key(name)) != null;
  /// <summary>
  /// Prefab names come back as a bare "&lt;name&gt;.prefab", whereas Unity gives each asset's full
  /// lower-case project path.
  /// </summary>
  public string[] GetAllAssetNames() => m_entries.Values.Select(v => v.path.ToLowerInvariant())
    .Concat(m_prefabs != null && Directory.Exists(m_prefabs) ? Directory.EnumerateFiles(m_prefabs, "*.json").Select(f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant() + ".prefab") : new string[0]).ToArray();
  public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
  public Object LoadAsset(string name, Type type) {
    var k = Key(name);
    if (Prefab(k) is string pf) {
      if (!m_loaded.TryGetValue(k, out var g) || !g) m_loaded[k] = g = Prefabs.Load(pf, typeof(GameObject));
      return type.IsInstanceOfType(g) ? g : typeof(Component).IsAssignableFrom(type) ? ((GameObject)g).GetComponent(type) : null; }
    if (!m_entries.TryGetValue(k, out var e)) return null;
    // A shader's source (.shader) is a shader under the name that its source gives; it draws nothing.
    bool shader = e.path.EndsWith(".shader", StringComparison.OrdinalIgnoreCase);
    if (!type.IsAssignableFrom(shader ? typeof(Shader) : typeof(TextAsset))) return null;
    if (!m_loaded.TryGetValue(k, out var o) || !o)
      m_loaded[k] = o = shader ? new Shader { name = System.Text.RegularExpressions.Regex.Match(Encoding.UTF8.GetString(e.data), "\"([^\"]*)\"").Groups[1].Value } : new TextAsset(k, e.data);
    return o; }
  public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
  /// <summary>
  /// Loads the asset at once, before returning, whereas Unity loads in the background and fills the
  /// request when done.
  /// </summary>
  public AssetBundleRequest LoadAssetAsync(string name, Type type) { var o = LoadAsset(name, type); return new AssetBundleRequest { m_assets = o ? new[] { o } : new Object[0] }; }
  public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
  public Object[] LoadAllAssets(Type type) => m_entries.Keys.Concat(GetAllAssetNames().Where(n => n.EndsWith(".prefab")).Select(Key)).Select(k => LoadAsset(k, type)).Where(o => o).ToArray();
  public void Unload(bool unloadAllLoadedObjects) {
    if (unloadAllLoadedObjects) foreach (var o in m_loaded.Values) if (o) o.m_destroyed = true;
    m_loaded.Clear(); s_open.Remove(this); m_destroyed = true; }
}
}
