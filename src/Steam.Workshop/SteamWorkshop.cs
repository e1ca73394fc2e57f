/*
 * Uploads items to the Steam Workshop and installs subscribed items through Steamworks call
 * results. An upload stages the data and preview in a persistent folder and creates an item; a
 * stored closure then fills in and submits the item's details. A failure or the submit result
 * shows a message and unlocks the upload button. Downloading queries the details of every
 * subscribed item and installs them one at a time. It waits on fetchedContent until the matching
 * generator has registered each item, then raises OnAllItemsDownloaded.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Localization;
using Steam.Workshop;
using Steamworks;
using UnityEngine;

public class SteamWorkshop : MonoBehaviour
{
    public static SteamWorkshop singleton;
    public static event Action<string, string[]> OnItemDownloaded;
    public static event Action OnAllItemsDownloaded;
    public static event Action<int> OnItemsDownloadStarted;

    /// <summary>
    /// Set false before an item is handed to a loader or generator, and set true again by that
    /// generator.
    /// </summary>
    public bool fetchedContent;

    private CallResult<CreateItemResult_t> _createItemResult;
    private CallResult<SubmitItemUpdateResult_t> _submitItemResult;
    private CallResult<SteamUGCQueryCompleted_t> _queryResult;

    /// <summary>
    /// Closure from the latest SaveToWorkshop call, run once the item exists.
    /// </summary>
    private Action<UGCUpdateHandle_t> _submitItem;

    private void Awake()
    {
        singleton = this;
        _createItemResult = CallResult<CreateItemResult_t>.Create(OnItemCreated);
        _submitItemResult = CallResult<SubmitItemUpdateResult_t>.Create(OnItemSubmitted);
        _queryResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnQueryCompleted);
    }

    public void SaveToWorkshop(string fileName, byte[] data, string title, string description, string[] tags, string imagePath)
    {
        // For example, chair.bin is staged in WorkshopUpload/chair under persistent data.
        var contentFolder = Path.Combine(Application.persistentDataPath, "WorkshopUpload", Path.GetFileNameWithoutExtension(fileName));
        Directory.CreateDirectory(contentFolder);
        File.WriteAllBytes(Path.Combine(contentFolder, fileName), data);
        File.Copy(imagePath, Path.Combine(contentFolder, Path.GetFileName(imagePath)), true);
        SteamRemoteStorage.FileWrite(fileName, data, data.Length);
        _submitItem = handle =>
        {
            SteamUGC.SetItemTitle(handle, title);
            SteamUGC.SetItemDescription(handle, description);
            SteamUGC.SetItemTags(handle, tags);
            SteamUGC.SetItemPreview(handle, imagePath);
            SteamUGC.SetItemContent(handle, contentFolder);
            _submitItemResult.Set(SteamUGC.SubmitItemUpdate(handle, title));
        };
        _createItemResult.Set(SteamUGC.CreateItem(SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeCommunity));
    }

    private void OnItemCreated(CreateItemResult_t result, bool ioFailure)
    {
        if (ioFailure || result.m_eResult != EResult.k_EResultOK)
        {
            EndUpload(false);
            return;
        }
        // Creation succeeded, so the stored closure sets the metadata on a fresh update handle and
        // submits it.
        _submitItem(SteamUGC.StartItemUpdate(SteamUtils.GetAppID(), result.m_nPublishedFileId));
    }

    private void OnItemSubmitted(SubmitItemUpdateResult_t result, bool ioFailure) => EndUpload(!ioFailure && result.m_eResult == EResult.k_EResultOK);

    private void EndUpload(bool success)
    {
        UploadMessagesManager.instance.ShowNotificationMessage(success ? WorkshopMessagesFields.UploadSuccess : WorkshopMessagesFields.UploadFailed);
        MaterialsUploadUI.instance.UnlockButton();
    }

    public void GetSubscribedItems()
    {
        // The array is sized from the subscribed count; count is how many entries Steam actually
        // filled in.
        var items = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
        var count = SteamUGC.GetSubscribedItems(items, (uint)items.Length);
        OnItemsDownloadStarted?.Invoke((int)count);
        _queryResult.Set(SteamUGC.SendQueryUGCRequest(SteamUGC.CreateQueryUGCDetailsRequest(items, count)));
    }

    /// <summary>
    /// On an I/O failure the count is 0, so the coroutine only releases the query and reports all
    /// items downloaded.
    /// </summary>
    private void OnQueryCompleted(SteamUGCQueryCompleted_t result, bool ioFailure) => StartCoroutine(DownloadItems(result, ioFailure ? 0 : result.m_unNumResultsReturned));

    private IEnumerator DownloadItems(SteamUGCQueryCompleted_t result, uint count)
    {
        for (uint i = 0; i < count; i++)
        {
            // Items without details, or not installed locally, are skipped.
            if (!SteamUGC.GetQueryUGCResult(result.m_handle, i, out var details) ||
                !SteamUGC.GetItemInstallInfo(details.m_nPublishedFileId, out _, out var folder, 1024, out _)) continue;

            var tags = details.m_rgchTags.Split(',');
            var dataFile = Directory.GetFiles(folder, "*.bin").FirstOrDefault();
            // The first matching tag wins, checked in the order furniture, Wallpaper, Floor. Items
            // with no .bin file or none of these tags are skipped.
            var kind = tags.Contains("furniture") ? "Furniture" : tags.Contains("Wallpaper") ? "Wallpapers" : tags.Contains("Floor") ? "Floors" : null;
            if (dataFile == null || kind == null) continue;

            var itemName = Path.GetFileNameWithoutExtension(dataFile);
            // The name comes from the .bin file. For example, oak.bin tagged Floor is copied to
            // Floors/Workshop/oak under the data path and to WorkshopFloors/oak.bin, where
            // GenerateFloorSo reads it.
            var itemFolder = Application.dataPath + "/" + kind + "/Workshop/" + itemName;
            var binaryFolder = kind == "Furniture" ? "WorkshopItems/" : "Workshop" + kind + "/";
            Directory.CreateDirectory(itemFolder);
            foreach (var file in Directory.GetFiles(folder))
                File.Copy(file, itemFolder + "/" + Path.GetFileName(file), true);
            Directory.CreateDirectory(binaryFolder);
            File.Copy(dataFile, binaryFolder + itemName + ".bin", true);

            OnItemDownloaded?.Invoke(itemName, tags);
            // Reset before dispatch; the wait at the end of the loop holds until the generator
            // sets it, so items install one at a time.
            fetchedContent = false;
            if (kind == "Furniture")
                ModelLoader.instance.LoadModel(Directory.GetFiles(itemFolder, "*.obj").FirstOrDefault(), itemName, tags);
            else if (kind == "Wallpapers")
                WallpaperSoGenerator.instance.GenerateSo(itemName);
            else
                WallpaperSoGenerator.instance.GenerateFloorSo(itemName);

            while (!fetchedContent) yield return null;
        }
        // Released only after every result has been read from this handle.
        SteamUGC.ReleaseQueryUGCRequest(result.m_handle);
        OnAllItemsDownloaded?.Invoke();
    }
}
