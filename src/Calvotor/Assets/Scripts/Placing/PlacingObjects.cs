/*
 * Moves furniture in the room view. One piece at a time is the hovering object, taken from a
 * button or from a placed piece. While the game is in the Placing state, each LateUpdate moves it
 * along the mouse ray onto the surfaces its type allows and turns it with the scroll wheel. It is
 * painted red when it collides, sits at 2.2 m or higher, or has no floor below it. A left click
 * fills the pending PlacingCommand's end pose and hands the command to CommandInvoker.
 * PlaceObjectFromCommand and PlaceObject make the piece solid again, drop it with a short tween
 * and may attach it to a piece underneath with a ParentConstraint. Saved furniture is rebuilt
 * through PlaceObjectFromSave, and SpawnedFurniture lists the placed pieces that delete, save-slot
 * and wall-regeneration events clear or trim.
 */
using Audio;
using BluePrint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using RoomCreation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Animations;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using GeneralSystems.Commands;
using Scaling;
using PetsDLC;
using ObjectsCustomization;
using Furniture;
using GeneralSystems;
using GeneralSystems.Switchable;
using RoomCustomization;
using Saving;


namespace Placing
{
    /// <summary>
    /// Scene singleton whose per-object fields all describe the current hovering object.
    /// SetHoveringObject fills them and ResetObject clears the object, its flag and its command.
    /// </summary>
    public class PlacingObjects : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the last instance to wake is the one other code reaches.
        /// </summary>
        public static PlacingObjects instance;
        
        /// <summary>
        /// New pieces are spawned at (1000, 1000, 1000) and stay there until MoveObject's ray first
        /// hits an allowed surface and moves them under the cursor.
        /// </summary>
        private const float SPAWNED_OBJECT_OFFSET = 1000f;
        /// <summary>
        /// Divisor for parent scale in SetNewParent, so a parent scaled 200 halves the stored
        /// offset. It is also the top height of the room bounds in RemoveConflictObjects.
        /// </summary>
        private const float BASE_OBJECT_SCALE = 100f;
        /// <summary>
        /// One scroll notch turns the piece by 45 degrees, or by PRECISE_ROTATION_STEP (2 degrees)
        /// while Left Shift is held.
        /// </summary>
        private const float SNAP_ROTATION_AMOUNT = 45f;
        private const float PRECISE_ROTATION_STEP = 2f;
        /// <summary>
        /// Distance the piece is lifted (or pushed along its right axis on walls) before the
        /// placement tween moves it back to where it was clicked.
        /// </summary>
        private const float TWEEN_Y_OFFSET = 0.1f;
        private const float TWEEN_TIME = 0.15f;
        /// <summary>
        /// Compared with a child's int layer in ToggleChildObjects; the float type does not change
        /// the comparison.
        /// </summary>
        private const float ADDITIONAL_SURFACE_LAYER = 10;
        private const float FLOOR_SURFACE_LAYER = 7f;
        /// <summary>
        /// Radius of the OverlapSphere probes at a piece's pivot, used for finding a supporting
        /// surface and for checking wall contact.
        /// </summary>
        private const float OVERLAP_CIRCLE_RADIUS = 0.1f;
        private const string WALL_SURFACE_LAYER = "WallSurface";
        /// <summary>
        /// Cached shader property ID so emission colour can be set without a string lookup each
        /// time.
        /// </summary>
        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
        
        /// <summary>
        /// Command for the current hover; null after ResetObject. TryPlaceObject executes it when
        /// present, and places directly only when it is null during scaling.
        /// </summary>
        private PlacingCommand _placingCommand;
        
        [SerializeField] Camera roomViewCamera;
        [SerializeField] private Transform defaultParent;
        /// <summary>
        /// Null whenever nothing is being moved; LateUpdate does nothing in that case.
        /// </summary>
        private GameObject _hoveringObject;
        private Renderer _objectRenderer;
        private MeshCollider _meshCollider;
        [SerializeField] Material redMaterial;
        [SerializeField] LayerMask additionalSurface;
        [SerializeField] LayerMask wallSurface;
        [SerializeField] private LayerMask wallsColliders;

        /// <summary>
        /// Original materials of the hovering renderer; swapped with _redMaterialsBuffer, which has
        /// the same length, by CanPlaceObject.
        /// </summary>
        private Material[] _objectMaterials = Array.Empty<Material>();
        private Material[] _redMaterialsBuffer = Array.Empty<Material>();

        private LayerMask _objectCollisionMask;
        /// <summary>
        /// Placeable-surface mask of the current type; it is both the raycast mask in MoveObject
        /// and the input that decides wall rotation.
        /// </summary>
        private LayerMask _currentObjectMask;

        /// <summary>
        /// Gets a list of currently spawned furniture
        /// </summary>
        public List<GameObject> SpawnedFurniture { get; } = new List<GameObject>();

        /// <summary>
        /// Determines whether the player can select an object to move around.
        /// </summary>
        public static bool canSelectObject = true;
        /// <summary>
        /// Static flags shared with other scripts: set true once a piece is fully set up as
        /// hovering and false again in ResetObject.
        /// </summary>
        public static bool isHoveringObject = false;
        
        /// <summary>
        /// Sentinel that differs from any real wall normal, so the first wall hit always turns the
        /// piece to face out. ResetPreviousRotation restores it.
        /// </summary>
        private Vector3 _previousForward = Vector3.negativeInfinity;
        private CollisionChecker _collisionChecker;
        /// <summary>
        /// When set by other code, clicks never place the piece, whatever CanPlaceObject says.
        /// </summary>
        public static bool placingBlocked = false;
        [SerializeField] private LayerMask floorMask;
        /// <summary>
        /// Surfaces the piece may follow the cursor across but never be placed on; MoveObject tries
        /// them only after the placeable mask misses.
        /// </summary>
        public LayerMask noFurnitureMask;

