// Stand-in for Steamworks.NET and its SteamManager: no Steam client or store; a signed-in user, DLCs not owned, and the Workshop (and remote storage) as a local folder (env STEAM_WORKSHOP_DIR).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class SteamManager
{
    /// <summary>
    /// Always true in this stub; Steamworks.NET's SteamManager reports false when the Steam API
    /// could not start.
    /// </summary>
    public static bool Initialized => true;
}

namespace Steamworks
{
    public record struct AppId_t(uint m_AppId);
    public record struct PublishedFileId_t(ulong m_PublishedFileId);
    public record struct UGCUpdateHandle_t(ulong m_UGCUpdateHandle);
    public record struct UGCQueryHandle_t(ulong m_UGCQueryHandle);
    public record struct SteamAPICall_t(object Result);

    public enum EResult { k_EResultOK = 1 }
    public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }

    public record struct CreateItemResult_t(EResult m_eResult, PublishedFileId_t m_nPublishedFileId);
    public record struct SubmitItemUpdateResult_t(EResult m_eResult);
    public record struct SteamUGCQueryCompleted_t(UGCQueryHandle_t m_handle, uint m_unNumResultsReturned);
    public record struct SteamUGCDetails_t(PublishedFileId_t m_nPublishedFileId, string m_rgchTags);

    // Calls back in the next frame, as SteamAPI.RunCallbacks would.
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;

        public static CallResult<T> Create(APIDispatchDelegate func) => new CallResult<T> { _func = func };

        public void Set(SteamAPICall_t hAPICall) => EngineHost.Later(() => _func((T)hAPICall.Result, false));
    }

    public static class SteamUser
    {
        public static bool BLoggedOn() => true;
    }

    public static class SteamUtils
    {
        /// <summary>
        /// A fixed id in this stub, where Steam gives the id of the running app.
        /// </summary>
        public static AppId_t GetAppID() => new AppId_t(480);
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL) => Console.WriteLine("[Steam overlay] " + pchURL);
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) => false;
    }

    public static class SteamRemoteStorage
    {
        private static string Cloud => Path.Combine(SteamUGC.WorkshopDirectory, "cloud");

        public static bool FileExists(string pchFile) => File.Exists(Path.Combine(Cloud, pchFile));

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            Directory.CreateDirectory(Cloud);
            File.WriteAllBytes(Path.Combine(Cloud, pchFile), pvData[..cubData]);
            return true;
        }
    }

    // The Workshop as a folder: <id>/item.json (title, description, tags) and content/; every item there is subscribed and installed.
    public static class SteamUGC
    {
        private class ItemInfo
        {
            public string title, description;
            public string[] tags;
            internal string content, preview;
        }

        private static readonly Dictionary<ulong, ItemInfo> s_updates = new Dictionary<ulong, ItemInfo>();
        private static PublishedFileId_t[] s_queried;

        internal static string WorkshopDirectory => Environment.GetEnvironmentVariable("STEAM_WORKSHOP_DIR") ?? Path.Combine(AppContext.BaseDirectory, "Workshop");

        private static string ItemDirectory(PublishedFileId_t id) => Path.Combine(WorkshopDirectory, id.m_PublishedFileId.ToString());

        private static ulong[] Items() => Directory.CreateDirectory(WorkshopDirectory).GetDirectories()
            .Where(dir => File.Exists(Path.Combine(dir.FullName, "item.json"))).Select(dir => ulong.Parse(dir.Name)).OrderBy(id => id).ToArray();

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType) =>
            new SteamAPICall_t(new CreateItemResult_t(EResult.k_EResultOK, new PublishedFileId_t(Items().DefaultIfEmpty(1000UL).Max() + 1)));

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            s_updates[nPublishedFileID.m_PublishedFileId] = new ItemInfo();
            return new UGCUpdateHandle_t(nPublishedFileID.m_PublishedFileId);
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) => Update(handle, info => info.title = pchTitle);
        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) => Update(handle, info => info.description = pchDescription);
        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags) => Update(updateHandle, info => info.tags = pTags.ToArray());
        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) => Update(handle, info => info.preview = pszPreviewFile);
        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) => Update(handle, info => info.content = pszContentFolder);

        private static bool Update(UGCUpdateHandle_t handle, Action<ItemInfo> set)
        {
            set(s_updates[handle.m_UGCUpdateHandle]);
            return true;
        }

        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            // The whole item is written at once, so an update with no content or preview set
            // throws here, whereas Steam changes only the fields that were set.
            s_updates.Remove(handle.m_UGCUpdateHandle, out var info);
            var target = ItemDirectory(new PublishedFileId_t(handle.m_UGCUpdateHandle));
            Directory.CreateDirectory(Path.Combine(target, "content"));
            foreach (var file in Directory.GetFiles(info.content))
                File.Copy(file, Path.Combine(target, "content", Path.GetFileName(file)), true);
            File.Copy(info.preview, Path.Combine(target, "preview" + Path.GetExtension(info.preview)), true);
            File.WriteAllText(Path.Combine(target, "item.json"), JsonUtility.ToJson(info));
            return new SteamAPICall_t(new SubmitItemUpdateResult_t(EResult.k_EResultOK));
        }

        public static uint GetNumSubscribedItems() => (uint)Items().Length;

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            var items = Items().Take((int)cMaxEntries).Select(id => new PublishedFileId_t(id)).ToArray();
            items.CopyTo(pvecPublishedFileID, 0);
            return (uint)items.Length;
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            pchFolder = Path.Combine(ItemDirectory(nPublishedFileID), "content");
            punSizeOnDisk = 0;
            punTimeStamp = 0;
            return Directory.Exists(pchFolder);
        }

        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            s_queried = pvecPublishedFileID.Take((int)unNumPublishedFileIDs).ToArray();
            // One query at a time here: the handle is always 1 and a new request replaces the
            // remembered ids.
            return new UGCQueryHandle_t(1);
        }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle) => new SteamAPICall_t(new SteamUGCQueryCompleted_t(handle, (uint)s_queried.Length));

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            var info = JsonUtility.FromJson<ItemInfo>(File.ReadAllText(Path.Combine(ItemDirectory(s_queried[index]), "item.json")));
            pDetails = new SteamUGCDetails_t(s_queried[index], string.Join(",", info.tags));
            return true;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) => true;
    }
}
