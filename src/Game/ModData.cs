/*
 * Builds the in-game record of one mod folder. The constructor reads manifest.json and falls back
 * to a blank manifest when the folder or file is missing, the JSON is malformed, or it
 * deserializes to null. It then fixes the manifest's path, gives it a title, loads thumb.png and
 * decides Valid from the supported version range. Most properties read through to the nested
 * ModManifest, so the path and loaded status live there. ModManifest adds localized title and
 * description lookup, defaults for new manifests and Steam Workshop upload setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace Game
{
    public class ModData
    {
        public readonly string FolderName;
        public readonly ModManifest Manifest;
        public bool DevMode;
        public bool Enabled = true;
        public bool Valid = true;
        public bool IsAlive = true;

        public ModData(string absolutePath, bool enabled)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(absolutePath);
            FolderName = dirInfo.Name;
            Enabled = enabled;
            // A missing folder returns early, so Title stays empty, Thumb stays null and Valid
            // keeps its initial true; GetTitle then yields "*Untitled Mod*".
            if (!dirInfo.Exists)
            {
                Manifest = new ModManifest();
                Manifest.AbsolutePath = absolutePath;
                return;
            }

            string manifestFilePath = FileUtility.CombinePath(absolutePath, "manifest.json");
            if (File.Exists(manifestFilePath))
            {
                try
                {
                    Manifest = JsonConvert.DeserializeObject<ModManifest>(File.ReadAllText(manifestFilePath));
                }
                catch (JsonReaderException exception)
                {
                    Debug.LogWarning(exception);
                    Manifest = new ModManifest();
                }
                // DeserializeObject can return null, for example when the file holds just the JSON
                // literal null.
                if (Manifest == null)
                {
                    Manifest = new ModManifest();
                }
            }
            else
            {
                Manifest = new ModManifest();
            }

            // Assigned after deserialization, so the folder actually read replaces whatever path
            // deserialization left behind.
            Manifest.AbsolutePath = absolutePath;
            if (Manifest.Title.Count == 0)
            {
                Manifest.Title["en"] = FolderName;
            }

            // AbsoluteDirectory reads Manifest.AbsolutePath, so this lookup depends on the
            // assignment above having run first.
            string absoluteThumbPath = FileUtility.CombinePath(AbsoluteDirectory, "thumb.png");
            if (File.Exists(absoluteThumbPath))
            {
                // The 1x1 size is only a starting size, since LoadImage resizes the texture to the
                // decoded image; passing true drops the CPU-side copy after upload.
                Texture2D texture2D = new Texture2D(1, 1);
                texture2D.LoadImage(File.ReadAllBytes(absoluteThumbPath), true);
                Thumb = texture2D;
            }

            ProductVersion minVersion;
            ProductVersion maxVersion;
            // A bound that fails to parse is skipped rather than treated as a failure. The maximum
            // is checked against the last breaking version rather than the running one. With
            // product 3.1, last breaking 3.0 and Max "3.0", 3.0 > 3.0 is false, so the mod stays
            // valid.
            if (ProductVersion.TryParse(Manifest.SupportedGameVersion.Min, out minVersion) && ProductConfiguration.ProductVersion < minVersion)
            {
                Valid = false;
            }
            else if (ProductVersion.TryParse(Manifest.SupportedGameVersion.Max, out maxVersion) && ProductConfiguration.LastBreakingVersion > maxVersion)
            {
                Valid = false;
            }
            else
            {
                Valid = true;
            }
        }

        /// <summary>
        /// Null when the folder has no thumb.png.
        /// </summary>
        public Texture Thumb { get; private set; }

        public string AbsoluteDirectory
        {
            get { return Manifest.AbsolutePath; }
        }

        public UserGeneratedContentMetadata.Status LoadedStatus
        {
            get { return Manifest.LoadedStatus; }
            set { Manifest.LoadedStatus = value; }
        }

        public bool IsLoadedFromSteamUGC { get { return Manifest.LoadedStatus == UserGeneratedContentMetadata.Status.LoadedFromSteamUGC; } }

        /// <summary>
        /// Checked against the disk on each read, so it can change after construction.
        /// </summary>
        public bool Exists
        {
            get { return Directory.Exists(AbsoluteDirectory); }
        }

        public string Title { get { return Manifest.GetTitle(); } }

        public string Url
        {
            get
            {
                if (string.IsNullOrEmpty(Manifest.Url) && Manifest.IsSteamItem)
                {
                    // use the workshopUrl as a fallback if url is unset
                    return Manifest.WorkshopURL;
                }
                else
                {
                    return Manifest.Url;
                }
            }
        }

        public override string ToString()
        {
            return FolderName;
        }

        /// <summary>
        /// Language-keyed maps use case-insensitive keys, so "EN" and "en" name the same entry.
        /// </summary>
        public class ModManifest : UserGeneratedContentMetadataBase
        {
            public string ModVersion;
            public string Url;
            public VersionRange SupportedGameVersion;
            public Dictionary<string, string> Title = new Dictionary<string, string>(
                StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Description = new Dictionary<string, string>(
                StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// One shared list, passed as the tag set on every upload.
            /// </summary>
            private static List<string> s_workshopTags = new List<string>(new string[] { "Mod" });

            public ModManifest()
            {
                ContentType = UserGeneratedContentType.Mod;
            }

            /// <summary>
            /// The bounds are fields of a struct field, so these assignments change the manifest's
            /// own copy. A blank range ends up as Min = Max = the running version.
            /// </summary>
            public override void SetManifestDefaults()
            {
                base.SetManifestDefaults();
                if (string.IsNullOrEmpty(ModVersion))
                {
                    ModVersion = "1.0";
                }
                if (string.IsNullOrEmpty(SupportedGameVersion.Min))
                {
                    SupportedGameVersion.Min = ProductConfiguration.ProductVersion.ToString();
                }

                if (string.IsNullOrEmpty(SupportedGameVersion.Max))
                {
                    SupportedGameVersion.Max = ProductConfiguration.ProductVersion.ToString();
                }
            }

            /// <summary>
            /// Looks up the current language code first. If that is missing, it takes whatever
            /// value the dictionary enumerates first, which need not be English.
            /// </summary>
            public override string GetTitle()
            {
                string curLanguage = OEICommon.Localization.GetLanguageCode(StringTableManager.CurrentLanguage.EnumLanguage);

                if (Title.Count == 0)
                {
                    return "*Untitled Mod*";
                }

                string title;
                if (Title.TryGetValue(curLanguage, out title))
                {
                    return title;
                }

                // Must find first, 'string text in Title' returns a tuple
                return Title.Values.First();
            }

            /// <summary>
            /// Same lookup order as GetTitle, but an empty map yields an empty string instead of a
            /// placeholder.
            /// </summary>
            public override string GetDescription()
            {
                string curLanguage = OEICommon.Localization.GetLanguageCode(StringTableManager.CurrentLanguage.EnumLanguage);

                if (Description.Count == 0)
                {
                    return string.Empty;
                }

                string description;
                if (Description.TryGetValue(curLanguage, out description))
                {
                    return description;
                }

                // Must find first, 'string text in Description' returns a tuple
                return Description.Values.First();
            }

            /// <summary>
            /// Previews larger than 1 MiB (1,048,576 bytes) show a message box and return false
            /// before any Steam item field is set here.
            /// </summary>
            public override bool PrepareContentForSteamUpload(Steamworks.UGCUpdateHandle_t updateHandle)
            {
                base.PrepareContentForSteamUpload(updateHandle);
                string previewFile = GetSteamPreviewFileAbsolutePath();
                FileInfo previewFileInfo = new FileInfo(previewFile);
                if (previewFileInfo.Exists && previewFileInfo.Length > 1024 * 1024)
                {
                    Game.UI.UIWindowManager.ShowMessageBox(Game.UI.UIMessageBox.ButtonStyle.Ok, string.Empty, GuiStringTable.GetText(5211));
                    return false;
                }

                Steamworks.SteamUGC.SetItemPreview(updateHandle, previewFile);
                Steamworks.SteamUGC.SetItemTags(updateHandle, s_workshopTags);
                return true;
            }

            /// <summary>
            /// steam-thumb.jpg takes priority over thumb.png; if neither exists, the result is an
            /// empty string.
            /// </summary>
            private string GetSteamPreviewFileAbsolutePath()
            {
                string absoluteSteamPreviewImagePath = FileUtility.CombinePath(AbsolutePath, "thumb.png");
                string absolutePreviewImagePathOverride = FileUtility.CombinePath(AbsolutePath, "steam-thumb.jpg");
                
                if (File.Exists(absolutePreviewImagePathOverride))
                {
                    return absolutePreviewImagePathOverride;
                }

                if (File.Exists(absoluteSteamPreviewImagePath))
                {
                    return absoluteSteamPreviewImagePath;
                }
                
                return string.Empty;
            }
        }

        /// <summary>
        /// Both bounds stay strings and are parsed only when checked, so malformed text is ignored
        /// rather than rejected.
        /// </summary>
        public struct VersionRange
        {
            public string Min;
            public string Max;
        }
    }
}
