// Stand-in for Steamworks.NET and its SteamManager: no Steam client or store; a signed-in user, DLCs not owned, and the Workshop (and remote storage) as a local folder (env STEAM_WORKSHOP_DIR).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class SteamManager
{
    public static bool Initialized => true;
}

namespace Steamworks
{
    public record struct AppId_t(uint m_AppId);
    public record struct PublishedFileId_t(ulong m_PublishedFileId);
    public record struct UGCUpdateHandle_t(ulong m_UGCUpdateHandle);
    public record struct UGCQueryHandle_t(ulong m_UGCQueryHandle);

    public struct SteamAPICall_t
    {
        internal object Result;
    }

    public enum EResult { k_EResultOK = 1, k_EResultFileNotFound = 9 }
    public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle;
        public uint m_unNumResultsReturned;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public string m_rgchTags;
    }

    /// <summary>Calls back in the next frame, as SteamAPI.RunCallbacks would.</summary>
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T> { _func = func };

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            var handler = func ?? _func;
            EngineHost.Later(() => handler?.Invoke(hAPICall.Result is T result ? result : default, !(hAPICall.Result is T)));
        }
    }

    public static class SteamUser
    {
        public static bool BLoggedOn() => true;
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(480);
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL) => Console.WriteLine("[Steam overlay] " + pchURL);
    }

    public static class SteamApps
    {
        private static readonly HashSet<AppId_t> s_owned = new HashSet<AppId_t>();

        public static bool BIsDlcInstalled(AppId_t appID) => s_owned.Contains(appID);

        /// <summary>Stand-in only, for a test's own code: marks a DLC bought until the engine resets. No start, command or setting calls it.</summary>
        public static void MarkDlcOwnedForTest(AppId_t appID)
        {
            if (s_owned.Count == 0) EngineHost.Resetting += s_owned.Clear;
            s_owned.Add(appID);
        }
    }

    public static class SteamRemoteStorage
    {
        private static string Cloud => Path.Combine(SteamUGC.WorkshopDirectory, "cloud");

        public static bool FileExists(string pchFile) => File.Exists(Path.Combine(Cloud, pchFile));

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            Directory.CreateDirectory(Cloud);
            File.WriteAllBytes(Path.Combine(Cloud, pchFile), pvData.Take(cubData).ToArray());
            return true;
        }
    }

    /// <summary>The Workshop as a folder: each item is a sub-folder named by its id, holding item.json (title, description, tags), preview.* and content/. Every item there is subscribed and installed.</summary>
    public static class SteamUGC
    {
        private class ItemInfo
        {
            public string title = "", description = "";
            public string[] tags = Array.Empty<string>();
            internal string preview, content;
        }

        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };
        private static readonly Dictionary<ulong, ItemInfo> s_updates = new Dictionary<ulong, ItemInfo>();
        private static readonly Dictionary<ulong, PublishedFileId_t[]> s_queries = new Dictionary<ulong, PublishedFileId_t[]>();
        private static string s_directory;
        private static ulong s_lastQuery;

        public static string WorkshopDirectory
        {
            get => s_directory ?? (Environment.GetEnvironmentVariable("STEAM_WORKSHOP_DIR") is { Length: > 0 } dir ? dir : Path.Combine(AppContext.BaseDirectory, "Workshop"));
            set => s_directory = value;
        }

        private static string ItemDirectory(PublishedFileId_t id) => Path.Combine(WorkshopDirectory, id.m_PublishedFileId.ToString());

        private static ulong[] Items() => !Directory.Exists(WorkshopDirectory) ? Array.Empty<ulong>() :
            Directory.GetDirectories(WorkshopDirectory).Where(dir => File.Exists(Path.Combine(dir, "item.json")))
                .Select(dir => ulong.TryParse(Path.GetFileName(dir), out var id) ? id : 0).Where(id => id > 0).OrderBy(id => id).ToArray();

        private static SteamAPICall_t Call(object result) => new SteamAPICall_t { Result = result };

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            var id = new PublishedFileId_t(Items().DefaultIfEmpty(1000UL).Max() + 1);
            Directory.CreateDirectory(ItemDirectory(id));
            return Call(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = id });
        }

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
            if (!s_updates.TryGetValue(handle.m_UGCUpdateHandle, out var info)) return false;
            set(info);
            return true;
        }

        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            var id = new PublishedFileId_t(handle.m_UGCUpdateHandle);
            if (!s_updates.Remove(handle.m_UGCUpdateHandle, out var info) || !Directory.Exists(info.content))
                return Call(new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFileNotFound });

            var target = ItemDirectory(id);
            Directory.CreateDirectory(Path.Combine(target, "content"));
            foreach (var file in Directory.GetFiles(info.content))
                File.Copy(file, Path.Combine(target, "content", Path.GetFileName(file)), true);
            if (info.preview != null)
                File.Copy(info.preview, Path.Combine(target, "preview" + Path.GetExtension(info.preview)), true);
            File.WriteAllText(Path.Combine(target, "item.json"), JsonSerializer.Serialize(info, s_json));
            return Call(new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultOK });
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
            s_queries[++s_lastQuery] = pvecPublishedFileID.Take((int)unNumPublishedFileIDs).ToArray();
            return new UGCQueryHandle_t(s_lastQuery);
        }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle) => Call(new SteamUGCQueryCompleted_t
        {
            m_handle = handle, m_unNumResultsReturned = (uint)s_queries[handle.m_UGCQueryHandle].Length
        });

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            var id = s_queries[handle.m_UGCQueryHandle][index];
            var file = Path.Combine(ItemDirectory(id), "item.json");
            var info = File.Exists(file) ? JsonSerializer.Deserialize<ItemInfo>(File.ReadAllText(file), s_json) : null;
            pDetails = new SteamUGCDetails_t { m_nPublishedFileId = id, m_rgchTags = info == null ? "" : string.Join(",", info.tags) };
            return info != null;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) => s_queries.Remove(handle.m_UGCQueryHandle);
    }
}
