// Stands in for the UI toolkit's camera, root, atlas, draw-call enum and NGUITools helpers (only what needs the engine alone).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> s_list = new List<UICamera>();

	public static bool DisableSelectionInput;
	public static float tooltipDelay = 1f;

	/// The camera of the first enabled UI camera.
	public static Camera mainCamera { get { foreach (UICamera c in s_list) { Camera cam = c.GetComponent<Camera>(); if (cam != null) return cam; } return null; } }

	/// No event is being processed by a pointer, so the current camera is the main one.
	public static Camera currentCamera => mainCamera;

	void OnEnable() { if (!s_list.Contains(this)) s_list.Add(this); }
	void OnDisable() { s_list.Remove(this); }

	/// Casts a ray from each UI camera through the screen position into the colliders it sees.
	public static bool Raycast(Vector3 screenPos, out RaycastHit hit)
	{
		foreach (UICamera c in s_list)
		{
			Camera cam = c.GetComponent<Camera>();
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, float.PositiveInfinity, cam.cullingMask)) return true;
		}
		hit = default(RaycastHit);
		return false;
	}

	/// There is no pointer, so nothing is hovered to forget.
	public void ResetHoverObject() { }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	/// The virtual screen height the UI is laid out for.
	public int manualHeight = 1080;

	public int activeHeight => manualHeight;

	/// UI units per screen pixel.
	public float pixelSizeAdjustment => activeHeight / (float)Mathf.Max(1, Screen.height);

	public static UIRoot GetFirstUIRoot() { return list.Count > 0 ? list[0] : null; }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

public class UIAtlas : MonoBehaviour
{
	public enum Coordinates { Pixels, TexCoords }

	[Serializable]
	public class Sprite
	{
		public string name;
		public Rect outer, inner;
	}

	public Material spriteMaterial;
	public List<Sprite> spriteList = new List<Sprite>();
	public Coordinates coordinates = Coordinates.Pixels;
	public float pixelSize = 1f;

	/// True when the atlas has a sprite of that name (a path counts by its file name).
	public bool Contains(string name)
	{
		if (string.IsNullOrEmpty(name)) return false;
		string key = System.IO.Path.GetFileNameWithoutExtension(name);
		foreach (Sprite s in spriteList) if (string.Equals(s.name, key, StringComparison.OrdinalIgnoreCase)) return true;
		return false;
	}

	/// Sprites are not drawn here, so there is no geometry to rebuild.
	public void MarkAsDirty() { }

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList) if (s.name == name) return s;
		return null;
	}
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	/// Adds a new object (or a copy of the prefab) under the parent, with a zeroed local transform and the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab = null)
	{
		GameObject go = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject();
		if (prefab != null) go.name = prefab.name;
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>()) if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	/// Asks every widget under the transform to snap its size to its pixels.
	public static void MakePixelPerfect(Transform t)
	{
		t.gameObject.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
	}

	/// Colour as the six or eight hex digits the text markup uses (RRGGBB, plus AA when not opaque).
	public static string EncodeColor(Color c)
	{
		Color32 c32 = c;
		string hex = c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
		return c32.a == 255 ? hex : hex + c32.a.ToString("X2");
	}

	/// Removes the [RRGGBB] and [-] colour markup.
	public static string StripColorSymbols(string text)
	{
		if (text == null) return null;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6)) { i += 7; continue; }
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	/// Removes every [...] markup symbol (colours, [-], and any other bracketed tag).
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '[')
			{
				int close = text.IndexOf(']', i + 1);
				if (close > i) { i = close; continue; }
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; i++) if (!Uri.IsHexDigit(s[i])) return false;
		return true;
	}
}
