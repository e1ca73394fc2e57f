/*
 * Runs a wall painting mode. SetNewMaterial looks up a wall material by id and turns the static
 * mode on. While the mode is on, each left click that is not over UI raycasts from the camera
 * against the wall layers and gives the hit wall that material. Escape, right click, floor
 * customization, a newly set placed object and any game state change all turn the mode off.
 * TurnOff raises OnWallCustomizationOffed once per activation, and the static flag and events let
 * other scripts follow the mode.
 */
using System;
using GeneralSystems;
using Placing;
using RoomCreation.Walls;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RoomCustomization
{
    public class WallsPainting : MonoBehaviour
    {
        public static WallsPainting instance;
        public static bool PaintingWallsActive { get; private set; }

        public static event Action OnWallCustomizationPressed;
        public static event Action OnWallCustomizationOffed;

        [SerializeField] private Camera cam;
        [SerializeField] private LayerMask walls;
        private WallMaterialsData _material;

        private void Awake()
        {
            instance = this;
            // Static state outlives each instance, so every new instance starts with painting off.
            PaintingWallsActive = false;
            FloorPainting.OnFloorCustomizationPressed += TurnOff;
            PlacingObjects.OnNewObjectSet += TurnOff;
            GameManager.OnGameStateChanged += TurnOffOnStateChanged;
        }

        public void SetNewMaterial(string id)
        {
            _material = Storage.GetWallMaterial(id);
            PaintingWallsActive = true;
            OnWallCustomizationPressed?.Invoke();
        }

        private void Update()
        {
            if (!PaintingWallsActive) return;
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
            {
                TurnOff();
                return;
            }
            if (!Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject()) return;
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, int.MaxValue, walls))
                hit.transform.GetComponent<BaseWall>().SetMaterial(_material);
        }

        private void TurnOffOnStateChanged(GameState state) => TurnOff();

        private void TurnOff()
        {
            // The guard stops a trigger that arrives while painting is already off from raising
            // the off event again.
            if (!PaintingWallsActive) return;
            PaintingWallsActive = false;
            OnWallCustomizationOffed?.Invoke();
        }

        private void OnDestroy()
        {
            FloorPainting.OnFloorCustomizationPressed -= TurnOff;
            PlacingObjects.OnNewObjectSet -= TurnOff;
            GameManager.OnGameStateChanged -= TurnOffOnStateChanged;
        }
    }
}
