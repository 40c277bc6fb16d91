/*
 * A clickable area for an object picked on screen rather than by a physics collider (a usable's
 * icon, a world-map label): its bounds enclose the object's renderers; while the mouse is inside
 * their rectangle on screen it reports hover (OnHover true, then false when the mouse leaves or it
 * is disabled), and a left click there (OnClick). Whether it is enabled is saved with the game.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	public class Collider2D : MonoBehaviour, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("fd555de0-d5fd-470a-9ff2-a0db885a68dc");

		public event Action<GameObject, bool> OnHover;
		public event Action<GameObject> OnClick;

		public Bounds Bounds { get; private set; }

		bool m_hovered;

		void Awake() { CalculateBounds(); }

		/// <summary>Fits the bounds around the renderers of the object and its children.</summary>
		public void CalculateBounds()
		{
			Bounds bounds = new Bounds(transform.position, Vector3.zero);
			foreach (Renderer r in GetComponentsInChildren<Renderer>()) bounds.Encapsulate(r.bounds);
			Bounds = bounds;
		}

		void Update()
		{
			bool over = !GameInput.DisableInput && ScreenRect().Contains(GameInput.MousePosition);
			SetHovered(over);
			if (over && GameInput.GetKeyDown(KeyCode.Mouse0) && OnClick != null) OnClick(gameObject);
		}

		void OnDisable() { SetHovered(false); }

		void SetHovered(bool over)
		{
			if (over == m_hovered) return;
			m_hovered = over;
			if (OnHover != null) OnHover(gameObject, over);
		}

		// The rectangle on screen that the bounds' corners cover (empty without a camera or behind it).
		Rect ScreenRect()
		{
			Camera camera = OnyxMainCamera.MainCamera;
			if (camera == null) return new Rect();
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = Bounds.center + Vector3.Scale(Bounds.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 screen = camera.WorldToScreenPoint(corner);
				if (screen.z <= 0f) return new Rect();
				min = Vector2.Min(min, screen);
				max = Vector2.Max(max, screen);
			}
			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { }
		public void Save(BinaryWriter writer) { writer.WriteBool(enabled); }
		public void Load(BinaryReader reader, int version) { enabled = reader.ReadBool(); }
		public void SaveJson(StringBuilder writer) { writer.WriteJsonBool("Enabled", enabled); }

		public void LoadJson(JsonTextReader reader)
		{
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
				if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Enabled") enabled = reader.ReadAsBoolean() ?? true;
		}
	}
}
