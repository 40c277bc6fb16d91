/*
 * A character's portrait: the same picture in several sizes (small for the party bar, medium,
 * large for the character sheet, and the conversation sizes). All are named after the small
 * picture's path by a size suffix, so setting the small path sets them all. Changing the
 * portrait raises OnPortraitChanged; the chosen path is saved with the character.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Only TextureSmallPath is stored. The other sizes are derived from it on request, so changing
    /// that one field moves every size at once.
    /// </summary>
    public class Portrait : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// A Style's int value indexes s_suffixes. Invalid (-1) has no suffix, so callers must turn
        /// it away before indexing, as GetTexturePath does.
        /// </summary>
        public enum Style { Invalid = -1, Small, Medium, Large, ConversationSmall, ConversationLarge }

        public static readonly Guid TypeID = new Guid("61c0e4a2-7d3b-4b58-a9f1-0e2c5d8b3f76");
        public const int SaveVersion = 1;

        /// <summary>
        /// One suffix per Style, in declaration order: Small "_sm", Medium "_md", Large "_lg",
        /// ConversationSmall "_cs", ConversationLarge "_cl". A new style needs a suffix at the same
        /// position.
        /// </summary>
        private static readonly string[] s_suffixes = { "_sm", "_md", "_lg", "_cs", "_cl" };

        public string TextureSmallPath = string.Empty;

        public event Action OnPortraitChanged;

        public string TextureLargePath { get { return GetTexturePath(TextureSmallPath, Style.Large); } }
        public string TextureConversationSmallPath { get { return GetTexturePath(TextureSmallPath, Style.ConversationSmall); } }
        public string TextureConversationLargePath { get { return GetTexturePath(TextureSmallPath, Style.ConversationLarge); } }

        /// <summary>The path of the picture of a style, from the small picture's path.</summary>
        public static string GetTexturePath(string smallPath, Style style)
        {
            // A null or empty small path, or Style.Invalid, gives an empty path, which GetTexture
            // treats as no picture.
            if (string.IsNullOrEmpty(smallPath) || style == Style.Invalid) return string.Empty;
            string extension = Path.GetExtension(smallPath);
            string stem = smallPath.Substring(0, smallPath.Length - extension.Length);
            // The small suffix is removed ignoring case before the wanted one is added. For
            // example, "Portraits/bob_SM.png" with Large gives stem "Portraits/bob" and then
            // "Portraits/bob_lg.png". A path without "_sm", such as "bob.png", just gains the
            // suffix: "bob_lg.png".
            if (stem.EndsWith(s_suffixes[0], StringComparison.OrdinalIgnoreCase)) stem = stem.Substring(0, stem.Length - s_suffixes[0].Length);
            return stem + s_suffixes[(int)style] + extension;
        }

        public static string GetLargePath(string smallPath) { return GetTexturePath(smallPath, Style.Large); }

        public void SetTextures(string smallPath)
        {
            // A null path is stored as empty. The event fires on every call, even when the path is
            // unchanged.
            TextureSmallPath = smallPath ?? string.Empty;
            if (OnPortraitChanged != null) OnPortraitChanged();
        }

        public Texture GetTexture(Style style)
        {
            // Small uses the stored path as it is, so a small path without "_sm" still loads that
            // file rather than a derived "_sm" name.
            string path = style == Style.Small ? TextureSmallPath : GetTexturePath(TextureSmallPath, style);
            return string.IsNullOrEmpty(path) ? null : ResourceManager.LoadTextureFromPath(path);
        }

        /// <summary>
        /// The copy goes through SetTextures, so the other portrait's OnPortraitChanged subscribers
        /// are told.
        /// </summary>
        public void CopyTo(Portrait other) { other.SetTextures(TextureSmallPath); }

        public static Texture GetTexture(MonoBehaviour character, Style style) { return character != null ? GetTexture(character.gameObject, style) : null; }

        public static Texture GetTexture(GameObject character, Style style)
        {
            Portrait portrait = character != null ? character.GetComponent<Portrait>() : null;
            return portrait != null ? portrait.GetTexture(style) : null;
        }

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return true; }
        /// <summary>
        /// Only the small path is written; every other size is derived again from it after loading.
        /// </summary>
        public void Save(BinaryWriter writer) { PersistentUtils.WriteString(writer, TextureSmallPath); }
        public void SaveJson(StringBuilder writer) { PersistentUtils.WriteJsonString(writer, "TextureSmallPath", TextureSmallPath); }

        public void Load(BinaryReader reader, int version)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            TextureSmallPath = PersistentUtils.ReadString(reader);
        }

        /// <summary>
        /// Registration uses SaveVersion rather than a version read from the data.
        /// </summary>
        public void LoadJson(JsonTextReader jsonReader) { SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion); }
    }
}