        /// <summary>
        /// Local pose captured when a piece is picked up, before it is detached; handed to
        /// DeleteCommand if the hover is cancelled.
        /// </summary>
        private Vector3 _hoveringObjectStartPosition;
        private Vector3 _hoveringObjectStartRotation;
        private FurniturePiece _currentPiece;
        /// <summary>
        /// Struct reused by every SetNewParent call; its fields are overwritten each time before it
        /// is passed to AddSource.
        /// </summary>
        private ConstraintSource _constraintSource;

        private bool _canPlaceObject = true;

        public static event Action OnObjectPlaced;
        public static event Action<Vector3, Vector3> OnObjectTweenFinished;
        public static event Action OnNewObjectSet;
        public static event Action OnHoveringObjectRemoved;
        public static event Action OnFurnitureElementLoaded;

        /// <summary>
        /// The setter skips the material swap when the value is unchanged or nothing is hovering.
        /// That is why SetHoveringObject applies the materials itself for a new piece.
        /// </summary>
        private bool CanPlaceObject
        {
            get => _canPlaceObject;
            set
            {
                if (value == _canPlaceObject || _hoveringObject == null) return;
                _canPlaceObject = value;
                _objectRenderer.materials = _canPlaceObject ? _objectMaterials : _redMaterialsBuffer;
            }
        }

        /// <summary>
        /// Every subscription here is undone in OnDestroy. Furniture deletion and save-slot changes
        /// wipe the furniture list, and painting or leaving Placing cancels the hover.
        /// </summary>
        private void Awake()
        {
            WallsCollidersCreation.OnWallsCollidersGenerated += RemoveConflictObjects;
            WallsPainting.OnWallCustomizationPressed += RemoveCurrentHoveringObject;
            FloorPainting.OnFloorCustomizationPressed += RemoveCurrentHoveringObject;
            GameManager.OnGameStateChanged += RemoveCurrentHoveringObjectOnStateChanged;
            BlueprintUI.OnDeleteAllPressed += RemoveAllFurniture;
            BlueprintUI.OnDeleteFurniturePressed += RemoveAllFurniture;
            SaveManager.OnSaveSlotChanged += RemoveAllFurniture;
            instance = this;
        }

        /// <summary>
        /// Destroys each tracked piece and empties the list. A new hovering piece that was never
        /// placed is not in the list and is left alone.
        /// </summary>
        private void RemoveAllFurniture()
        {
            foreach (var obj in SpawnedFurniture)
            {
                Destroy(obj);
            }
            SpawnedFurniture.Clear();
        }
        
        /// <summary>
        /// Move runs before rotate so a wall snap made this frame is then tilted by the scroll.
        /// Placing runs after both, so the click sees this frame's CanPlaceObject.
        /// </summary>
        private void LateUpdate()
        {
            if (GameManager.CurrentState != GameState.Placing) return;
            if (_hoveringObject == null) return;

            MoveObject();
            RotateObject();
            TryPlaceObject();
            TryRemoveObject();

            // B toggles whether collisions count for this piece and clears the current collision
            // flag. The null check matters because placing or Escape above may already have reset
            // the hover.
            if (Input.GetKeyDown(KeyCode.B) && _hoveringObject != null)
            {
                _currentPiece.collisionActive = !_currentPiece.collisionActive;
                _collisionChecker.isColliding = false;
            }
        }

        /// <summary>
        /// Called from outside to force the next wall hit to realign the piece's facing.
        /// </summary>
        public void ResetPreviousRotation() => _previousForward = Vector3.negativeInfinity;
        
        /// <summary>
        /// Positions the hovering piece at the mouse ray hit and decides whether it may be placed.
        /// Any failing check below forces CanPlaceObject to false for this frame.
        /// </summary>
        private void MoveObject()
        {
            var ray = roomViewCamera.ScreenPointToRay(Input.mousePosition);
            // While the scale tool is active the piece stays where it is; only the red/normal
            // state follows the collision flag.
            if (ScaleToolManager.instance.objectScaling)
            {
                CanPlaceObject = !_collisionChecker.isColliding;
                return;
            }

            // The ray uses only the type's placeable surfaces, so a hit here means the cursor is
            // over a surface this piece may stand on.
            if (Physics.Raycast(ray, out var hit, int.MaxValue, _currentObjectMask))
            {
                CanPlaceObject = !_collisionChecker.isColliding;

                _hoveringObject.transform.position = hit.point;

                // The hovered layer is recorded only while placeable. RotateObject and the tweens
                // then act on the last valid surface, not on one the piece collides with.
                if (CanPlaceObject)
                {
                    _currentPiece.CurrentHoveringLayer = hit.collider.gameObject.layer;
                }

                // On a wall, the piece faces opposite the wall's forward axis. This is done only
                // when the wall changes, so scroll tilt applied by RotateWallObject is kept while
                // sliding along the same wall.
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer(WALL_SURFACE_LAYER))
                {
                    var forward = hit.collider.transform.forward;
                    if (_previousForward != forward)
                    {
                        _previousForward = forward;
                        _hoveringObject.transform.forward = -hit.collider.transform.forward;
                    }
                }
            }
            else if(Physics.Raycast(ray, out hit, int.MaxValue, noFurnitureMask))
            {
                // Fallback hit on no-furniture surfaces: the piece still follows the cursor but is
                // always marked unplaceable.
                _hoveringObject.transform.position = hit.point;
                CanPlaceObject = false;
            }
            // Checks if height is more then 2.2m
            if (_hoveringObject.transform.position.y >= 2.2f)
            {
                // Keeps pieces from being placed at or above 2.2 m.
                CanPlaceObject = false;
            }

