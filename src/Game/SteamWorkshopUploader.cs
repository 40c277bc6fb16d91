/*
 * Uploads one piece of user content to the Steam Workshop at a time, with s_currentContent acting
 * as the busy flag. New content first goes through SteamUGC.CreateItem, whose callback stores the
 * new item id, saves the manifest and sets the title, description, language and visibility. It
 * then joins the path used for existing items: stage the content, call SubmitItemUpdate, and poll
 * progress into a progress bar until the submit callback reports the outcome and clears all static
 * state. The CallResult fields hold the pending calls until their callbacks run.
 */
using Ionic.Zip;
using System;
using System.Collections;
using System.IO;
using Game.UI;
using Steamworks;
using UnityEngine;

namespace Game
{
	public static class SteamWorkshopUploader
	{
		/// <summary>
		/// Content being uploaded; non-null means an upload is in progress, and a second call
		/// throws.
		/// </summary>
		private static UserGeneratedContentMetadataBase s_currentContent;

		/// <summary>
		/// Change desc passed to Steam's submit update result.
		/// </summary>
		private static string s_changeDesc;

		/// <summary>
		/// Callback for when Steam's SubmitItemUpdate API comes back. (per-update submit)
		/// </summary>
		private static CallResult<SubmitItemUpdateResult_t> s_workshopSubmitCall;

		/// <summary>
		/// Callback for when the Steam Create Item workshop API comes back. (for new uploads to the workshop)
		/// </summary>
		private static CallResult<CreateItemResult_t> s_workshopCreateCall;

		/// <summary>
		/// Progress window for the submit step; the polling coroutine stops once the finish
		/// callback clears this field.
		/// </summary>
		private static UIProgressBarManager s_workshopUploadProgressBar;

		public static void UploadToSteamWorkshop(UserGeneratedContentMetadataBase content, string changeDesc)
		{
			// Only one upload can be in flight, because all progress and callback state is static.
			if (SteamWorkshopUploader.s_currentContent != null)
			{
				throw new InvalidOperationException("Already uploading a Workshop item");
			}
			SteamWorkshopUploader.s_currentContent = content;
			SteamWorkshopUploader.s_changeDesc = changeDesc;
			// Content that already has a Steam item id skips creation and goes straight to an
			// update.
			if (content.IsSteamItem)
			{
				SteamWorkshopUploader.UpdateExistingSteamWorkshopItem();
				return;
			}
			SteamAPICall_t hAPICall = SteamUGC.CreateItem(new AppId_t(560130u), EWorkshopFileType.k_EWorkshopFileTypeCommunity);
			SteamWorkshopUploader.s_workshopCreateCall = CallResult<CreateItemResult_t>.Create(new CallResult<CreateItemResult_t>.APIDispatchDelegate(SteamWorkshopUploader.OnSteamWorkshopItemCreated));
			// The result arrives later in OnSteamWorkshopItemCreated, once Steam callbacks are
			// run.
			SteamWorkshopUploader.s_workshopCreateCall.Set(hAPICall, null);
		}

		private static void UpdateExistingSteamWorkshopItem()
		{
			UGCUpdateHandle_t updateHandle = SteamUGC.StartItemUpdate(new AppId_t(560130u), new PublishedFileId_t(SteamWorkshopUploader.s_currentContent.SteamItemID));
			// If staging fails, the upload is dropped by clearing the busy flag without
			// submitting.
			if (SteamWorkshopUploader.s_currentContent.PrepareContentForSteamUpload(updateHandle))
			{
				SteamWorkshopUploader.SubmitWorkshopItemUpdate(updateHandle);
				return;
			}
			SteamWorkshopUploader.s_currentContent = null;
		}

