/*
 * Lets the player click a wall or column and recolour it through the shared colour picker,
 * recording the change as an undoable command. Room generation fills the wall list from the room's
 * walls and columns. A click raycasts past furniture, picks the renderer and material slot to
 * edit, snapshots the current colours into a new WallsColorChangeCommand and opens the picker on
 * that material. When the picker fires OnColorCommandInvoked, the current colours are written into
 * the command and run through CommandInvoker. With Left Shift held at click time, the edited
 * colour is copied to every wall each frame. Game-state changes, reloads and other customisation
 * tools clear the selection.
 */
using System;
using System.Collections.Generic;
using GeneralSystems;
using GeneralSystems.Commands;
using Placing;
using RoomCreation;
using RoomCreation.Walls;
using RoomCreation.Walls.Coloring;
using RoomCustomization;
using Saving;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ColorSelection
{
    public class WallsColorSelection : MonoBehaviour
    {
        [SerializeField] private LayerMask walls;
        [SerializeField] private LayerMask furniture;
        private Renderer _selectedWall;
        public bool _selectAllWalls;
        /// <summary>
        /// Holds colours from selection time; a null value makes ExecuteCommand do nothing.
        /// </summary>
        private WallsColorChangeCommand _colorChangeCommand;
        [SerializeField] private LayerMask wallSurfaceLayer;
        public static event Action OnWallSelected;
        
        private readonly List<BaseWall> _allWalls = new List<BaseWall>();
        /// <summary>
        /// Material slot being edited on the selected wall; it is 1 for walls without a
        /// WallColorSurface child.
        /// </summary>
        private int _currentIndex;
    
        private void Awake()
        {
            SaveManager.OnGameLoaded += ResetCommand;
            RoomCreationManager.OnRoomGenerated += FillWallsList;
            ColorSelectionManager.OnColorCommandInvoked += ExecuteCommand;
            GameManager.OnGameStateChanged += ResetOnGameStateChanged;
            WallsPainting.OnWallCustomizationPressed += ResetOnNewItemSelected;
            FloorPainting.OnFloorCustomizationPressed += ResetOnNewItemSelected;
            PlacingObjects.OnNewObjectSet += ResetOnNewItemSelected;
        }

        private void ResetCommand() => _colorChangeCommand = null;
    
        private void FillWallsList(Vector2 min, Vector2 max, bool sameSize)
        {
            _allWalls.Clear();

            foreach (GameObject wall in RoomCreationManager.instance.Walls)
            {
                _allWalls.Add(wall.GetComponent<BaseWall>());
            }
            foreach (GameObject column in RoomCreationManager.instance.Columns)
            {
                _allWalls.Add(column.GetComponent<BaseWall>());
            }

            // When the regenerated room has a different size, the pending command is dropped.
            if (!sameSize) ResetCommand();
        }

        private void Update()
        {
            if (GameManager.CurrentState == GameState.MainMenu) return;
            // Wall and floor painting modes take over clicks. SyncAllWalls still runs on every
            // other frame, not only on clicks.
            if (WallsPainting.PaintingWallsActive || FloorPainting.PaintingFloorsActive) return;
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) 
                TrySelectObject();
            
            SyncAllWalls();
        }

        private void ResetOnGameStateChanged(GameState state)
        {
            // Entering Placing keeps the current selection; every other state closes the picker
            // and clears it.
            if (state == GameState.Placing) return;
            if (_colorChangeCommand != null)
            {
                ColorSelectionManager.instance.TurnOffColorPicker();
            }
            ResetCommand();
            _selectAllWalls = false;
        }

        private void ResetOnNewItemSelected()
        {
            if (_colorChangeCommand != null)
            {
                ColorSelectionManager.instance.TurnOffColorPicker();
            }
            _selectAllWalls = false;
        }

        private void SyncAllWalls()
        {
            if (!_selectAllWalls) return;
        
            foreach (BaseWall wall in _allWalls)
            {
                var materials = wall.rend.materials;
                // Slot 0 is left alone, and every slot from 1 up takes the colour of the selected
                // wall's edited slot. The array is read, edited and assigned back to the renderer.
                for (int i = 1; i < materials.Length; i++)
                {
                    materials[i].color = _selectedWall.materials[_currentIndex].color;
                }

                wall.rend.materials = materials;
            }
        }
    
        private void TrySelectObject()
        {
            if (PlacingObjects.isHoveringObject) return;
            if (EventSystem.current.IsPointerOverGameObject()) return;
        
            var cam = Camera.main;
            var ray = cam.ScreenPointToRay(Input.mousePosition);
        
            // A furniture hit anywhere along the ray cancels the click before walls are tested.
            if (Physics.Raycast(ray, out _, int.MaxValue, furniture)) return;
            if (Physics.Raycast(ray, out RaycastHit hit, int.MaxValue, walls))
            {
                // Must be set before CreateCommand, which copies it into the command's SelectAll.
                _selectAllWalls = Input.GetKey(KeyCode.LeftShift);
                OnWallSelected?.Invoke();

                _selectedWall = hit.transform.gameObject.GetComponent<Renderer>();

                var isHit = Physics.Raycast(ray, out RaycastHit colorHit, int.MaxValue, wallSurfaceLayer);

                if (_selectedWall.GetComponentInChildren<WallColorSurface>() == null)
                {
                    CreateCommand();
                    _currentIndex = 1;
                    ColorSelectionManager.instance.EnableColorSelection(_selectedWall.materials[_currentIndex], false);
                }
                else
                {
                    // Walls with colour surfaces are selectable only when the ray also hits a
                    // surface. The surface supplies the material slot; otherwise the wall is
                    // stored but no command or picker is set up.
                    if (isHit && colorHit.transform.TryGetComponent(out WallColorSurface surface))
                    {
                        CreateCommand();
                        _currentIndex = surface.GetRendererMaterialReference;
                        ColorSelectionManager.instance.EnableColorSelection(_selectedWall.materials[_currentIndex], false);
                    }
                }
            }
            else
            {
                // Clicking anything that is not a wall closes the picker and leaves select-all
                // mode.
                ColorSelectionManager.instance.TurnOffColorPicker();
                _selectAllWalls = false;
            }
        }

        private void ExecuteCommand()
        {
            if (_colorChangeCommand == null) return;
            // NewColors is rebuilt on each invocation, while OldColors keeps the snapshot taken at
            // selection. Repeated picker changes therefore re-execute the same command against the
            // original colours.
            _colorChangeCommand.NewColors.Clear();
            _colorChangeCommand.NewColors.AddRange(GetWallsColors());
            CommandInvoker.ExecuteCommand(_colorChangeCommand);
        }

        private void CreateCommand()
        {
            _colorChangeCommand = new WallsColorChangeCommand();
            _colorChangeCommand.SelectAll = _selectAllWalls;
            _colorChangeCommand.OldColors.Clear();
            _colorChangeCommand.OldColors.AddRange(GetWallsColors());
        }

        private Dictionary<BaseWall, List<Color>> GetWallsColors()
        {
            var wallsColors = new Dictionary<BaseWall, List<Color>>();

            // Reads SelectAll from the command rather than _selectAllWalls, so this may only run
            // after CreateCommand has set the command.
            if (_colorChangeCommand.SelectAll)
            {
                foreach (BaseWall wall in _allWalls)
                {
                    wallsColors.Add(wall, wall.GetWallMaterialColors());
                }
            }
            else
            {
                var currentWall = _selectedWall.GetComponent<BaseWall>();
                wallsColors.Add(currentWall, currentWall.GetWallMaterialColors());
            }
        
            return wallsColors;
        }

        private void OnDestroy()
        {
            SaveManager.OnGameLoaded -= ResetCommand;
            RoomCreationManager.OnRoomGenerated -= FillWallsList;
            ColorSelectionManager.OnColorCommandInvoked -= ExecuteCommand;
            GameManager.OnGameStateChanged -= ResetOnGameStateChanged;
            WallsPainting.OnWallCustomizationPressed -= ResetOnNewItemSelected;
            FloorPainting.OnFloorCustomizationPressed -= ResetOnNewItemSelected;
            PlacingObjects.OnNewObjectSet -= ResetOnNewItemSelected;
        }
    }
}
