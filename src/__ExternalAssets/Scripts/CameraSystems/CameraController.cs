/*
 * Drives an orthographic, isometric camera rig. Each frame after a game is loaded it eases the
 * zoom. Unless the pointer is over UI, a menu is open, Left Ctrl is held or the state is MainMenu,
 * it then moves the rig with WASD, pans it with the middle mouse, clamps it to the room and
 * pitches the camera with the right mouse. Room generation feeds in the room extents, which set
 * the movement bounds, the room centre and the zoom ceiling. _panToPosition is written by both
 * movement and panning, and _lastCamPosition is the anchor that orbiting eases away from.
 */
using System;
using GeneralSystems;
using Placing;
using RoomCreation;
using Saving;
using UI.MainMenu;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CameraSystems
{
    public class CameraController : MonoBehaviour
    {
        [SerializeField] private Camera cam;
        [SerializeField] private Camera worldCanvasOverlayCam;
        private Transform _camTransform;
        
        [Header("Movement")]
        public float speed = 2f;
        public float lerpSmoothness = 5f;

        /// <summary>
        /// Room centre on the ground plane; _yCenter holds the world z coordinate, taken from the y
        /// of the 2D room points.
        /// </summary>
        private float _xCenter;
        private float _yCenter;
        private const float CAMERA_Y_POS = 5.5f;
        private const float CAMERA_XZ_OFFSET = 5.5f;
        private const float CAMERA_MIN_SIZE = 2.5f;
        private Vector3 _isometricInput;
        private Bounds _cameraMovementBounds;

        [Header("Zooming")] 
        public float zoomStepMultiplier = 0.15f;
        public float zoomSmoothness = 10f;
        public float maxZoom;
        public float minZoom = 1f;
        /// <summary>
        /// Target orthographic size that ZoomCamera eases toward; GetZoomInput keeps it within
        /// minZoom..maxZoom.
        /// </summary>
        private float _newZoom;
        
        [Header("Panning")]
        public float panSmoothness = 10f;
        private Vector3 _panOrigin;
        private Vector3 _panToPosition;
    
        private Vector3 _minPoint;
        private Vector3 _maxPoint;
        
        [Header("Orbit")]
        [SerializeField] private Transform target;
        private Vector3 _startPoint;
        private Vector3 _endPoint;
        private bool _isOrbiting;
        private bool _orbitingBlocked;
        private const float MIN_ROTATION = 30;
        private const float MAX_ROTATION = 90;
        private const float TOP_STATE_ANGLE = 75;
        /// <summary>
        /// Rig position at the start of an orbit; orbiting interpolates from here toward _endPoint,
        /// so movement, panning and centring keep it current.
        /// </summary>
        private Vector3 _lastCamPosition;
        
        private bool _isOnTop;
        public static event Action<bool> OnCameraTopStateChanged;

        private void Awake()
        {
            RoomCreationManager.OnRoomGenerated += CalculateOrthoSize;
            MainMenuUI.OnMenuOpened += CenterCamera;
        }

        private void Start()
        {
            _panToPosition = transform.position;
            _camTransform = cam.transform;
            
            SetCameraBounds();
        }

        private void Update()
        {
            if (!SaveManager.GameLoaded) return;
        
            // Runs before the input guards, so a zoom already in progress keeps easing while the
            // pointer is over UI or a menu is open.
            ZoomCamera();
        
            if (EventSystem.current.IsPointerOverGameObject()) return;
            if(MainMenuUI.menuOpened || TwitterAPI.TwitterUIManager.twitterMenuOpened 
                                     || Input.GetKey(KeyCode.LeftControl)) return;
            if (GameManager.CurrentState == GameState.MainMenu) return;

            GetIsometricInput();
            // MoveCamera overwrites _panToPosition with the rig position, so GetPanInput must run
            // after it to set a fresh drag target in the same frame.
            MoveCamera();

            GetZoomInput();
            
            GetPanInput();
            PanCamera();

            ClampCameraPosition();

            OrbitCamera();
            
            if(Input.GetKeyDown(KeyCode.C)) CenterCamera();
        }

        private void CalculateOrthoSize(Vector2 minPoint, Vector2 maxPoint, bool sameSize)
        {
            _minPoint = new Vector3(minPoint.x, 0f, minPoint.y);
            _maxPoint = new Vector3(maxPoint.x, 0f, maxPoint.y);
            SetCameraBounds();

            Bounds bound = new Bounds();

            bound.min = _minPoint;
            bound.max = _maxPoint;
        
            // Half the longer side of the room becomes the orthographic size, with a floor of 2.5.
            // For example, min (0,0) and max (10,6) give 5, a centre of (5,3) and a centred rig at
            // (10.5, 5.5, -2.5).
            float regionSize = Math.Max(bound.size.x, bound.size.z) * .5f;
            regionSize = Mathf.Max(CAMERA_MIN_SIZE, regionSize);

            _xCenter = (minPoint.x + maxPoint.x) / 2f;
            _yCenter = (minPoint.y + maxPoint.y) / 2f;

            CenterCamera();

            maxZoom = regionSize;
            cam.orthographicSize = regionSize;
            worldCanvasOverlayCam.orthographicSize = regionSize;

            // Point straight above the orbit target at rig height; a fully top-down pitch moves
            // the rig onto it.
            _endPoint = new Vector3(target.position.x, CAMERA_Y_POS, target.position.z);
        }

        private void InvokeCenterCamera(GameState state)
        {
            if(state == GameState.MainMenu)
            {
                CenterCamera();
            }
        }
    
        private void CenterCamera()
        {
            transform.position =
                _lastCamPosition = new Vector3(CAMERA_XZ_OFFSET + _xCenter, CAMERA_Y_POS, -CAMERA_XZ_OFFSET + _yCenter);
            // Pitch 30 matches MIN_ROTATION, and yaw -45 matches the rotation that
            // GetIsometricInput applies to keyboard input.
            cam.transform.rotation = Quaternion.Euler(30f, -45f, 0f);
            _newZoom = maxZoom;
            
            _lastCamPosition = transform.position;

            OnCameraTopStateChanged?.Invoke(false);
        }

        private void SetCameraBounds()
        {
            _cameraMovementBounds = new Bounds();
            // The camera may travel 4 units past the room on every side.
            _cameraMovementBounds.min = new Vector3(_minPoint.x - 4f, 0f, _minPoint.z - 4f);
            _cameraMovementBounds.max = new Vector3(_maxPoint.x + 4f, 0f, _maxPoint.z + 4f);
        }
        
        private void GetIsometricInput()    
        {
            if (_isOrbiting) return;
            float xAxis = 0;
            // When both keys of an axis are held, D and W take precedence.
            if (Input.GetKey(KeyCode.D)) xAxis = 1;
            else if (Input.GetKey(KeyCode.A)) xAxis = -1;

            float zAxis = 0;
            if (Input.GetKey(KeyCode.W)) zAxis = 1;
            else if (Input.GetKey(KeyCode.S)) zAxis = -1;

            var dir = new Vector3(xAxis, 0, zAxis).normalized; //get xAxis/zAxis as vector, normalized direction
        
            // Turns the input -45 degrees about Y so that keys follow the camera's yaw. For
            // example, W, which is (0,0,1), becomes about (-0.707, 0, 0.707), the camera's
            // horizontal forward.
            var matrix = Matrix4x4.Rotate(Quaternion.Euler(0, -45, 0)); //rotate 45 degrees (axix / isometric)
            _isometricInput= matrix.MultiplyPoint3x4(dir);
        }
    
        private void MoveCamera()
        {
            // Step size grows with the orthographic size, so on-screen speed stays similar at any
            // zoom. For example, size 5, minZoom 1 and speed 2 give a 5-unit target offset. Easing
            // covers about 8% of that per frame at 60 fps, so the rig moves about 25 units a
            // second.
            float zoomAmount = cam.orthographicSize / minZoom * .5f;
            var translation = speed * zoomAmount;

            var cameraPos = transform.position;
        
            cameraPos = Vector3.Lerp(cameraPos, cameraPos + _isometricInput * translation, Time.unscaledDeltaTime * lerpSmoothness);

            transform.position = cameraPos;

            _panToPosition = cameraPos;

            if (_isometricInput != Vector3.zero)
                _lastCamPosition = transform.position;
        }

        private void GetZoomInput()
        {
            if (PlacingObjects.isHoveringObject)
                return;
            
            if (Input.mouseScrollDelta.y != 0)
            {
                // Each scroll notch moves the target by 15% of maxZoom, measured from the current
                // size rather than the previous target. For example, maxZoom 5 gives 0.75 per
                // notch.
                _newZoom = cam.orthographicSize - Input.mouseScrollDelta.y * maxZoom * zoomStepMultiplier;
            }
        
            // Clamped on every frame, even without scrolling, so a lowered maxZoom also pulls the
            // target down.
            _newZoom = Mathf.Clamp(_newZoom, minZoom, maxZoom);
        }

        private void ZoomCamera()
        {
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, _newZoom, Time.unscaledDeltaTime * zoomSmoothness);
            worldCanvasOverlayCam.orthographicSize = cam.orthographicSize;
        }

        private void GetPanInput()
        {
            if (_isOrbiting) return;
            if (Input.GetMouseButtonDown(2))
                _panOrigin = cam.ScreenToWorldPoint(Input.mousePosition);
            if (Input.GetMouseButton(2))
            {
                Vector3 posDiff = _panOrigin - cam.ScreenToWorldPoint(Input.mousePosition);
                posDiff.y = 0;
            
                _panToPosition = transform.position + posDiff;
                _lastCamPosition = transform.position;
            }
        }

        private void PanCamera()
        {
            // Keyboard movement and orbiting take priority over a pending pan target.
            if (_isometricInput != Vector3.zero || _isOrbiting) return;
            transform.position =
                Vector3.Lerp(transform.position, _panToPosition, Time.unscaledDeltaTime * panSmoothness);
        }

        private void ClampCameraPosition()
        {
            // 0 when fully zoomed out, and larger when zoomed in. For example, maxZoom 5 at size
            // 2.5 gives 1, which widens the lower x limit and the upper z limit by one unit.
            float zoomAmount = maxZoom / cam.orthographicSize - 1;
            var camPos = transform.position;
            float x = Mathf.Clamp(camPos.x, _cameraMovementBounds.min.x - zoomAmount, _cameraMovementBounds.max.x + CAMERA_Y_POS);
            float z = Mathf.Clamp(camPos.z, _cameraMovementBounds.min.z - CAMERA_Y_POS, _cameraMovementBounds.max.z + zoomAmount);
            camPos = new Vector3(x, camPos.y, z);
            transform.position = camPos;
        }

        private void OrbitCamera()
        {
            if (Input.GetMouseButtonUp(1))
                _isOrbiting = false;
        
            if (!Input.GetMouseButton(1)) return;
        
            if (cam.transform.eulerAngles.x == MIN_ROTATION && Input.GetAxis("Mouse X") > .2f) return;
            if (cam.transform.eulerAngles.x == MAX_ROTATION && Input.GetAxis("Mouse X") > .2f) return;
        
            CheckIfOnTop();
        
            _isOrbiting = true;
        
            // Vertical mouse motion changes pitch; the step is capped so it cannot pass 90 and is
            // then clamped to 30..90.
            var newDelta = -Input.GetAxis("Mouse Y") * 300 * Time.deltaTime;
            if (_camTransform.eulerAngles.x + newDelta > MAX_ROTATION)
                newDelta = MAX_ROTATION - _camTransform.eulerAngles.x;

            _camTransform.Rotate(newDelta, 0, 0);

            _camTransform.eulerAngles = new Vector3(
                Mathf.Clamp(_camTransform.eulerAngles.x, MIN_ROTATION, MAX_ROTATION),
                _camTransform.eulerAngles.y,
                _camTransform.eulerAngles.z);

            // Maps pitch 30..90 onto 0..1. For example, 60 degrees gives 0.5, which puts the rig
            // halfway between _lastCamPosition and _endPoint.
            float t =  Mathf.Abs((_camTransform.eulerAngles.x - MIN_ROTATION) / 60);
            transform.position = Vector3.Lerp(_lastCamPosition, _endPoint, t);
        }

        /// <summary>
        /// Edge-triggered: the event fires only when pitch crosses 75 degrees in either direction.
        /// It is called before this frame's rotation, so it reads the previous frame's pitch.
        /// </summary>
        private void CheckIfOnTop()
        {
            if (cam.transform.eulerAngles.x > TOP_STATE_ANGLE && !_isOnTop)
            {
                _isOnTop = true;
                OnCameraTopStateChanged?.Invoke(_isOnTop);
            }
            else if (cam.transform.eulerAngles.x <= TOP_STATE_ANGLE && _isOnTop)
            {
                _isOnTop = false;
                OnCameraTopStateChanged?.Invoke(_isOnTop);
            }
        }
        
        private void OnDestroy()
        {
            RoomCreationManager.OnRoomGenerated -= CalculateOrthoSize;
            MainMenuUI.OnMenuOpened -= CenterCamera;
            GameManager.OnGameStateChanged -= InvokeCenterCamera;
        }
    }
}
