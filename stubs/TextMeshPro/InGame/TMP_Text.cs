/*
 * Text plug-in base of every text component: keeps the text, its colour, alpha, style and size,
 * and takes part in the game's layout. Setting the text marks it dirty for Size; Reposition (at
 * the latest in the next frame's Update) lays the text out again, counting its characters
 * (rich-text tags excluded) into textInfo, and raises OnTextGenerated. No glyph geometry is made, so the bounds are empty. As a widget of the game's
 * UI its size is the width and height of its TextContainer, placed by its pivot.
 */
using System;
using Game.UI;
using Onyx;
using UnityEngine;

namespace TMPro
{
	public abstract class TMP_Text : MaskableUILayoutComponent, IUIWidget
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected Color m_fontColor = Color.white;
		[SerializeField] protected float m_fontSize = 36f;
		[SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
		[SerializeField] protected Material m_fontMaterial;

		[SerializeField] protected UIWidget.Pivot m_pivot = UIWidget.Pivot.Center;
		[SerializeField] protected int m_depth;

		private MarginShaper m_marginShaper;
		private TMP_TextInfo m_textInfo = new TMP_TextInfo();
		private bool m_infoDirty = true;

		public OnyxEvent<TMP_Text> OnTextGenerated = new OnyxEvent<TMP_Text>();

		public virtual string text
		{
			get { return m_text; }
			set
			{
				value = value ?? string.Empty;
				if (m_text == value) return;
				m_text = value;
				m_infoDirty = true;
				IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Size);
			}
		}

		public Color color { get { return m_fontColor; } set { m_fontColor = value; } }

		public float alpha { get { return m_fontColor.a; } set { m_fontColor.a = value; } }

		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

		public TMP_FontAsset font { get; set; }

		public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }

		public Material fontMaterial { get { return m_fontMaterial; } set { m_fontMaterial = value; } }

		public TMP_TextInfo textInfo { get { if (m_infoDirty) GenerateTextInfo(); return m_textInfo; } }

		public Bounds bounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Bounds GetBounds() { return bounds; }

		public int depth { get { return m_depth; } set { m_depth = value; } }

		public IUIWidgetPivot UIPivot
		{
			get { return (IUIWidgetPivot)Enum.Parse(typeof(IUIWidgetPivot), m_pivot.ToString()); }
			set { m_pivot = (UIWidget.Pivot)Enum.Parse(typeof(UIWidget.Pivot), value.ToString()); }
		}

		public UIBoundsParent ContainedBy { get { return GetComponentInParent<UIBoundsParent>(); } }

		public Vector2 GetRelativeSize()
		{
			TextContainer c = GetComponent<TextContainer>();
			return c != null ? new Vector2(c.width, c.height) : Vector2.zero;
		}

		public Vector2 GetOffset() { return UIWidget.GetPivotOffset(m_pivot, GetRelativeSize()); }

		public Vector4 GetPadding() { return Vector4.zero; }

		public Transform ToWorld() { return transform; }

		/// Picks up the component on this object that shapes the first lines' margins.
		public void FindMarginShaper() { m_marginShaper = GetComponent<MarginShaper>(); }

		public override void Reposition()
		{
			GenerateTextInfo();
			OnTextGenerated.Trigger(this);
		}

		/// A changed text is laid out again by the next frame.
		protected override void Update()
		{
			if (m_infoDirty) Reposition();
		}

		/// The mesh is made again by the next frame's layout.
		public void SetVerticesDirty() { m_infoDirty = true; }

		public void UpdateVertexData() { }

		public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

		/// One character entry per shown character: the text without its <tags>, four vertices each.
		private void GenerateTextInfo()
		{
			m_infoDirty = false;
			string s = m_text;
			int count = 0;
			TMP_CharacterInfo[] info = m_textInfo.characterInfo;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '<')
				{
					int close = s.IndexOf('>', i + 1);
					if (close > i) { i = close; continue; }
				}
				if (count == info.Length) System.Array.Resize(ref info, info.Length * 2);
				info[count] = new TMP_CharacterInfo { character = s[i], isVisible = !char.IsWhiteSpace(s[i]), vertexIndex = count * 4, materialReferenceIndex = 0 };
				count++;
			}
			m_textInfo.characterInfo = info;
			m_textInfo.characterCount = count;
			m_textInfo.meshInfo[0].vertices = new Vector3[count * 4];
			Color32[] colors = new Color32[count * 4];
			Color32 c = m_fontColor;
			for (int i = 0; i < colors.Length; i++) colors[i] = c;
			m_textInfo.meshInfo[0].colors32 = colors;
		}
	}
}
