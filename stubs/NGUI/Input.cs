// Stands in for the UI toolkit's input pieces: UIEventListener (per-object event delegates fired by the input messages), UIInput, UISlider and the drag helpers.
using System;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public Action<GameObject> onClick, onRightClick, onDoubleClick, onDragStart;
	public Action<GameObject, bool> onHover, onPress, onTooltip;
	public Action<GameObject, float> onScroll;
	public Action<GameObject, Vector2> onDrag;
	public Action<GameObject, GameObject> onDrop;

	// The input messages the UI camera sends to the object under the pointer.
	void OnClick() { onClick?.Invoke(gameObject); }
	void OnRightClick() { onRightClick?.Invoke(gameObject); }
	void OnDoubleClick() { onDoubleClick?.Invoke(gameObject); }
	void OnDragStart() { onDragStart?.Invoke(gameObject); }
	void OnHover(bool isOver) { onHover?.Invoke(gameObject, isOver); }
	void OnPress(bool isPressed) { onPress?.Invoke(gameObject, isPressed); }
	void OnTooltip(bool show) { onTooltip?.Invoke(gameObject, show); }
	void OnScroll(float delta) { onScroll?.Invoke(gameObject, delta); }
	void OnDrag(Vector2 delta) { onDrag?.Invoke(gameObject, delta); }
	void OnDrop(GameObject dropped) { onDrop?.Invoke(gameObject, dropped); }

	public static UIEventListener Get(Component c) { return Get(c.gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class UIInput : MonoBehaviour
{
	public string defaultText = "";
	public Action<string> onSubmit;
	public Action<UIInput, string> OnTextChanged;
	string m_text = "";

	public string text
	{
		get { return m_text; }
		set { if (m_text == value) return; m_text = value ?? ""; OnTextChanged?.Invoke(this, m_text); }
	}

	// Sent when the player confirms the typed text.
	void OnSubmit() { onSubmit?.Invoke(m_text); }
}

public class UISlider : MonoBehaviour
{
	float m_value = 1f;
	public float sliderValue { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
}

public class UIDragObject : MonoBehaviour { }

public class UIDragPanelContents : MonoBehaviour
{
	public bool DragEnabled = true;
}
