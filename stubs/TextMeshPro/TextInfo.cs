// Stands in for the text plug-in's (TMPro) font asset, per-character text info, text container and style flags.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

	[Flags]
	public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

	public class TMP_FontAsset : ScriptableObject
	{
		/// The characters the font has glyphs for (an asset read without a glyph table has none).
		public HashSet<int> characters = new HashSet<int>();
		public bool IsIlluminated;

		public bool HasCharacter(int character) { return characters.Contains(character); }
	}

	public struct TMP_CharacterInfo
	{
		public char character;
		public bool isVisible;
		public int vertexIndex;
		public int materialReferenceIndex;
		public float baseLine;
		public TMP_FontAsset fontAsset;
	}

	public struct TMP_MeshInfo
	{
		public Vector3[] vertices;
		public Color32[] colors32;
	}

	public class TMP_TextInfo
	{
		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
	}

	/// The rectangle a text is laid out in.
	public class TextContainer : MonoBehaviour
	{
		public float width = 20f;
		public float height = 5f;
	}
}

namespace TMPro
{
	/// Gives the extra left and right margin of a text line from its baseline (for a large first letter).
	public interface MarginShaper
	{
		Vector2 GetShapedMargins(float baseline);
	}
}
