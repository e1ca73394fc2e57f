/*
 * Keeps the local Workshop folders in step with what Steam reports. On Start, if the user is
 * logged on, every existing item folder under the furniture, wallpaper and floor Workshop
 * directories is recorded as unconfirmed, then SteamWorkshop is asked for subscribed items. Each
 * OnItemDownloaded event marks the matching folder as confirmed according to the item's tags. When
 * OnAllItemsDownloaded fires, each folder still unconfirmed is deleted along with its .bin file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steam.Workshop
{
    public class WorkshopDownloader : MonoBehaviour
    {
        /// <summary>
        /// Directory constants are appended to Application.dataPath, while the binary constants are
        /// used as paths relative to the working directory.
        /// </summary>
        private const string FURNITURE_DIRECTORY_PATH = "/Furniture/Workshop/";
        private const string FURNITURE_BINARY_PATH = "WorkshopItems/";
        private const string WALLS_DIRECTORY_PATH = "/Wallpapers/Workshop/";
        private const string WALLS_BINARY_PATH = "WorkshopWallpapers/";
        private const string FLOORS_DIRECTORY_PATH = "/Floors/Workshop/";
        private const string FLOORS_BINARY_PATH = "WorkshopFloors/";

        /// <summary>
        /// Maps a full folder path to whether a download confirmed it; entries still false are
        /// deleted during cleanup.
        /// </summary>
        private Dictionary<string, bool> _existingFurnitureDirectories = new Dictionary<string, bool>();
        private Dictionary<string, bool> _existingWallsDirectories = new Dictionary<string, bool>();
        private Dictionary<string, bool> _existingFloorsDirectories = new Dictionary<string, bool>();
        
        private void Awake()
        {
            // Subscribing here, before Start requests the items, means no download event is
            // missed; both handlers are removed again in OnDestroy.
            SteamWorkshop.OnItemDownloaded += SetDirectoryExistence;
            SteamWorkshop.OnAllItemsDownloaded += ClearAllUnExistingDirectories;
        }

        private void Start()
        {
            DownloadSubscribedItems();
        }

        private void DownloadSubscribedItems()
        {
            // Without a Steam log-on the dictionaries stay empty, so a later cleanup deletes
            // nothing.
            if (!Steamworks.SteamUser.BLoggedOn()) return;
            
            GetExistingItems(FURNITURE_DIRECTORY_PATH, _existingFurnitureDirectories);
            GetExistingItems(WALLS_DIRECTORY_PATH, _existingWallsDirectories);
            GetExistingItems(FLOORS_DIRECTORY_PATH, _existingFloorsDirectories);
                
            SteamWorkshop.singleton.GetSubscribedItems();
        }

        private void GetExistingItems(string downloadDirectoryPath, Dictionary<string, bool> collection)
        {
            if (!Directory.Exists(Application.dataPath + downloadDirectoryPath))
            {
                // Creating a missing directory lets GetDirectories succeed and return an empty
                // array.
                Directory.CreateDirectory(Application.dataPath + downloadDirectoryPath);
            }

            var directories = Directory.GetDirectories(Application.dataPath + downloadDirectoryPath);

            foreach (var directory in directories)
            {
                // Add throws on a key that is already present, so this setup must run only once
                // for each dictionary.
                collection.Add(directory, false);
            }
        }

        private void SetDirectoryExistence(string item, string[] tags)
        {
            var directoryPath = "";
            // Tags are checked in this order with case-sensitive matches, so an item tagged both
            // furniture and Wallpaper counts only as furniture, and one with none of the three
            // tags marks nothing. The indexer adds a new true entry for an item whose folder was
            // not there at startup.
            if (tags.Contains("furniture"))
            {
                directoryPath = FURNITURE_DIRECTORY_PATH;
                _existingFurnitureDirectories[Application.dataPath + directoryPath + item] = true;
            }
            
            else if (tags.Contains("Wallpaper"))
            {
                directoryPath = WALLS_DIRECTORY_PATH;
                _existingWallsDirectories[Application.dataPath + directoryPath + item] = true;
            }
            else if (tags.Contains("Floor"))
            {
                directoryPath = FLOORS_DIRECTORY_PATH;
                _existingFloorsDirectories[Application.dataPath + directoryPath + item] = true;
            }
        }

        private void ClearAllUnExistingDirectories()
        {
            ClearUnExistingDirectories(_existingFurnitureDirectories, FURNITURE_BINARY_PATH);
            ClearUnExistingDirectories(_existingWallsDirectories, WALLS_BINARY_PATH);
            ClearUnExistingDirectories(_existingFloorsDirectories, FLOORS_BINARY_PATH);
        }

        private void ClearUnExistingDirectories(Dictionary<string, bool> collection, string binaryDirectoryPath)
        {
            // The loop below deletes folders and files but never changes the dictionary, so
            // enumerating this lazy query does not throw.
            var unExistingDirectories = collection.Where(element => !element.Value);

            foreach (var element in unExistingDirectories)
            {
                // Recursive delete removes the folder together with all its contents.
                Directory.Delete(element.Key, true);
                // The item name is the last '/'-separated part of the path; for example a folder
                // ending in /Furniture/Workshop/123 yields 123, and WorkshopItems/123.bin is
                // removed if it exists.
                var splitPaths = element.Key.Split('/');
                var itemFileName = splitPaths[^1];

                if (File.Exists(binaryDirectoryPath + itemFileName + ".bin"))
                {
                    File.Delete(binaryDirectoryPath + itemFileName + ".bin");
                }
            }
        }

        private void OnDestroy()
        {
            SteamWorkshop.OnItemDownloaded -= SetDirectoryExistence;
            SteamWorkshop.OnAllItemsDownloaded -= ClearAllUnExistingDirectories;
        }
    }
}
