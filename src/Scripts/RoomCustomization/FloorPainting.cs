/*
 * Runs a floor painting mode. Choosing a material id turns it on, and while it is on, each left
 * click that hits the floor outside the UI gives the room floor a copy of that material. Escape,
 * right click, the wall painting button, setting a new object to place and any game state change
 * turn it off, and each start and stop is announced.
 */
using System;
using GeneralSystems;
using Placing;
using RoomCreation;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RoomCustomization
{
    public class FloorPainting : MonoBehaviour
    {
        public static FloorPainting instance;
        public static bool PaintingFloorsActive { get; private set; }

        public static event Action OnFloorCustomizationPressed;
        public static event Action OnFloorCustomizationOffed;

        [SerializeField] private Camera cam;
        [SerializeField] private LayerMask floor;
        private FloorMaterialsData _material;

        private void Awake()
        {
            instance = this;
            // Statics outlive a scene, so the mode starts off here.
            PaintingFloorsActive = false;
            WallsPainting.OnWallCustomizationPressed += TurnOff;
            PlacingObjects.OnNewObjectSet += TurnOff;
            GameManager.OnGameStateChanged += TurnOffOnStateChanged;
        }

        public void SetNewMaterial(string id)
        {
            _material = Storage.GetFloorMaterial(id);
            PaintingFloorsActive = true;
            OnFloorCustomizationPressed?.Invoke();
        }

        private void Update()
        {
            if (!PaintingFloorsActive) return;
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
            {
                TurnOff();
                return;
            }
            if (!Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject()) return;
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit _, int.MaxValue, floor))
                RoomCreationManager.instance.SetFloorMaterial(new Material(_material.material));
        }

        private void TurnOffOnStateChanged(GameState state) => TurnOff();

        private void TurnOff()
        {
            // Returns early so the off event fires only on a real change.
            if (!PaintingFloorsActive) return;
            PaintingFloorsActive = false;
            OnFloorCustomizationOffed?.Invoke();
        }

        private void OnDestroy()
        {
            WallsPainting.OnWallCustomizationPressed -= TurnOff;
            PlacingObjects.OnNewObjectSet -= TurnOff;
            GameManager.OnGameStateChanged -= TurnOffOnStateChanged;
        }
    }
}
