/*
 * Keeps one JSON file per save slot in persistent data and moves the live room in and out of them.
 * Start snapshots the scene's initial room as a fallback and fills the slot buttons from the
 * files. It then waits for workshop downloads while the Steam user is logged on, and loads the
 * current slot. Save rewrites every slot file and captures the live room only for the current
 * slot, and only after loading has finished. Load rebuilds the room, then counts furniture load
 * events down and raises OnGameLoaded when the last expected piece arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeneralSystems;
using GeneralSystems.Commands;
using GeneralSystems.Switchable;
using Localization;
using Placing;
using RoomCreation;
using RoomCreation.Walls;
using Steamworks;
using UI.MainMenu;
using UI.Tips;
using UnityEngine;

namespace Saving
{
    public class SaveManager : MonoBehaviour
    {
        public static SaveManager instance;
        public static int CurrentSaveSlot { get; private set; } = 1;
        public static bool GameLoaded { get; private set; }

        public static event Action OnSaveSlotChanged;
        public static event Action OnGameLoaded;
        public static event Action OnSave;

        /// <summary>
        /// Copied materials carry this suffix in their names; GetMaterialId strips it so the saved
        /// ids can be looked up again through Storage.
        /// </summary>
        private const string INSTANCE_SUFFIX = " (Instance)";

        /// <summary>
        /// Snapshot taken in Start; Load rebuilds it whenever a slot has no saved room.
        /// </summary>
        private SaveData _startingRoom;
        private Material _startingFloor;
        private int _piecesToLoad;
        private bool _workshopItemsDownloaded;

        private void Awake()
        {
            instance = this;
            CurrentSaveSlot = 1;
            GameLoaded = false;
            PlacingObjects.OnFurnitureElementLoaded += OnPieceLoaded;
            SteamWorkshop.OnAllItemsDownloaded += OnWorkshopItemsDownloaded;
        }

        private IEnumerator Start()
        {
            // Waiting one frame lets every Start of the first frame run before the starting room
            // and floor are captured.
            yield return null;
            _startingRoom = GetCurrentRoom();
            _startingFloor = RoomCreationManager.instance.Floors[0].GetComponent<Renderer>().sharedMaterial;
            var slots = RoomsSelectionManager.instance.GetSaveSlots;
            for (var i = 0; i < slots.Count; i++)
            {
                // Slot button i shows file i + 1; a missing file leaves that button as it is.
                var data = Read(i + 1);
                if (data == null) continue;
                slots[i].SetSaveName(data.saveName);
                slots[i].SetDate(data.date);
                var texture = new Texture2D(2, 2);
                texture.LoadImage(Convert.FromBase64String(data.image));
                slots[i].SetImage(texture);
            }
            while (!_workshopItemsDownloaded && SteamUser.BLoggedOn()) yield return null;
            Load();
        }

        private void OnWorkshopItemsDownloaded() => _workshopItemsDownloaded = true;

        public void ChangeCurrentSaveSlot(int index)
        {
            // Saving before the switch writes the room being left under the old slot number.
            Save();
            CurrentSaveSlot = index;
            OnSaveSlotChanged?.Invoke();
            Load();
        }

        /// <summary>
        /// For example, slot 2 maps to room2.json.
        /// </summary>
        private static string GetPath(int slot) => Path.Combine(Application.persistentDataPath, "room" + slot + ".json");

        private static SaveData Read(int slot) =>
            File.Exists(GetPath(slot)) ? JsonUtility.FromJson<SaveData>(File.ReadAllText(GetPath(slot))) : null;

        private void Save()
        {
            OnSave?.Invoke();
            var slots = RoomsSelectionManager.instance.GetSaveSlots;
            for (var i = 1; i <= slots.Count; i++)
            {
                // A half-loaded scene never overwrites its file, because the live room is used
                // only once loading has finished. Other slots keep their stored data or start
                // empty, which leaves roomSaved false.
                var data = i == CurrentSaveSlot && GameLoaded ? GetCurrentRoom() : Read(i) ?? new SaveData();
                var slot = slots[i - 1];
                data.saveName = slot.GetSaveName();
                data.date = slot.GetDate();
                // The slot texture is re-encoded as PNG for the current slot and for any slot that
                // still has no image.
                if (i == CurrentSaveSlot || string.IsNullOrEmpty(data.image)) data.image = Convert.ToBase64String(slot.GetTexture().EncodeToPNG());
                File.WriteAllText(GetPath(i), JsonUtility.ToJson(data));
            }
        }

        private static SaveData GetCurrentRoom()
        {
            var room = RoomCreationManager.instance;
            var data = new SaveData
            {
                roomSaved = true,
                language = (int)LanguageManager.CurrentLanguage,
                vSyncCount = QualitySettings.vSyncCount,
                tips = TipsManager.TipsAllowed,
                hideTallObjects = Options.hideTallObjects,
                floorMaterial = GetMaterialId(room.Floors[0].GetComponent<Renderer>().sharedMaterial),
                windowView = WindowViewCommand.CurrentView
            };
            foreach (var column in room.Columns)
                data.roomPoints.Add(new Vector2(column.transform.localPosition.x, column.transform.localPosition.z));
            // Moves the last column's point to the front, so columns A, B, C save as C, A, B.
            data.roomPoints.Insert(0, data.roomPoints[data.roomPoints.Count - 1]);
            data.roomPoints.RemoveAt(data.roomPoints.Count - 1);
            // Walls come first, then columns: LoadRoom matches entries by index in this same
            // order.
            foreach (var wall in GetWalls())
                data.walls.Add(new WallData { material = GetMaterialId(wall.rend.sharedMaterials[1]), colors = wall.GetWallMaterialColors() });

            foreach (var obj in PlacingObjects.instance.SpawnedFurniture)
            {
                // Skips entries whose objects were destroyed.
                if (!obj) continue;
                var piece = obj.GetComponent<Furniture.FurniturePiece>();
                var euler = obj.transform.localEulerAngles;
                var pieceData = new PieceData
                {
                    type = piece.type,
                    position = obj.transform.position,
                    rotation = euler.y,
                    scale = obj.transform.localScale,
                    wallRotation = new Vector2(euler.x, euler.z),
                    animIndex = obj.TryGetComponent(out PetsDLC.PetsAnimationController anim) ? anim.animIndex : 0,
                    imagePath = obj.TryGetComponent(out ObjectsCustomization.CustomImageUpload image) ? image.imagePath : "",
                    active = obj.TryGetComponent(out ISwitchable switchable) && switchable.IsOn,
                    collision = piece.collisionActive,
                    lightFetched = true,
                    mirrored = piece.isMirrored
                };
                foreach (var material in piece.materials) pieceData.colors.Add(material.color);
                data.furniture.Add(pieceData);
            }
            return data;
        }

        /// <summary>
        /// For example, Wood (Instance) is saved as Wood.
        /// </summary>
        private static string GetMaterialId(Material material) => material.name.Replace(INSTANCE_SUFFIX, "");

        private static List<BaseWall> GetWalls()
        {
            var walls = new List<BaseWall>();
            foreach (var wall in RoomCreationManager.instance.Walls) walls.Add(wall.GetComponent<BaseWall>());
            foreach (var column in RoomCreationManager.instance.Columns) walls.Add(column.GetComponent<BaseWall>());
            return walls;
        }

        private void Load()
        {
            // Cleared first so that a Save during rebuilding keeps the slot's file.
            GameLoaded = false;
            var data = Read(CurrentSaveSlot);
            // Empty or metadata-only slots rebuild the starting room without its settings or
            // furniture, and loading ends at once.
            if (data == null || !data.roomSaved)
            {
                LoadRoom(_startingRoom);
                FinishLoad();
                return;
            }

            LanguageManager.CurrentLanguage = (Language)data.language;
            QualitySettings.vSyncCount = data.vSyncCount;
            TipsManager.TipsAllowed = data.tips;
            Options.hideTallObjects = data.hideTallObjects;
            LoadRoom(data);

            // Filtering must come before counting: removed pieces never raise a load event, so
            // counting them would keep the countdown above zero and OnGameLoaded would not fire.
            data.furniture.RemoveAll(piece => !CanLoad(piece.type));
            // The counter is set before the loop, so load events raised while the loop runs still
            // count down.
            _piecesToLoad = data.furniture.Count;
            if (_piecesToLoad == 0) FinishLoad();
            foreach (var piece in data.furniture)
            {
                var prefab = Storage.GetObjectDefaultPrefab(piece.type);
                if (prefab)
                    PlacingObjects.instance.LoadObject(prefab, piece.type, piece.position, piece.rotation, piece.scale, piece.wallRotation, piece.colors, piece.animIndex, piece.imagePath, piece.active, piece.collision, piece.lightFetched, piece.mirrored);
                else
                    PlacingObjects.instance.LoadObjectAsync(piece.type, piece.position, piece.rotation, piece.scale, piece.wallRotation, piece.colors, piece.animIndex, piece.imagePath, piece.active, piece.collision, piece.lightFetched, piece.mirrored);
            }
        }

        /// <summary>
        /// A type loads only if Storage lists it and, when it needs a DLC, that DLC is installed.
        /// </summary>
        private static bool CanLoad(string type) => Storage.Furniture.Any(item => item.type == type) &&
                                                     !(Storage.GetObjectRequireDlc(type) && !SteamApps.BIsDlcInstalled(Storage.GetObjectDlcAppID(type)));

        private void LoadRoom(SaveData data)
        {
            var room = RoomCreationManager.instance;
            room.GenerateRoom(data.roomPoints);
            var walls = GetWalls();
            // Entry i of data.walls goes to wall i of GetWalls, so data.walls must cover every
            // wall in that order.
            for (var i = 0; i < walls.Count; i++)
            {
                var material = Storage.GetWallMaterial(data.walls[i].material);
                // An unknown material id keeps the wall's current material but still applies the
                // saved colors.
                if (material) walls[i].SetMaterial(material);
                walls[i].SetWallMaterialColors(data.walls[i].colors);
            }
            var floor = Storage.GetFloorMaterial(data.floorMaterial);
            // Known ids get a fresh copy of the stored floor material; unknown ids fall back to
            // the floor captured in Start.
            room.SetFloorMaterial(floor ? new Material(floor.material) : _startingFloor);
            if (data.windowView != WindowViewCommand.CurrentView) new WindowViewCommand(data.windowView).Execute();
        }

        private void OnPieceLoaded()
        {
            // Events after GameLoaded is set are ignored, so later placements do not touch the
            // count.
            if (!GameLoaded && --_piecesToLoad == 0) FinishLoad();
        }

        private static void FinishLoad()
        {
            GameLoaded = true;
            OnGameLoaded?.Invoke();
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        private void OnDestroy()
        {
            PlacingObjects.OnFurnitureElementLoaded -= OnPieceLoaded;
            SteamWorkshop.OnAllItemsDownloaded -= OnWorkshopItemsDownloaded;
        }
    }
}
