/*
 * Provides static string helpers that format without throwing, insert spaces at case changes,
 * collapse whitespace, compare ordinally or ignoring accents, and split command-line style input.
 * It also has texture helpers that read a Texture2D's pixels into an array, change them on the CPU
 * and write them back, a particle tint component, a trail reset coroutine, a three-field tuple,
 * and number conversion in the invariant or current culture. The string methods that build text
 * all reuse one static StringBuilder and clear it first, so their calls must not overlap. Every
 * texture method that writes pixels ends with Apply so the texture the GPU uses matches the array.
 * Accent handling decomposes text to FormD and drops the characters IsDiacritic reports as
 * non-spacing marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Onyx {
    public static class StringUtility {
        /// <summary>
        /// Shared scratch buffer for SpaceWords, StripExtraWhitespace and StripDiacritics. Each
        /// sets Length to 0 before use and returns a new string, so reusing the buffer later does
        /// not change earlier results.
        /// </summary>
        private static StringBuilder s_tempBuilder = new StringBuilder();
        /// <summary>
        /// Computed once when the type initializes; LooksLikeGuid compares lengths against it.
        /// </summary>
        private static readonly int s_guidStringLength = Game.TextUtils.EmptyGuidString.Length;

        /// <summary>
        /// Resolves the database string to its text, then goes through the catching overload below.
        /// </summary>
        public static string Format(Game.DatabaseString format, params object[] param) {
            return StringUtility.Format(format.GetText(), param);
        }
        /// <summary>
        /// A malformed format, or one that references a missing argument index, is logged and
        /// turned into an empty string instead of propagating, so the text comes out blank.
        /// </summary>
        public static string Format(this string format, params object[] param) {
            try {
                return string.Format(format, param);
            }
            catch (FormatException ex) {
                Debug.LogException(ex);
                return string.Empty;
            }
        }
        public static string Format(IFormatProvider provider, string format, params object[] param) {
            try {
                return string.Format(provider, format, param);
            }
            catch (FormatException ex) {
                Debug.LogException(ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Inserts a space before each upper-case letter that directly follows a lower-case one, so
        /// "MaxHealthBar" becomes "Max Health Bar". Runs of capitals such as "HPBar" stay joined
        /// because the letter before 'B' is upper case.
        /// </summary>
        public static string SpaceWords(string input) {
            StringUtility.s_tempBuilder.Length = 0;
            bool isUpper = false;
            bool previousWasLower = false;
            for (int index = 0; index < input.Length; ++index) {
                isUpper = char.IsUpper(input[index]);
                if (isUpper && previousWasLower)
                    StringUtility.s_tempBuilder.Append(' ');
                StringUtility.s_tempBuilder.Append(input[index]);
                // Reset from the current character, so digits, spaces and punctuation break the
                // lower-then-upper pattern: "Level2Boss" gets no space.
                previousWasLower = char.IsLower(input[index]);
            }
            return StringUtility.s_tempBuilder.ToString();
        }
        /// <summary>
        /// Collapses each run of whitespace to its first character, so "a \t b" becomes "a b" and
        /// keeps the space. Leading and trailing runs are cut to one character but not removed.
        /// </summary>
        public static string StripExtraWhitespace(string input) {
            StringUtility.s_tempBuilder.Length = 0;
            bool previousWasWhitespace = false;
            for (int index = 0; index < input.Length; ++index) {
                if (char.IsWhiteSpace(input[index])) {
                    if (previousWasWhitespace)
                        continue;
                    previousWasWhitespace = true;
                }
                else
                    previousWasWhitespace = false;
                StringUtility.s_tempBuilder.Append(input[index]);
            }
            return StringUtility.s_tempBuilder.ToString();
        }
        /// <summary>
        /// Compares by code unit, independent of culture; as with string.Compare, null sorts before
        /// any string.
        /// </summary>
        public static int CompareOrdinal(string a, string b, bool ignoreCase) {
            return string.Compare(a, b, !ignoreCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Orders by length only: negative when a is shorter and zero for equal lengths whatever
        /// the contents. A null argument throws.
        /// </summary>
        public static int CompareLength(string a, string b) {
            int lengthA = a.Length;
            return lengthA.CompareTo(b.Length);
        }
        public static bool EqualOrdinal(this string a, string b, bool ignoreCase = false) {
            return StringUtility.CompareOrdinal(a, b, ignoreCase) == 0;
        }
        /// <summary>
        /// Walks both decomposed strings together and skips marks on either side, so "café" and
        /// "cafe" compare equal. After FormD the é becomes e plus a combining acute, the two e's
        /// match, and the trailing mark is consumed by the leftover loop.
        /// </summary>
        public static bool EqualStripDiacritics(string a, string b, bool ignoreCase) {
            string normalizedA = a.Normalize(NormalizationForm.FormD);
            string normalizedB = b.Normalize(NormalizationForm.FormD);
            int indexA = 0;
            int indexB = 0;
            while (indexA < normalizedA.Length && indexB < normalizedB.Length) {
                // Marks in A are skipped first; a mark in B is skipped only once A's current
                // character is a base character.
                if (StringUtility.IsDiacritic(normalizedA[indexA]))
                    ++indexA;
                else if (StringUtility.IsDiacritic(normalizedB[indexB])) {
                    ++indexB;
                }
                else {
                    if (!StringUtility.CharEquals(normalizedA[indexA], normalizedB[indexB], ignoreCase))
                        return false;
                    ++indexA;
                    ++indexB;
                }
            }
            // Whatever remains in either string after the other ends must be only marks; a
            // leftover base character means the strings differ.
            while (indexA < normalizedA.Length) {
                if (!StringUtility.IsDiacritic(normalizedA[indexA]))
                    return false;
                ++indexA;
            }
            while (indexB < normalizedB.Length) {
                if (!StringUtility.IsDiacritic(normalizedB[indexB]))
                    return false;
                ++indexB;
            }
            return true;
        }
        /// <summary>
        /// Removes accents first so a letter like é survives as e instead of being deleted by the
        /// filter. Every other character outside ASCII letters, digits, space, parentheses and
        /// hyphen is removed, and the result may be empty.
        /// </summary>
        public static string MakeFilenameSafe(this string filename) {
            filename = filename.StripDiacritics();
            filename = Regex.Replace(filename, "[^A-Za-z0-9 ()-]", string.Empty);
            return filename;
        }
        public static string StripDiacritics(this string str) {
            // FormD splits precomposed letters into base plus combining marks so the marks can be
            // dropped one char at a time; the final FormC recomposes what remains.
            string normalized = str.Normalize(NormalizationForm.FormD);
            StringUtility.s_tempBuilder.Length = 0;
            for (int index = 0; index < normalized.Length; ++index) {
                if (!StringUtility.IsDiacritic(normalized[index]))
                    StringUtility.s_tempBuilder.Append(normalized[index]);
            }
            return StringUtility.s_tempBuilder.ToString().Normalize(NormalizationForm.FormC);
        }
        /// <summary>
        /// Replaces only the first match found by IndexOf(string), which compares using the current
        /// culture. For example, "a-b-c".ReplaceFirst("-", "+") gives "a+b-c"; with no match the
        /// same instance is returned.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace) {
            int index = text.IndexOf(search);
            if (index < 0)
                return text;
            return text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }
        /// <summary>
        /// Only the Unicode NonSpacingMark category counts, which is where combining accents fall
        /// after FormD; spacing and enclosing combining marks do not.
        /// </summary>
        public static bool IsDiacritic(char c) {
            return CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark;
        }
        /// <summary>
        /// An exact match returns at once. Otherwise, with ignoreCase, both chars are upper-cased
        /// in the current culture and then compared.
        /// </summary>
        public static bool CharEquals(char a, char b, bool ignoreCase) {
            if (a == b)
                return true;
            if (ignoreCase)
                return char.ToUpper(a) == char.ToUpper(b);
            return false;
        }
        public static bool EqualsAt(
          this string haystack,
          string needle,
          int atIndex,
          bool ignoreCase) {
            // Checks whether needle occurs in haystack starting exactly at atIndex, so
            // "PlayerName".EqualsAt("name", 6, true) is true. An empty needle matches at any index
            // up to the length.
            int length = needle.Length;
            // Returns false instead of indexing past the end when the needle would run beyond the
            // haystack.
            if (atIndex + length > haystack.Length)
                return false;
            if (ignoreCase) {
                for (int index = 0; index < length; ++index) {
                    if (char.ToUpper(haystack[atIndex + index]) != char.ToUpper(needle[index]))
                        return false;
                }
            }
            else {
                for (int index = 0; index < length; ++index) {
                    if (haystack[atIndex + index] != needle[index])
                        return false;
                }
            }
            return true;
        }
        public static bool StartsWith(
          this string str,
          string startsWith,
          IEqualityComparer<string> comparer) {
            // A shorter string cannot match, and this check also keeps Substring in range. Only
            // the same-length prefix goes to the comparer, so any equality rule, such as
            // StringComparer.OrdinalIgnoreCase, works.
            if (str.Length < startsWith.Length)
                return false;
            return comparer.Equals(str.Substring(0, startsWith.Length), startsWith);
        }
        public static int GetCharacterCount(this string str, char character) {
            int count = 0;
            for (int index = 0; index < str.Length; ++index) {
                if (str[index] == character)
                    ++count;
            }
            return count;
        }
        /// <summary>
        /// A shape test only: the length must equal that of Game.TextUtils.EmptyGuidString and
        /// there must be exactly four hyphens. The other characters are not checked to be hex
        /// digits.
        /// </summary>
        public static bool LooksLikeGuid(this string str) {
            if (str.Length == StringUtility.s_guidStringLength)
                return StringUtility.GetCharacterCount(str, '-') == 4;
            return false;
        }
        /// <summary>
        /// Wraps ToString in a static method usable as a delegate; a null obj throws.
        /// </summary>
        public static string ToStringLambda(object obj) {
            return obj.ToString();
        }
        public static List<string> CommandLineStyleSplit(string input) {
            if (input.Length > 0 && input[0] == '@')
                input = input.Substring(1);
            List<string> parts = new List<string>();
            int startIndex = 0;
            bool inQuotes = false;
            for (int index = 0; index < input.Length; ++index) {
                // A boundary is either whitespace outside quotes or the closing quote inside them;
                // after it, scanning restarts unquoted from the next character.
                if (!inQuotes && char.IsWhiteSpace(input[index]) || inQuotes && input[index] == '"') {
                    string part = input.Substring(startIndex, index - startIndex);
                    if (inQuotes || !StringUtility.IsNullOrWhitespace(part))
                        parts.Add(part);
                    startIndex = index + 1;
                    inQuotes = false;
                }
                else if (index == input.Length - 1) {
                    string part = input.Substring(startIndex, index - startIndex + 1);
                    if (inQuotes || !StringUtility.IsNullOrWhitespace(part))
                        parts.Add(part);
                    break;
                }
                else if (!inQuotes && input[index] == '"') {
                    inQuotes = true;
                    startIndex = index + 1;
                }
            }
            return parts;
        }
        public static string CombinePath(params string[] components) {
            // An empty array returns an empty string without calling FileUtility.
            if (components.Length == 0)
                return string.Empty;
            string path = components[0];
            for (int index = 1; index < components.Length; ++index)
                path = FileUtility.CombinePath(path, components[index]);
            return path;
        }
        /// <summary>
        /// Null, empty and all-whitespace strings return true; char.IsWhiteSpace also counts tabs
        /// and newlines.
        /// </summary>
        public static bool IsNullOrWhitespace(string str) {
            if (string.IsNullOrEmpty(str))
                return true;
            for (int index = 0; index < str.Length; ++index) {
                if (!char.IsWhiteSpace(str[index]))
                    return false;
            }
            return true;
        }
        public static bool Contains(
          this string str,
          string other,
          StringComparison compareType) {
            // Lets the caller choose the comparison, such as OrdinalIgnoreCase; a null other
            // throws from IndexOf.
            return str.IndexOf(other, compareType) >= 0;
        }
        /// <summary>
        /// Returns on the first listed string found anywhere in str, using the ordinal
        /// string.Contains; an empty list gives false.
        /// </summary>
        public static bool ContainsAny(this string str, IList<string> strings) {
            for (int index = 0; index < strings.Count; ++index) {
                if (str.Contains(strings[index]))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the current culture's casing rules, so results can differ by locale, as with the
        /// Turkish dotted and dotless i.
        /// </summary>
        public static string ToUpperLocal(this string str) {
            return str.ToUpper(CultureInfo.CurrentCulture);
        }
        public static string ToLowerLocal(this string str) {
            return str.ToLower(CultureInfo.CurrentCulture);
        }
    }
    /// <summary>
    /// Every method here works on readable textures, because each one calls GetPixels or SetPixels
    /// on the CPU.
    /// </summary>
    public class TextureUtility : MonoBehaviour {
        public static Texture2D Duplicate(
          Texture2D texture,
          TextureFormat format,
          float scale = 1f) {
            // Rounds up so scaling never loses a partial pixel: a 101x51 texture at scale 0.5
            // becomes 51x26 (50.5 and 25.5 rounded up).
            int width = Mathf.CeilToInt(scale * texture.width);
            int height = Mathf.CeilToInt(scale * texture.height);
            // The copy gets mipmaps whenever the source reports a mip count above zero.
            Texture2D copy = new Texture2D(width, height, format, texture.mipmapCount > 0);
            copy.name = texture.name + " (Clone)";
            // At scale 1 the rounding leaves the size unchanged, so the pixel array is copied
            // across unchanged.
            if (scale == 1f) {
                copy.SetPixels(texture.GetPixels());
            }
            else {
                Color[] pixels = new Color[width * height];
                for (int x = 0; x < width; ++x) {
                    for (int y = 0; y < height; ++y) {
                        // Samples with normalized UVs taken at the lower-left of each destination
                        // pixel: with width 50, pixel 10 reads u = 0.2.
                        Color pixelBilinear = texture.GetPixelBilinear(x / (float) width, y / (float) height);
                        // Row-major with rows starting at y = 0, the layout SetPixels expects.
                        pixels[x + y * width] = pixelBilinear;
                    }
                }
                copy.SetPixels(pixels);
            }
            copy.Apply();
            return copy;
        }
        public static Texture2D Duplicate(Texture2D texture, float scale = 1f) {
            return TextureUtility.Duplicate(texture, texture.format, scale);
        }
        public static void TrimTexture(Texture2D texture) {
            // The bounds start inverted and each scan narrows them to its first pixel that isn't
            // empty; a texture with no such pixel keeps them inverted and becomes 1x1.
            int minX = texture.width - 1;
            int minY = texture.height - 1;
            int maxX = 0;
            int maxY = 0;
            int width = texture.width;
            int height = texture.height;
            Color[] pixels = texture.GetPixels();
            for (int x = 0; x < width; ++x) {
                for (int y = 0; y < height; ++y) {
                    // Only pixels equal to Color.clear count as empty, so a transparent pixel with
                    // nonzero RGB stops the scan.
                    if (pixels[x + y * width] != Color.clear) {
                        minY = Mathf.Min(minY, y);
                        break;
                    }
                }
                for (int y = height - 1; y >= 0; --y) {
                    if (pixels[x + y * width] != Color.clear) {
                        maxY = Mathf.Max(maxY, y);
                        break;
                    }
                }
            }
            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    if (pixels[x + y * width] != Color.clear) {
                        minX = Mathf.Min(minX, x);
                        break;
                    }
                }
                for (int x = width - 1; x >= 0; --x) {
                    if (pixels[x + y * width] != Color.clear) {
                        maxX = Mathf.Max(maxX, x);
                        break;
                    }
                }
            }
            // Both sizes are kept at least 1, so Resize always gets a valid size.
            int newWidth = Mathf.Max(1, maxX - minX + 1);
            int newHeight = Mathf.Max(1, maxY - minY + 1);
            // Resize drops the existing contents, which is why the pixels were read into an array
            // beforehand and are written back from it.
            texture.Resize(newWidth, newHeight);
            Color[] trimmed = new Color[newWidth * newHeight];
            for (int x = minX; x <= maxX; ++x) {
                for (int y = minY; y <= maxY; ++y)
                    trimmed[x - minX + (y - minY) * newWidth] = pixels[x + y * width];
            }
            texture.SetPixels(trimmed);
            texture.Apply();
        }
        /// <summary>
        /// Grows the texture by padding pixels on every side and fills the border with Color.clear:
        /// 10x8 with padding 2 becomes 14x12, with the original at offset (2, 2).
        /// </summary>
        public static void PadTexture(Texture2D texture, int padding) {
            Color[] pixels = texture.GetPixels();
            int width = texture.width;
            int paddedWidth = texture.width + padding * 2;
            int paddedHeight = texture.height + padding * 2;
            Color[] padded = new Color[paddedWidth * paddedHeight];
            for (int x = 0; x < paddedWidth; ++x) {
                for (int y = 0; y < paddedHeight; ++y) {
                    // Pixels within padding of any edge become clear; the rest map back to source
                    // pixel (x - padding, y - padding).
                    if (x < padding || x >= paddedWidth - padding || (y < padding || y >= paddedHeight - padding))
                        padded[x + y * paddedWidth] = Color.clear;
                    else
                        padded[x + y * paddedWidth] = pixels[x - padding + (y - padding) * width];
                }
            }
            // Resize discards the contents, so the padded array was built from the pixels read at
            // the start.
            texture.Resize(paddedWidth, paddedHeight);
            texture.SetPixels(padded);
            texture.Apply();
        }
        public static void CopyChannel(
          Texture2D source,
          TextureChannel sourceChannel,
          Texture2D destination,
          TextureChannel destinationChannel) {
            // The two pixel arrays are paired by index, which only lines up when both textures
            // have the same width and height.
            if (source.width != destination.width || source.height != destination.height)
                throw new ArgumentException("Source and destination textures must be the same size.", nameof(destination));
            Color[] sourcePixels = source.GetPixels();
            Color[] destPixels = destination.GetPixels();
            // Each destination pixel goes through ColorUtilities.SetChannel with the value
            // GetChannel reads from the source pixel at the same position.
            for (int index = 0; index < sourcePixels.Length; ++index)
                destPixels[index] = ColorUtilities.SetChannel(destPixels[index], destinationChannel, ColorUtilities.GetChannel(sourcePixels[index], sourceChannel));
            destination.SetPixels(destPixels);
            destination.Apply();
        }
        public static void CopyChannel(
          Texture2D source,
          TextureChannel sourceChannel,
          Rect sourceRect,
          Texture2D destination,
          TextureChannel destinationChannel,
          Rect destinationRect) {
            // The sizes are compared as floats, then every rect value is truncated to an int for
            // GetPixels and SetPixels.
            if (sourceRect.width != destinationRect.width || sourceRect.height != destinationRect.height)
                throw new ArgumentException("Source and destination rectangles must be the same size.", nameof(destinationRect));
            Color[] sourcePixels = source.GetPixels((int) sourceRect.x, (int) sourceRect.y, (int) sourceRect.width, (int) sourceRect.height);
            Color[] destPixels = destination.GetPixels((int) destinationRect.x, (int) destinationRect.y, (int) destinationRect.width, (int) destinationRect.height);
            for (int index = 0; index < sourcePixels.Length; ++index)
                destPixels[index] = ColorUtilities.SetChannel(destPixels[index], destinationChannel, ColorUtilities.GetChannel(sourcePixels[index], sourceChannel));
            // Only the destination rectangle is written back; pixels outside it keep their values.
            destination.SetPixels((int) destinationRect.x, (int) destinationRect.y, (int) destinationRect.width, (int) destinationRect.height, destPixels);
            destination.Apply();
        }
        public static void CopyChannelBilinear(
          Texture2D source,
          TextureChannel sourceChannel,
          Rect sourceRect,
          Texture2D destination,
          TextureChannel destinationChannel,
          Rect destinationRect) {
            Color[] pixels = destination.GetPixels((int) destinationRect.x, (int) destinationRect.y, (int) destinationRect.width, (int) destinationRect.height);
            for (int x = 0; x < destinationRect.width; ++x) {
                for (int y = 0; y < destinationRect.height; ++y) {
                    // u and v run across sourceRect only: a 64-wide destination rect over a source
                    // rect at x 16, 32 wide, in a 128-wide texture reads u from 16/128 up to 47.5/128.
                    float u = (sourceRect.x + x / destinationRect.width * sourceRect.width) / source.width;
                    float v = (sourceRect.y + y / destinationRect.height * sourceRect.height) / source.height;
                    // The width is truncated to an int to index the block GetPixels returned,
                    // which has that many columns.
                    int pixelIndex = x + y * (int) destinationRect.width;
                    pixels[pixelIndex] = ColorUtilities.SetChannel(pixels[pixelIndex], destinationChannel, ColorUtilities.GetChannel(source.GetPixelBilinear(u, v), sourceChannel));
                }
            }
            destination.SetPixels((int) destinationRect.x, (int) destinationRect.y, (int) destinationRect.width, (int) destinationRect.height, pixels);
            destination.Apply();
        }
        /// <summary>
        /// Multiplies component by component, so white leaves a pixel unchanged and (1,0,0,1) keeps
        /// only red and alpha.
        /// </summary>
        public static void MultiplyTexture(Texture2D texture, Color color) {
            Color[] pixels = texture.GetPixels();
            for (int index = 0; index < pixels.Length; ++index)
                pixels[index] = pixels[index] * color;
            texture.SetPixels(pixels);
            texture.Apply();
        }
        public static void TileTexture(Texture2D source, Texture2D destination) {
            // The destination is read only to get an array of the right size; every element is
            // then overwritten by the tiling.
            Color[] pixels = destination.GetPixels();
            TextureUtility.TileTexture(source, destination.width, destination.height, pixels);
            destination.SetPixels(pixels);
            destination.Apply();
        }
        /// <summary>
        /// Does the same for one slice of a texture array; Apply uploads the whole array.
        /// </summary>
        public static void TileTexture(Texture2D source, Texture2DArray destination, int arrayElement) {
            Color[] pixels = destination.GetPixels(arrayElement);
            TextureUtility.TileTexture(source, destination.width, destination.height, pixels);
            destination.SetPixels(pixels, arrayElement);
            destination.Apply();
        }
        /// <summary>
        /// Writes each source pixel (sx, sy) to every destination position (sx + i*width, sy +
        /// j*height) inside the bounds. A 4x4 source in a 10x6 destination repeats 2.5 times across
        /// and 1.5 times up, with the last copies cut off. destPixels must hold
        /// destWidth*destHeight entries.
        /// </summary>
        public static void TileTexture(
          Texture2D source,
          int destWidth,
          int destHeight,
          Color[] destPixels) {
            int width = source.width;
            int height = source.height;
            Color[] pixels = source.GetPixels();
            for (int sourceX = 0; sourceX < source.width; ++sourceX) {
                for (int sourceY = 0; sourceY < source.height; ++sourceY) {
                    for (int destX = sourceX; destX < destWidth; destX += width) {
                        for (int destY = sourceY; destY < destHeight; destY += height)
                            destPixels[destX + destY * destWidth] = pixels[sourceX + sourceY * width];
                    }
                }
            }
        }
    }
}
/// <summary>
/// Sets _TintColor on every material of this object's ParticleSystemRenderer once, at Start; later
/// changes to TintColor are not applied.
/// </summary>
public class TintController : MonoBehaviour {
    public Color TintColor = new Color(1f, 1f, 1f, 1f);

    private void Start() {
        // Reading materials gives this renderer its own material instances, so other renderers
        // that share the material keep their colour.
        foreach (Material material in this.GetComponent<ParticleSystemRenderer>().materials) {
            // Materials whose shader lacks the property are skipped.
            if (material.HasProperty("_TintColor"))
                material.SetColor("_TintColor", this.TintColor);
        }
    }
}
public static class TrailRendererExtender {
    public static void Reset(this TrailRenderer trail, MonoBehaviour instance) {
        // The coroutine runs on instance, so it stops early if that object is destroyed or its
        // GameObject is deactivated before the next frame.
        instance.StartCoroutine(TrailRendererExtender.ResetTrail(trail));
    }

    private static IEnumerator ResetTrail(TrailRenderer trail) {
        float time = trail.time;
        // Zero lifetime for one frame lets the points already emitted expire; yield return 0 waits
        // one frame, and then the saved time is restored.
        trail.time = 0.0f;
        yield return 0;
        trail.time = time;
    }
}
[Serializable]
public class Tuple<A, B, C> {
    public A First;
    public B Second;
    public C Third;

    public Tuple(A First, B Second, C Third) {
        this.First = First;
        this.Second = Second;
        this.Third = Third;
    }

    public override bool Equals(object obj) {
        // An object of another type, including a Tuple with different type arguments, gives false.
        // Each field is compared with Equals, so a null field in the other tuple throws.
        Tuple<A, B, C> tuple = obj as Tuple<A, B, C>;
        if (tuple != null)
            return tuple.First.Equals(this.First) && tuple.Second.Equals(this.Second) && tuple.Third.Equals(this.Third);
        return false;
    }

    public override int GetHashCode() {
        // Uses the same fields as Equals, so equal tuples hash equally. Field hashes 1, 2 and 3
        // give 17 + 62 + 111 = 190, and overflow wraps in the default unchecked context.
        return 17 * this.First.GetHashCode() + 31 * this.Second.GetHashCode() + 37 * this.Third.GetHashCode();
    }
}
public static class DoubleUtils {
    public static bool TryParseInvariant(string str, out double val) {
        // NumberStyles.Any accepts thousands separators, currency symbols, parentheses and
        // exponents, and InvariantCulture fixes '.' as the decimal point, so "1,234.5" parses to
        // 1234.5 on any machine.
        return double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val);
    }

    public static double ParseInvariant(string str) {
        // Unlike TryParseInvariant, this uses the default Float and AllowThousands styles and
        // throws on bad input.
        return double.Parse(str, CultureInfo.InvariantCulture);
    }

    public static string ToStringInvariant(this double val) {
        // Produces text that ParseInvariant can read back on any machine; ToStringLocal is for
        // display.
        return val.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToStringLocal(this double val) {
        return val.ToString(CultureInfo.CurrentCulture);
    }

    public static string ToStringInvariant(this double val, string format) {
        return val.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToStringLocal(this double val, string format) {
        return val.ToString(format, CultureInfo.CurrentCulture);
    }

    public static string ToStringObfuscate(this double val, string format) {
        return Game.GuiStringTable.Obfuscate(val, format);
    }
}
public static class ULongUtils {
    public static bool TryParseInvariant(string str, out ulong val) {
        // With NumberStyles.Any, "1,000" parses to 1000; negative or too-large values return false
        // with val set to 0.
        return ulong.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val);
    }

    public static ulong ParseInvariant(string str) {
        // Uses NumberStyles.Integer, so thousands separators that TryParseInvariant accepts make
        // this throw, as does out-of-range input.
        return ulong.Parse(str, CultureInfo.InvariantCulture);
    }

    public static string ToStringInvariant(this ulong val) {
        return val.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToStringLocal(this ulong val) {
        return val.ToString(CultureInfo.CurrentCulture);
    }

    public static string ToStringInvariant(this ulong val, string format) {
        return val.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToStringLocal(this ulong val, string format) {
        return val.ToString(format, CultureInfo.CurrentCulture);
    }
}
