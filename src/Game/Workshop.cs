/*
 * Holds the manifest data for user-generated content, whether local or from Steam; it is
 * serialized with Newtonsoft.Json, and the JsonIgnore members stay out of the file. The abstract
 * base adds what the Steam uploader needs: a title and description, a default private visibility,
 * saving the manifest into a folder or a zip archive, and staging content for SteamUGC, with
 * archives unzipped into a temporary folder first.
 */
using System.IO;
using System.Text;
using Ionic.Zip;
using Onyx;
using Steamworks;
using UnityEngine;

using Newtonsoft.Json;

namespace Game
{
	/// <summary>
	/// Mostly data manifest types, but it's also used for Steam Workshop.
	/// </summary>
	
	public class UserGeneratedContentMetadata
	{
		public UserGeneratedContentMetadata()
		{
		}

		/// <summary>
		/// Builds metadata from one Steam query result; if that result can't be read, the id stays
		/// 0 and LoadedStatus keeps its default, Local.
		/// </summary>
		public UserGeneratedContentMetadata(UGCQueryHandle_t queryHandle, uint queryIndex)
		{
			SteamUGCDetails_t details = default(SteamUGCDetails_t);
			if (SteamUGC.GetQueryUGCResult(queryHandle, queryIndex, ref details))
			{
				this.SteamItemID = details.m_nPublishedFileId.m_PublishedFileId;
				this.LoadedStatus = UserGeneratedContentMetadata.Status.MetadataOnly;
			}
		}

		[JsonIgnore]
		public string ManifestPath
		{
			get
			{
				return FileUtility.CombinePath(this.AbsolutePath, "manifest.json");
			}
		}

		[JsonIgnore]
		public bool IsSteamItem
		{
			get
			{
				// Zero means no Steam item yet, and the uploader uses this to choose between
				// creating and updating.
				return this.SteamItemID > 0uL;
			}
		}

		[JsonIgnore]
		public string WorkshopURL
		{
			get
			{
				if (this.IsSteamItem)
				{
					// The id is formatted with the invariant culture.
					return "https://steamcommunity.com/sharedfiles/filedetails/?id=" + ULongUtils.ToStringInvariant(this.SteamItemID);
				}
				return string.Empty;
			}
		}

		public UserGeneratedContentType ContentType;

		[JsonIgnore]
		public string AbsolutePath;

		public ulong SteamItemID;

		[JsonIgnore]
		public UserGeneratedContentMetadata.Status LoadedStatus;

		public string Author;

		public enum Status
		{
			Local,
			LoadedFromSteamUGC,
			MetadataOnly,
			PackagedWithGame
		}
	}

	public abstract class UserGeneratedContentMetadataBase : UserGeneratedContentMetadata
	{
		public abstract string GetTitle();

		public abstract string GetDescription();

		public UserGeneratedContentMetadataBase()
		{
		}

		public UserGeneratedContentMetadataBase(UGCQueryHandle_t queryHandle, uint queryIndex) : base(queryHandle, queryIndex)
		{
		}

		public virtual ERemoteStoragePublishedFileVisibility DefaultVisibility
		{
			get
			{
				return ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
			}
		}

		public void SaveManifest()
		{
			string value = JsonConvert.SerializeObject(this, Formatting.Indented);
			// An AbsolutePath with an extension is treated as a zip archive; otherwise it is a
			// folder holding manifest.json.
			if (Path.HasExtension(this.AbsolutePath))
			{
				string text = FileUtility.CombinePath(Application.temporaryCachePath, "manifest.json");
				File.WriteAllText(text, value);
				using (ZipFile zipFile = new ZipFile(this.AbsolutePath, Encoding.UTF8))
				{
					// The old manifest entry is removed before the fresh copy is added at the
					// archive root, and the temporary file is deleted afterwards.
					zipFile.RemoveEntry("manifest.json");
					zipFile.AddFile(text, string.Empty);
					zipFile.Save();
				}
				File.Delete(text);
				return;
			}
			File.WriteAllText(this.ManifestPath, value);
		}

		public virtual void SetManifestDefaults()
		{
			// Only an empty author is filled in, using the current Steam persona name.
			if (string.IsNullOrEmpty(this.Author))
			{
				this.Author = SteamFriends.GetPersonaName();
			}
		}

		public virtual bool PrepareContentForSteamUpload(UGCUpdateHandle_t updateHandle)
		{
			// Archives are extracted into a cleared temporary folder because SetItemContent takes
			// a directory; folders are passed as they are.
			if (Path.HasExtension(this.AbsolutePath))
			{
				string path = FileUtility.CombinePath(Application.temporaryCachePath, "steamupload");
				FileUtility.ClearDirectory(path);
				using (ZipFile zipFile = new ZipFile(this.AbsolutePath, Encoding.UTF8))
				{
					zipFile.ExtractAll(path);
				}
				SteamUGC.SetItemContent(updateHandle, path);
				return true;
			}
			SteamUGC.SetItemContent(updateHandle, this.AbsolutePath);
			return true;
		}
	}
}