            // Checks if object is not on the floor
            if (!Physics.Raycast(_hoveringObject.transform.position, Vector3.down, float.MaxValue, floorMask))
            {
                // A downward ray from the pivot must reach the floor mask, so a piece pushed
                // outside the room is never placeable.
                CanPlaceObject = false;
            }
        }

        /// <summary>
        /// Turns the scroll delta into degrees, for example 2 notches become 90 degrees or, with
        /// Shift, 4 degrees. It then chooses a tilt about the piece's right axis for wall pieces or
        /// a yaw turn for others.
        /// </summary>
        private void RotateObject()
        {
            if (ScaleToolManager.instance.objectScaling) return;
            if (Input.mouseScrollDelta.y == 0f) return;
            var preciseRotation = Input.GetKey(KeyCode.LeftShift);
            var delta = preciseRotation ? Input.mouseScrollDelta.y * PRECISE_ROTATION_STEP : Input.mouseScrollDelta.y * SNAP_ROTATION_AMOUNT;
            
            bool useWallRotation;

            // A type allowed on both walls and additional surfaces decides per hover: wall
            // rotation only while the last valid surface was the wall layer.
            if (_currentObjectMask == (_currentObjectMask | wallSurface) && _currentObjectMask == (_currentObjectMask | additionalSurface) && _currentPiece != null)
            {
                useWallRotation = _currentPiece.CurrentHoveringLayer == LayerMask.NameToLayer(WALL_SURFACE_LAYER);
            }
            else
            {
                // Otherwise wall rotation is used only for types that include all wall bits but
                // not all additional-surface bits.
                useWallRotation = _currentObjectMask == (_currentObjectMask | wallSurface) && _currentObjectMask != (_currentObjectMask | additionalSurface);
            }

            if (useWallRotation)
            {
                RotateWallObject(preciseRotation, delta);
                return;
            }
            
            RotateNormalObject(preciseRotation, delta);
        }

        /// <summary>
        /// Yaw-only rotation: pitch and roll are reset to 0. Snapping is measured from
        /// defaultParent's yaw so steps stay aligned with the room. For example, with a parent yaw
        /// of 10, a piece at 30 and one notch: (30+45-10)/45 = 1.44 rounds to 1, giving 45+10 = 55.
        /// </summary>
        private void RotateNormalObject(bool preciseRotation, float delta)
        {
            var rotation = _hoveringObject.transform.rotation;
            var eulerRotation = rotation.eulerAngles;
            float yRotation = 0;
            if (preciseRotation)
            {
                yRotation = eulerRotation.y + delta;
            }
            else
            {
                yRotation = (Mathf.Round((eulerRotation.y + delta - defaultParent.transform.eulerAngles.y) /
                                         SNAP_ROTATION_AMOUNT) * SNAP_ROTATION_AMOUNT) +
                            defaultParent.transform.eulerAngles.y;
            }

            _hoveringObject.transform.rotation = Quaternion.Euler(0,  yRotation, 0);
        }

        /// <summary>
        /// Tilts the piece about its own right axis by the raw delta; the precise flag only changed
        /// the size of delta.
        /// </summary>
        private void RotateWallObject(bool preciseRotation, float delta)
        {
            _hoveringObject.transform.Rotate(Vector3.right, delta, Space.Self);
        }

        /// <summary>
        /// A click counts only when it is not over UI, placing is not blocked and the piece is
        /// placeable.
        /// </summary>
        private void TryPlaceObject()
        {
            if (!Input.GetMouseButtonDown(0)) return;
            if (EventSystem.current.IsPointerOverGameObject()) return;
            if (placingBlocked || !CanPlaceObject) return;
            
            // With no pending command during scaling, the piece is placed directly, outside the
            // command system.
            if (_placingCommand == null && ScaleToolManager.instance.objectScaling)
            {
                PlaceObject();
                return;
            }
            
            // The end pose is recorded in local space under defaultParent, the parent
            // SetHoveringObject gave the piece.
            if (_placingCommand != null)
            {
                _placingCommand.EndPosition = _hoveringObject.transform.localPosition;
                _placingCommand.EndRotationEuler = _hoveringObject.transform.localEulerAngles;
                CommandInvoker.ExecuteCommand(_placingCommand, true);
            }
        }

        /// <summary>
        /// Turns the hovering piece back into a solid placed piece, tweens it into place, then
        /// clears the hover. Callers must have a hovering object set, since every step reads
        /// _hoveringObject.
        /// </summary>
        private async void PlaceObject()
        {
            _hoveringObject.GetComponent<FurniturePiece>().isHovering = false;
            // Unity's Destroy takes effect at the end of the frame, so these components still
            // exist for the rest of this call.
            Destroy(_hoveringObject.GetComponent<Rigidbody>());
            Destroy(_hoveringObject.GetComponent<CollisionChecker>());
            // Mesh colliders become non-convex solids again; without one, the piece must have a
            // BoxCollider, which is re-enabled as a solid.
            if (_meshCollider != null)
            {
                _meshCollider.enabled = true;
                _meshCollider.isTrigger = false;
                _meshCollider.convex = false;
            }
            else
            {
                var boxCollider = _hoveringObject.GetComponent<BoxCollider>();
                boxCollider.enabled = true;
                boxCollider.isTrigger = false;
            }
            
            // The Contains check keeps a moved, already tracked piece from being listed twice.
            if(!SpawnedFurniture.Contains(_hoveringObject)) SpawnedFurniture.Add(_hoveringObject);
            
            var colliders = Physics.OverlapSphere(_hoveringObject.transform.position, OVERLAP_CIRCLE_RADIUS, additionalSurface);
            // Only types allowed on additional surfaces look for a supporting piece at their
            // pivot. Anything else, or no hit, gets the plain drop tween.
            if (colliders.Length != 0 && _currentObjectMask == (_currentObjectMask | additionalSurface))
            {
                foreach (var col in colliders)
                {
                    // A hit whose parent is on layer 19 is skipped unless it is the only hit. The
                    // first accepted parent becomes the piece's parent once the tween ends.
                    if (col.transform.parent.gameObject.layer != 19 || colliders.Length == 1)
                    {
                        PlayTweenWithReParent(_hoveringObject, col.transform.parent);
                        break;
                    }
                }
            }
            else
            {
                PlayTween(_hoveringObject, _objectRenderer);
            }
            
            // Restores the child surface objects that SetHoveringObject hid, so other pieces can
            // again be placed on this one.
            ToggleChildObjects(true);
            
            // The hover is cleared before the tween ends; the tween callbacks hold their own
            // reference to the piece.
            ResetObject();
            // Selection is re-enabled only after yielding, not within the same call as the click
            // that placed the piece.
            await Task.Yield();
            canSelectObject = true;
            
            OnObjectPlaced?.Invoke();
        }

        /// <summary>
        /// Asynchronously loads an object from Addressables.
        /// </summary>
        /// <param name="type">The type of the object to load.</param>
        /// <param name="pos">The position to place the object.</param>
        /// <param name="rotation">The rotation to apply to the object.</param>
        /// <param name="scale">The scale to apply to the object.</param>
        /// <param name="wallRotation">The wall rotation to apply to the object.</param>
        /// <param name="materialColors">The (material) colors to apply to the object.</param>
        /// <param name="animIndex">The animation index to play.</param>
        /// <param name="imagePath">The path to the image to apply to the object.</param>
        /// <param name="activeState">The active state of the object.</param>
        /// <param name="collisionState">The collision state of the object.</param>
        /// <param name="fetchedLightUpdate">The light fetch state of the object.</param>
        /// <param name="mirrorState">The mirror state of the object.</param>
        public void LoadObjectAsync(string type, Vector3 pos, float rotation, Vector3 scale, Vector2 wallRotation, List<Color> materialColors, int animIndex, string imagePath, bool activeState, bool collisionState, bool fetchedLightUpdate, bool mirrorState)
        {
            // The addressable is instantiated at the saved position with no rotation under
            // defaultParent. Rotation and scale are applied in PlaceObjectFromSave. If loading
            // fails, nothing is placed and no load event fires.
            AssetReference prefab = Storage.GetObjectPrefab(type);
            prefab.InstantiateAsync(pos, Quaternion.Euler(Vector3.zero), defaultParent).Completed += (asyncOperationHandle) =>
            {
                if (asyncOperationHandle.Status == AsyncOperationStatus.Succeeded)
                {
                    PlaceObjectFromSave(asyncOperationHandle.Result, type, pos, rotation, scale, wallRotation, materialColors, animIndex, imagePath, activeState, collisionState, fetchedLightUpdate, mirrorState);
                    OnFurnitureElementLoaded?.Invoke();
                }
            };
        }

        /// <summary>
        /// Loads an object from a GameObject.
        /// </summary>
        /// <param name="obj">The GameObject to load.</param>
        /// <param name="type">The type of the object.</param>
        /// <param name="pos">The position to place the object.</param>
        /// <param name="rotation">The rotation to apply to the object.</param>
        /// <param name="scale">The scale to apply to the object.</param>
        /// <param name="wallRotation">The wall rotation to apply to the object.</param>
        /// <param name="materialColors">The material colors to apply to the object.</param>
        /// <param name="animIndex">The animation index to play.</param>
        /// <param name="imagePath">The path to the image to apply to the object.</param>
        /// <param name="activeState">The active state of the object.</param>
        /// <param name="collisionState">The collision state of the object.</param>
        /// <param name="fetchedLightUpdate">The light fetch state of the object.</param>
        /// <param name="mirrorState">The mirror state of the object.</param>
        public void LoadObject(GameObject obj, string type, Vector3 pos, float rotation, Vector3 scale, Vector2 wallRotation, List<Color> materialColors, int animIndex, string imagePath, bool activeState, bool collisionState, bool fetchedLightUpdate, bool mirrorState)
        {
            // Clones the given object under defaultParent and activates it, then uses the same
            // restore path as the addressable loader.
            var temp = Instantiate(obj, pos, Quaternion.Euler(Vector3.zero), defaultParent);
            temp.SetActive(true);
            PlaceObjectFromSave(temp, type, pos, rotation, scale, wallRotation, materialColors, animIndex, imagePath, activeState, collisionState, fetchedLightUpdate, mirrorState);
            OnFurnitureElementLoaded?.Invoke();
        }

        /// <summary>
        /// Places an object from save data, applying various properties and colors.
        /// </summary>
        /// <param name="obj">The GameObject to place.</param>
        /// <param name="type">The type of the object.</param>
        /// <param name="pos">The position to place the object.</param>
        /// <param name="rotation">The rotation to apply to the object.</param>
        /// <param name="scale">The scale to apply to the object.</param>
        /// <param name="wallRotation">The wall rotation to apply to the object.</param>
        /// <param name="materialColors">The material colors to apply to the object.</param>
        /// <param name="animIndex">The animation index to play.</param>
        /// <param name="imagePath">The path to the image to apply to the object.</param>
        /// <param name="activeState">The active state of the object.</param>
        /// <param name="collisionState">The collision state of the object.</param>
        /// <param name="fetchedLightUpdate">The light fetch state of the object.</param>
        /// <param name="mirrorState">The mirror state of the object.</param>
        private void PlaceObjectFromSave(GameObject obj, string type, Vector3 pos, float rotation, Vector3 scale, Vector2 wallRotation, List<Color> materialColors, int animIndex, string imagePath, bool activeState, bool collisionState, bool fetchedLightUpdate, bool mirrorState)
        {
            // Rebuilds one saved piece: colours, type, rotation, scale, parent link, animation,
            // image, switch state and mirroring. It also makes the piece the current
            // _currentPiece.
            obj.SetActive(true);
            var meshRenderer = obj.GetComponent<Renderer>();
            var materials = meshRenderer.materials;
            
            // Saved colours apply only when their count matches the renderer's material count;
            // otherwise the prefab's materials stay. Emissive materials glow at three times the
            // base colour.
            if (meshRenderer.materials.Length == materialColors.Count)
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i].color = materialColors[i];
                    if(materials[i].IsKeywordEnabled("_EMISSION")) materials[i].SetColor(EmissionColor, materialColors[i] * 3);
                }
                meshRenderer.materials = materials;
            }
            
            // Reuses an existing FurniturePiece or adds one. Assigning _currentPiece matters
            // because SetNewParent below writes the parent's layer into it.
            if(!obj.TryGetComponent(out FurniturePiece piece)) piece = obj.AddComponent<FurniturePiece>();
            _currentPiece = piece;
            piece.type = type;
            piece.isLoaded = true;
            piece.collisionActive = collisionState;
            // Added without a Contains check, unlike PlaceObject, since a freshly instantiated
            // object cannot already be listed.
            SpawnedFurniture.Add(obj);
            _currentObjectMask = Storage.GetObjectPlaceableSurfaces(type);
            // The saved yaw comes from rotation, while wallRotation.x and wallRotation.y supply
            // the X and Z angles for wall-tilted pieces.
            obj.transform.localRotation = Quaternion.Euler(wallRotation.x, rotation, wallRotation.y);
            obj.transform.localScale = scale;
            // Reattaches the piece to a supporting piece found at its pivot. Parents on layer 19
            // are always skipped here, with no single-hit exception as in PlaceObject.
            var colliders = Physics.OverlapSphere(obj.transform.position, OVERLAP_CIRCLE_RADIUS, additionalSurface);
            if (colliders.Length != 0)
            {
                foreach (var col in colliders)
                {
                    if (col.transform.parent.gameObject.layer != 19)
                    {
                        SetNewParent(obj, col.transform.parent, pos);
                        break;
                    }
                }
            }
            obj.GetComponent<Collider>().enabled = true;
            if (obj.TryGetComponent(out PetsAnimationController anim)) anim.PlayAnim(animIndex);
            if(obj.TryGetComponent(out CustomImageUpload image)) image.SetImage(imagePath, true);
            // For always-on emission lights, isLoaded is cleared when the light update was not
            // fetched.
            if (obj.TryGetComponent(out EmissionLightWithSwitchAlwaysOn alwaysOn) && !fetchedLightUpdate)
            {
                piece.isLoaded = false;
            }
            // A piece saved as switched on is toggled once from its default state, and its
            // renderer takes the piece's own materials.
            if (activeState && obj.TryGetComponent(out ISwitchable switchable))
            {
                switchable.SwitchActiveState();
                meshRenderer.materials = piece.materials;
            }

            if (mirrorState) piece.MirrorObject();
            
            piece.OnObjectPlaced();
        }
        
        /// <summary>
        /// Removes an object from the scene and destroys it.
        /// </summary>
        /// <param name="obj">The GameObject to remove.</param>
        public void RemovePlacedObject(GameObject obj)
        {
            // Tracked children are destroyed recursively first. The object itself is only taken
            // out of SpawnedFurniture here, and the removal sound plays only while it is active.
            RemoveChildObjects(obj);
            SpawnedFurniture.Remove(obj);
             if(obj.activeSelf) AudioManager.instance.PlaySound(AudioClipType.Removing);
        }

        
        /// <summary>
        /// Removes the curret object that is hovering over the cursur 
        /// </summary>
        private void TryRemoveObject()
        {
            // Escape cancels the hover, but not while the scale tool is in use.
            if (Input.GetKeyDown(KeyCode.Escape) && !ScaleToolManager.instance.objectScaling)
            {
                RemoveCurrentHoveringObject();
            }
        }

        private void RemoveCurrentHoveringObjectOnStateChanged(GameState state)
        {
            // Any move out of the Placing state cancels the hover.
            if(state != GameState.Placing) RemoveCurrentHoveringObject();
        }

        public void RemoveCurrentHoveringObjectFromUI()
        {
            RemoveCurrentHoveringObject();
        }
        
        /// <summary>
        /// A brand-new piece that was never placed is destroyed outright. A tracked piece goes
        /// through DeleteCommand with the pose captured when it was picked up. Either way selection
        /// is re-enabled and the hover cleared.
        /// </summary>
        private void RemoveCurrentHoveringObject()
        {
            if(_hoveringObject == null) return;
            if (!SpawnedFurniture.Contains(_hoveringObject))
                Destroy(_hoveringObject);
            else
                CommandInvoker.ExecuteCommand(new DeleteCommand(_hoveringObject, _hoveringObjectStartPosition, _hoveringObjectStartRotation), true);

            canSelectObject = true;
            ResetObject();
        }

        /// <summary>
        /// Removes all child objects of the given GameObject.
        /// </summary>
        /// <param name="obj">The parent object whose children should be removed.</param>
        private void RemoveChildObjects(GameObject obj)
        {
            // Requires obj to carry a FurniturePiece. Only children still tracked in
            // SpawnedFurniture are handled, each removing its own tracked children first, so a
            // nested stack is cleared from the top down.
            var childs = obj.GetComponent<FurniturePiece>().childObjects;
            foreach (var child in childs.Where(child => SpawnedFurniture.Contains(child)))
            {
                if (child.TryGetComponent(out FurniturePiece piece)) RemoveChildObjects(child);
                SpawnedFurniture.Remove(child);
                Destroy(child);
            }
        }

        /// <summary>
        /// Resets the state of any currently hovering object.
        /// </summary>
        public void ResetObject()
        {
            // Only the hovering object, its flag and the command are cleared; _currentPiece, the
            // renderer and the material buffers keep their last values.
            OnHoveringObjectRemoved?.Invoke();
            _hoveringObject = null;
            isHoveringObject = false;
            _placingCommand = null;
        }
        
        /// <summary>
        /// Asynchronously places hovering object using addressable or default parent.
        /// </summary>
        /// <param name="type">The type of object to place.</param>
        public async void SetHoveringObjectFromButton(string type)
        {
            // A current hover is cancelled first, except while scaling with a placeable piece,
            // where it is kept.
            if(!ScaleToolManager.instance.objectScaling || !CanPlaceObject) RemoveCurrentHoveringObject();
            isHoveringObject = false;
            var defaultPrefab = Storage.GetObjectDefaultPrefab(type);
            var startRot = Storage.GetObjectDefaultRotation(type);
            float snapDelta = 90;
            // The default yaw snaps to 90-degree steps relative to defaultParent. With a parent
            // yaw of 0 and a default of 100, 100/90 = 1.11 rounds to 1, giving 90.
            float yRotation = (Mathf.Round((startRot.y - defaultParent.transform.eulerAngles.y) / snapDelta) * snapDelta) + defaultParent.transform.eulerAngles.y;
            var modifiedStartRotation = startRot;
            modifiedStartRotation.y = yRotation;

            GameObject temp;
            // A direct prefab is instantiated at once; otherwise the addressable is awaited, so
            // the hover starts a frame or more later.
            if (defaultPrefab != null)
            {
                var offset = Vector3.one * SPAWNED_OBJECT_OFFSET;
                temp = Instantiate(defaultPrefab, offset, Quaternion.Euler(modifiedStartRotation), defaultParent);
            }
            else
            {
                var prefab = Storage.GetObjectPrefab(type);
                var offset = Vector3.one * SPAWNED_OBJECT_OFFSET;
                temp = await prefab.InstantiateAsync(offset, Quaternion.Euler(modifiedStartRotation), defaultParent).Task;
            }
            // The command is created before SetHoveringObject so the first click already has a
            // command to execute.
            CreatePlacingCommand(temp, true);
            SetHoveringObject(temp, type);
        }

        public void CreatePlacingCommand(GameObject objToMove, bool isNewlyCreated)
        {
            _placingCommand = new PlacingCommand(objToMove, isNewlyCreated);
        }

        /// <summary>
        /// Turns any piece, new or already placed, into the hovering object. Its start pose is
        /// captured before it is detached from a parent piece and reparented under defaultParent.
        /// </summary>
        public void SetHoveringObject(GameObject objToMove, string type)
        {
            objToMove.SetActive(true);
            _hoveringObject = objToMove;
            _hoveringObjectStartPosition = _hoveringObject.transform.localPosition;
            _hoveringObjectStartRotation = _hoveringObject.transform.localEulerAngles;
            // A piece stacked on another is unlinked: it is removed from source 0's child list and
            // its constraint destroyed, so it moves freely.
            if(_hoveringObject.TryGetComponent(out ParentConstraint parentConstraint))
            {
                parentConstraint.GetSource(0).sourceTransform.GetComponent<FurniturePiece>().childObjects.Remove(objToMove);
                Destroy(parentConstraint);
            }
            if (!_hoveringObject.TryGetComponent(out FurniturePiece piece)) piece = _hoveringObject.AddComponent<FurniturePiece>();
            _currentPiece = piece;
            piece.type = type;
            piece.isHovering = true;
            // SetParent keeps the world position, so the piece does not jump when it leaves its
            // parent piece.
            objToMove.transform.SetParent(defaultParent);
            _currentObjectMask = Storage.GetObjectPlaceableSurfaces(type);
            _objectCollisionMask = Storage.GetObjectCollideSurface(type);
            _objectRenderer = _hoveringObject.GetComponent<Renderer>();
            _meshCollider = _hoveringObject.GetComponent<MeshCollider>();
            _collisionChecker = !_hoveringObject.TryGetComponent(out CollisionChecker checker) ? _hoveringObject.AddComponent<CollisionChecker>() : checker;
            _collisionChecker.piece = piece;
            _collisionChecker.collisionLayerMask = Storage.GetObjectCollideSurface(type);
            // A kinematic, gravity-free Rigidbody lets trigger contacts be reported without
            // physics moving the piece.
            var rigidbody = !_hoveringObject.TryGetComponent(out Rigidbody body) ? _hoveringObject.AddComponent<Rigidbody>() : body;
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            // Unity requires a mesh collider to be convex before it can be a trigger; PlaceObject
            // later makes it non-convex and solid again.
            if (_meshCollider != null)
            {
                _meshCollider.convex = true;
                _meshCollider.isTrigger = true;
            }
            else
            {
                var boxCollider = _hoveringObject.GetComponent<BoxCollider>();
                boxCollider.isTrigger = true;
            }
            // Child surface objects are hidden while hovering; PlaceObject shows them again.
            ToggleChildObjects(false);
            _objectMaterials = new Material[_objectRenderer.materials.Length];
            
            for (int i = 0; i < _objectMaterials.Length; i++)
                _objectMaterials[i] = _objectRenderer.materials[i];

            // Holds one red material per slot so the renderer's slot count is the same in both
            // states.
            _redMaterialsBuffer = new Material[_objectMaterials.Length];

            for (int i = 0; i < _redMaterialsBuffer.Length; i++)
                _redMaterialsBuffer[i] = redMaterial;

            // Set directly because the setter skips unchanged values, and the new renderer would
            // otherwise keep its own materials while _canPlaceObject is false.
            _objectRenderer.materials = _canPlaceObject ? _objectMaterials : _redMaterialsBuffer;
            
            isHoveringObject = true;
            canSelectObject = false;
            OnNewObjectSet?.Invoke();
        }

        /// <summary>
        /// Places an object from a command, setting its position and rotation.
        /// </summary>
        /// <param name="objToTween">The GameObject to place.</param>
        /// <param name="position">The position to place the object.</param>
        /// <param name="eulerRotation">The rotation to apply as Euler angles.</param>
        public void PlaceObjectFromCommand(GameObject objToTween, Vector3 position, Vector3 eulerRotation)
        {
            // Requires a FurniturePiece on the object. The pose is set after SetHoveringObject, so
            // it is local to defaultParent, matching what TryPlaceObject stored.
            SetHoveringObject(objToTween, objToTween.GetComponent<FurniturePiece>().type);
            objToTween.transform.SetLocalPositionAndRotation(position, Quaternion.Euler(eulerRotation));
            PlaceObject();
        }

        /// <summary>
        /// Plays a tween animation for placing the object.
        /// </summary>
        /// <param name="obj">The GameObject to tween.</param>
        /// <param name="rend">The renderer of the object to get tween size from.</param>
        private void PlayTween(GameObject obj, Renderer rend)
        {
            // Records the clicked point, offsets the piece and tweens it back in 0.15 s. Room
            // rotation is blocked until the tween completes, when the sound, the event and the
            // piece's placement hook run.
            Vector3 start = obj.transform.position;
            Vector3 objectSize = rend.bounds.size;
            RoomRotation.instance.canRotate = false;

            if (_currentPiece.CurrentHoveringLayer == LayerMask.NameToLayer(WALL_SURFACE_LAYER))
            {
                // Wall pieces are pushed along their right axis, except pieces containing a
                // Window, which drop straight back with no offset.
                if (obj.GetComponentInChildren<Window>() == null)
                {
                    obj.transform.position += obj.transform.right * TWEEN_Y_OFFSET;
                }
            }
            else
            {
                obj.transform.position += Vector3.up * TWEEN_Y_OFFSET;
            }

            obj.transform.DOMove(start, TWEEN_TIME).SetEase(Ease.InCirc).OnComplete(() =>
            {
                RoomRotation.instance.canRotate = true;
                AudioManager.instance.PlaySound(AudioClipType.Placing);
                OnObjectTweenFinished?.Invoke(objectSize, start);
                obj.GetComponent<FurniturePiece>().OnObjectPlaced();
            });
        }

        /// <summary>
        /// Plays a tween animation for placing the object.
        /// </summary>
        /// <param name="tweenObject">The GameObject to tween.</param>
        /// <param name="parent">The new parent to set</param>
        private void PlayTweenWithReParent(GameObject tweenObject, Transform parent)
        {
            // Reads position and bounds from _hoveringObject while moving tweenObject; PlaceObject
            // passes the same object for both.
            Vector3 start = _hoveringObject.transform.position;
            Vector3 objectSize = _objectRenderer.bounds.size;
            RoomRotation.instance.canRotate = false;
            
            if (_currentPiece.CurrentHoveringLayer == LayerMask.NameToLayer(WALL_SURFACE_LAYER))
            {
                _hoveringObject.transform.position += _hoveringObject.transform.right * TWEEN_Y_OFFSET;
            }
            else
            {
                _hoveringObject.transform.position += Vector3.up * TWEEN_Y_OFFSET;
            }

            // The parent link is made only on completion, so the constraint offset is measured
            // from the final clicked position.
            tweenObject.transform.DOMove(start, TWEEN_TIME).SetEase(Ease.InExpo).OnComplete(() =>
            {
                RoomRotation.instance.canRotate = true;
                SetNewParent(tweenObject, parent, start);
                AudioManager.instance.PlaySound(AudioClipType.Placing);
                OnObjectTweenFinished?.Invoke(objectSize, start);
                tweenObject.GetComponent<FurniturePiece>().OnObjectPlaced();
            });
        }

        /// <summary>
        /// Sets a parent and position for an object using a ParentConstraint.
        /// </summary>
        /// <param name="child">The child GameObject to set a new parent for.</param>
        /// <param name="parent">The new parent Transform.</param>
        /// <param name="startPos">The starting position to calculate offset.</param>
        private void SetNewParent(GameObject child, Transform parent, Vector3 startPos)
        {
            // Links child to parent with a single-source ParentConstraint whose offsets keep the
            // child's current pose relative to the parent. The child is also registered in the
            // parent's child list.
            if (child.gameObject == parent.gameObject) return;

            // The placed piece takes the parent's layer as its hovering layer.
            if (_currentPiece != null)
            {
                _currentPiece.CurrentHoveringLayer = parent.gameObject.layer;
            }

            var constraint = child.AddComponent<ParentConstraint>();

            _constraintSource.sourceTransform = parent;
            _constraintSource.weight = 1;
            constraint.AddSource(_constraintSource);

            constraint.constraintActive = true;
            // Rest values of zero are the pose the constraint falls back to when inactive.
            constraint.translationAtRest = Vector3.zero;
            constraint.rotationAtRest = Vector3.zero;
            
            var childRotation = child.transform.eulerAngles;
            var parentRotation = parent.eulerAngles;

            var offset = startPos - parent.position;
            var parentType = parent.GetComponent<FurniturePiece>().type;
            var layerMask = Storage.GetObjectPlaceableSurfaces(parentType);
            var isWallSurface = layerMask == (layerMask | wallSurface) && layerMask != (layerMask | additionalSurface);
            
            // Offsets on floor-style parents are expressed in the parent's yaw frame only.
            // Wall-only parents use their full rotation.
            if (!isWallSurface)
            {
                offset = RotateVector(offset, -parent.eulerAngles.y);
            }
            else
            {
                offset = Quaternion.Inverse(parent.rotation) * offset;
            }
            
            constraint.SetTranslationOffset(0, offset);

            var furniturePiece = child.GetComponent<FurniturePiece>();
            furniturePiece.constraint = constraint;
            var scale = parent.localScale;
            // Offset normalised by parent scale over BASE_OBJECT_SCALE. With an offset of (1, 0.5,
            // 2) and a parent scale of (200, 100, -200), this gives (0.5, 0.5, 1); X and Z use
            // absolute scale, so mirroring does not flip the sign.
            furniturePiece.parentOffset = new Vector3(offset.x / (Math.Abs(scale.x) / BASE_OBJECT_SCALE),
                                                      offset.y / (scale.y / BASE_OBJECT_SCALE),
                                                      offset.z / (Math.Abs(scale.z) / BASE_OBJECT_SCALE));

            var parentToGlobalRotation = parent.transform.rotation;
            var childToGlobalRotation = child.transform.rotation;
            var childToParentRotation = Quaternion.Inverse(parentToGlobalRotation) * childToGlobalRotation;
            
            // Floor-style parents keep only the yaw difference; wall parents keep the child's full
            // rotation relative to the parent.
            if (!isWallSurface)
            {
                constraint.SetRotationOffset(0, new Vector3(0, childRotation.y - parentRotation.y, 0));
            }
            else
            {
                constraint.SetRotationOffset(0, childToParentRotation.eulerAngles);
            }
            
            parent.GetComponent<FurniturePiece>().childObjects.Add(child);
        }

        /// <summary>
        /// Rotates a vector about the Y axis by angle degrees, in the same direction as a Unity
        /// yaw. At 90 degrees (x, y, z) becomes (z, y, -x), so (1, 0, 0) becomes (0, 0, -1).
        /// </summary>
        private static Vector3 RotateVector(Vector3 vector, float angle)
        {
            var angleInRadians = angle * Mathf.Deg2Rad;

            var cosAngle = Mathf.Cos(angleInRadians);
            var sinAngle = Mathf.Sin(angleInRadians);

            var rotationMatrix = new Matrix4x4();
            rotationMatrix.SetRow(0, new Vector4(cosAngle, 0, sinAngle, 0));
            rotationMatrix.SetRow(1, new Vector4(0, 1, 0, 0));
            rotationMatrix.SetRow(2, new Vector4(-sinAngle, 0, cosAngle, 0));
            rotationMatrix.SetRow(3, new Vector4(0, 0, 0, 1));

            var rotatedVector4 = rotationMatrix * new Vector4(vector.x, vector.y, vector.z, 1);

            return new Vector3(rotatedVector4.x, rotatedVector4.y, rotatedVector4.z);
        }
        
        
        /// <summary>
        /// Removes conflicting objects from the room
        /// </summary>
        private async void RemoveConflictObjects()
        {
            // Runs only once a game is loaded. The room's 2D min and max points become X/Z bounds
            // from height 0 up to BASE_OBJECT_SCALE.
            if (!SaveManager.GameLoaded) return;
            
            var roomBounds = new Bounds();
            roomBounds.min = new Vector3(RoomCreationManager.instance.roomMinPoint.x, 0, RoomCreationManager.instance.roomMinPoint.y);
            roomBounds.max = new Vector3(RoomCreationManager.instance.roomMaxPoint.x, BASE_OBJECT_SCALE, RoomCreationManager.instance.roomMaxPoint.y);
            
            // Waits 10 ms before measuring.
            await Task.Delay(10);

            // The list is walked by index because pieces are removed inside the loop.
            for (int i = 0; i < SpawnedFurniture.Count; i++)
            {
                var obj = SpawnedFurniture[i];
                if(obj == null) continue;
                
                var colliderBounds = obj.GetComponent<Collider>().bounds;

                // collides is true only when all four bottom corners of the collider bounds, its
                // centre and the pivot lie inside the room bounds.
                bool collides = roomBounds.Contains(new Vector3(colliderBounds.min.x, colliderBounds.min.y, colliderBounds.min.z))
                                && roomBounds.Contains(new Vector3(colliderBounds.min.x, colliderBounds.min.y, colliderBounds.max.z))
                                && roomBounds.Contains(new Vector3(colliderBounds.max.x, colliderBounds.min.y, colliderBounds.min.z))
                                && roomBounds.Contains(new Vector3(colliderBounds.max.x, colliderBounds.min.y, colliderBounds.max.z))
                                && roomBounds.Contains(colliderBounds.center)
                                && roomBounds.Contains(obj.transform.position);
                Debug.Log(collides);
                var placeableMask = Storage.GetObjectPlaceableSurfaces(obj.GetComponent<FurniturePiece>().type);
                // Types that include all wall bits are also dropped when no wall collider lies
                // within OVERLAP_CIRCLE_RADIUS of their pivot.
                if (placeableMask == (placeableMask | wallSurface))
                {
                    // Remove if there is no wall collider
                    if (Physics.OverlapSphere(obj.transform.position, OVERLAP_CIRCLE_RADIUS, wallsColliders).Length == 0)
                    {
                        collides = false;
                    }
                }

                // Pieces with collision turned off are kept even when outside the room. i-- makes
                // the next item, which shifted into this index, be checked.
                if (!collides && obj.GetComponent<FurniturePiece>().collisionActive)
                {
                    SpawnedFurniture.Remove(obj);
                    i--;
                    Destroy(obj);
                }
            }
        }

        /// <summary>
        /// Toggles the activation of objects in child layers
        /// </summary>
        /// <param name="activeState"></param>
        private void ToggleChildObjects(bool activeState)
        {
            // Only direct children on the additional-surface or floor-surface layers are shown or
            // hidden; deeper descendants and other layers are untouched.
            int amount = _hoveringObject.transform.childCount;
            for (int i = 0; i < amount; i++)
            {
                var child = _hoveringObject.transform.GetChild(i).gameObject;
                if (child.layer == ADDITIONAL_SURFACE_LAYER || child.layer == FLOOR_SURFACE_LAYER)
                {
                    child.SetActive(activeState);
                }
            }
        }

        private void OnDestroy()
        {
            // Mirrors every subscription made in Awake.
            WallsCollidersCreation.OnWallsCollidersGenerated -= RemoveConflictObjects;
            WallsPainting.OnWallCustomizationPressed -= RemoveCurrentHoveringObject;
            FloorPainting.OnFloorCustomizationPressed -= RemoveCurrentHoveringObject;
            GameManager.OnGameStateChanged -= RemoveCurrentHoveringObjectOnStateChanged;
            BlueprintUI.OnDeleteAllPressed -= RemoveAllFurniture;
            BlueprintUI.OnDeleteFurniturePressed -= RemoveAllFurniture;
            SaveManager.OnSaveSlotChanged -= RemoveAllFurniture;
        }
    }
}
