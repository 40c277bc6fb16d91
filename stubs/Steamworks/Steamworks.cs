// Stands in for Steamworks.NET: the Steam client is not running, so no user is signed in, nothing is subscribed or installed, and no call is sent.
using System.Collections.Generic;

namespace Steamworks
{
	public enum EResult { k_EResultOK = 1, k_EResultLimitExceeded = 25 }
	public enum EItemUpdateStatus { k_EItemUpdateStatusInvalid = 0 }
	public enum ERemoteStoragePublishedFileVisibility { k_ERemoteStoragePublishedFileVisibilityPublic = 0, k_ERemoteStoragePublishedFileVisibilityPrivate = 2 }
	public enum EUGCMatchingUGCType { k_EUGCMatchingUGCType_Items_ReadyToUse = 2 }
	public enum EUGCQuery { k_EUGCQuery_RankedByVote = 0 }
	public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }

	public struct AppId_t { public uint m_AppId; public AppId_t(uint value) { m_AppId = value; } }
	/// <summary>
	/// IsValid here only tests for a non-zero id. The Steamworks.NET CSteamID also checks the id's
	/// account type and universe, so some non-zero ids that pass here fail there.
	/// </summary>
	public struct CSteamID { public ulong m_SteamID; public bool IsValid() { return m_SteamID != 0; } }
	public struct SteamAPICall_t { public ulong m_SteamAPICall; }
	public struct UGCQueryHandle_t { public ulong m_UGCQueryHandle; }
	public struct UGCUpdateHandle_t { public ulong m_UGCUpdateHandle; }

	public struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;
		public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
		public static explicit operator PublishedFileId_t(ulong value) { return new PublishedFileId_t(value); }
	}

	public struct ItemInstalled_t { public AppId_t m_unAppID; public PublishedFileId_t m_nPublishedFileId; }
	public struct CreateItemResult_t { public EResult m_eResult; public PublishedFileId_t m_nPublishedFileId; }
	public struct SubmitItemUpdateResult_t { public EResult m_eResult; }
	public struct RemoteStorageUnsubscribePublishedFileResult_t { public EResult m_eResult; }
	public struct SteamUGCQueryCompleted_t { public uint m_unNumResultsReturned; }
	public struct SteamUGCDetails_t { public PublishedFileId_t m_nPublishedFileId; }

	// Steam posts nothing while its client is not running, so registered callbacks never fire.
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);
		readonly DispatchDelegate m_func;
		Callback(DispatchDelegate func) { m_func = func; }
		/// <summary>
		/// Create only keeps the delegate. Steamworks.NET's Create also registers it with its
		/// callback dispatcher, which is how posted callbacks reach it.
		/// </summary>
		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
	}

	// A call result fires when its call completes; calls made without the client are invalid and never complete.
	public class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		APIDispatchDelegate m_func;
		SteamAPICall_t m_call;
		CallResult(APIDispatchDelegate func) { m_func = func; }
		public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T>(func); }
		/// <summary>
		/// Set only records the handle and delegate. In Steamworks.NET it registers the call, so
		/// the delegate runs once the call completes.
		/// </summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null) { if (func != null) m_func = func; m_call = hAPICall; }
		public void Cancel() { m_call = default(SteamAPICall_t); }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return string.Empty; }
		public static bool SetRichPresence(string key, string value) { return false; }
		public static void ClearRichPresence() { }
	}

	// Achievements are set and stored through the client; without it every call fails.
	public static class SteamUserStats
	{
		public static bool SetAchievement(string name) { return false; }
		public static bool ClearAchievement(string name) { return false; }
		public static bool StoreStats() { return false; }
	}

	public static class SteamUGC
	{
		public static uint GetNumSubscribedItems() { return 0; }
		public static uint GetSubscribedItems(PublishedFileId_t[] publishedFileIds, uint maxEntries) { return 0; }

		public static bool GetItemInstallInfo(PublishedFileId_t publishedFileId, out ulong sizeOnDisk, out string folder, uint folderSize, out uint timeStamp)
		{
			sizeOnDisk = 0; folder = null; timeStamp = 0;
			return false;
		}

		public static SteamAPICall_t SubscribeItem(PublishedFileId_t publishedFileId) { return default(SteamAPICall_t); }
		public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t publishedFileId) { return default(SteamAPICall_t); }
		public static SteamAPICall_t CreateItem(AppId_t consumerAppId, EWorkshopFileType fileType) { return default(SteamAPICall_t); }

		/// <summary>
		/// The query handle returned is 0, unlike Steamworks.NET, whose invalid query handle has
		/// all bits set.
		/// </summary>
		public static UGCQueryHandle_t CreateQueryAllUGCRequest(EUGCQuery queryType, EUGCMatchingUGCType matchingFileType, AppId_t creatorAppId, AppId_t consumerAppId, uint page) { return default(UGCQueryHandle_t); }
		public static bool AddRequiredTag(UGCQueryHandle_t handle, string tagName) { return false; }
		public static bool AddRequiredKeyValueTag(UGCQueryHandle_t handle, string key, string value) { return false; }
		public static bool SetReturnKeyValueTags(UGCQueryHandle_t handle, bool returnKeyValueTags) { return false; }
		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle) { return default(SteamAPICall_t); }
		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, ref SteamUGCDetails_t details) { return false; }
		public static uint GetQueryUGCNumKeyValueTags(UGCQueryHandle_t handle, uint index) { return 0; }

		public static bool GetQueryUGCKeyValueTag(UGCQueryHandle_t handle, uint index, uint keyValueTagIndex, out string key, uint keySize, out string value, uint valueSize)
		{
			key = null; value = null;
			return false;
		}

		public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) { return false; }

		/// <summary>
		/// Likewise, the update handle is 0 here rather than Steamworks.NET's all-bits-set invalid
		/// update handle.
		/// </summary>
		public static UGCUpdateHandle_t StartItemUpdate(AppId_t consumerAppId, PublishedFileId_t publishedFileId) { return default(UGCUpdateHandle_t); }
		public static bool SetItemTitle(UGCUpdateHandle_t handle, string title) { return false; }
		public static bool SetItemDescription(UGCUpdateHandle_t handle, string description) { return false; }
		public static bool SetItemUpdateLanguage(UGCUpdateHandle_t handle, string language) { return false; }
		public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility visibility) { return false; }
		public static bool SetItemTags(UGCUpdateHandle_t handle, IList<string> tags) { return false; }
		public static bool SetItemContent(UGCUpdateHandle_t handle, string contentFolder) { return false; }
		public static bool SetItemPreview(UGCUpdateHandle_t handle, string previewFile) { return false; }
		public static bool AddItemKeyValueTag(UGCUpdateHandle_t handle, string key, string value) { return false; }
		public static bool RemoveItemKeyValueTags(UGCUpdateHandle_t handle, string key) { return false; }
		public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string changeNote) { return default(SteamAPICall_t); }

		public static EItemUpdateStatus GetItemUpdateProgress(UGCUpdateHandle_t handle, ref ulong bytesProcessed, ref ulong bytesTotal)
		{
			bytesProcessed = 0; bytesTotal = 0;
			return EItemUpdateStatus.k_EItemUpdateStatusInvalid;
		}
	}
}