		private static void OnSteamWorkshopItemCreated(CreateItemResult_t result, bool ioFailure)
		{
			if (ioFailure)
			{
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty, "I/O Failure");
				return;
			}
			if (result.m_eResult != EResult.k_EResultOK)
			{
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty, result.m_eResult.ToString());
				return;
			}
			// The new id is written before saving, so the manifest on disk records it and later
			// uploads take the update path.
			SteamWorkshopUploader.s_currentContent.SteamItemID = result.m_nPublishedFileId.m_PublishedFileId;
			SteamWorkshopUploader.s_currentContent.SetManifestDefaults();
			SteamWorkshopUploader.s_currentContent.SaveManifest();
			// Mod manifests also trigger ModManager.Refresh after the save.
			if (SteamWorkshopUploader.s_currentContent is ModData.ModManifest)
			{
				ModManager.Refresh();
			}
			// Title, description, language and visibility are set only on this path; the
			// existing-item path doesn't set them here.
			UGCUpdateHandle_t updateHandle = SteamUGC.StartItemUpdate(new AppId_t(560130u), result.m_nPublishedFileId);
			SteamUGC.SetItemTitle(updateHandle, SteamWorkshopUploader.s_currentContent.GetTitle());
			SteamUGC.SetItemDescription(updateHandle, SteamWorkshopUploader.s_currentContent.GetDescription());
			SteamUGC.SetItemUpdateLanguage(updateHandle, StringTableManager.CurrentLanguage.SteamAPICode);
			SteamUGC.SetItemVisibility(updateHandle, SteamWorkshopUploader.s_currentContent.DefaultVisibility);
			if (SteamWorkshopUploader.s_currentContent.PrepareContentForSteamUpload(updateHandle))
			{
				SteamWorkshopUploader.SubmitWorkshopItemUpdate(updateHandle);
				return;
			}
			SteamWorkshopUploader.s_workshopCreateCall = null;
			SteamWorkshopUploader.s_currentContent = null;
		}

		private static void SubmitWorkshopItemUpdate(UGCUpdateHandle_t updateHandle)
		{
			SteamAPICall_t hAPICall = SteamUGC.SubmitItemUpdate(updateHandle, SteamWorkshopUploader.s_changeDesc);
			SteamWorkshopUploader.s_workshopSubmitCall = CallResult<SubmitItemUpdateResult_t>.Create(new CallResult<SubmitItemUpdateResult_t>.APIDispatchDelegate(SteamWorkshopUploader.OnSteamWorkshopUploadFinished));
			SteamWorkshopUploader.s_workshopSubmitCall.Set(hAPICall, null);
			// The progress bar is created after the submit is registered, and the polling
			// coroutine runs on it.
			SteamWorkshopUploader.s_workshopUploadProgressBar = UIWindowManager.ShowProgressBar(DatabaseString.Empty);
			SteamWorkshopUploader.s_workshopUploadProgressBar.StartCoroutine(SteamWorkshopUploader.SteamWorkshopUploadProgressRoutine(updateHandle));
		}

		private static IEnumerator SteamWorkshopUploadProgressRoutine(UGCUpdateHandle_t updateHandle)
		{
			while (SteamWorkshopUploader.s_workshopUploadProgressBar != null)
			{
				ulong bytesProcessed = 0uL;
				ulong bytesTotal = 0uL;
				EItemUpdateStatus itemUpdateProgress = SteamUGC.GetItemUpdateProgress(updateHandle, ref bytesProcessed, ref bytesTotal);
				// Progress is a fraction: 512 of 2048 bytes gives 0.25. The label shows both byte
				// counts through a GUI format string.
				SteamWorkshopUploader.s_workshopUploadProgressBar.SetProgress(bytesProcessed / (float)bytesTotal);
				SteamWorkshopUploader.s_workshopUploadProgressBar.SetProgressLabel(GuiStringTable.Format(451, new object[]
				{
					bytesProcessed,
					bytesTotal
				}));
				yield return null;
				// The status is checked after the yield, so one more frame is drawn before an
				// invalid status ends the loop; otherwise the loop ends when the finish callback
				// nulls the bar.
				if (itemUpdateProgress == EItemUpdateStatus.k_EItemUpdateStatusInvalid)
				{
					break;
				}
			}
			yield break;
		}

		private static void OnSteamWorkshopUploadFinished(SubmitItemUpdateResult_t result, bool ioFailure)
		{
			// The bar is hidden and cleared first, which also ends the polling loop.
			SteamWorkshopUploader.s_workshopUploadProgressBar.HideWindow(false);
			SteamWorkshopUploader.s_workshopUploadProgressBar = null;
			if (ioFailure)
			{
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty, "I/O Failure");
			}
			else if (result.m_eResult == EResult.k_EResultLimitExceeded)
			{
				// LimitExceeded gets its own GUI message; other failures show the raw result name.
				string text = GuiStringTable.GetText(5209);
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty, text);
			}
			else if (result.m_eResult != EResult.k_EResultOK)
			{
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty, result.m_eResult.ToString());
			}
			else
			{
				// On success the item's Workshop page is opened.
				SteamManager.OpenWebUrl(SteamWorkshopUploader.s_currentContent.WorkshopURL);
			}
			// All static state is reset whatever the outcome, so another upload can begin.
			SteamWorkshopUploader.s_workshopCreateCall = null;
			SteamWorkshopUploader.s_workshopSubmitCall = null;
			SteamWorkshopUploader.s_currentContent = null;
		}
	}
}
