/*
 * Chooses which cameras are active for each game state and nudges the game camera sideways while
 * the main menu is open. It subscribes to static game-state and menu events in Awake and removes
 * the same handlers in OnDestroy. OffsetCamera and ResetCamera share the _canOffsetCamera flag,
 * and each move is relative to the camera's current position.
 */
using DG.Tweening;
using GeneralSystems;
using UI.MainMenu;
using UnityEngine;

namespace CameraSystems
{
    public class CameraManager : MonoBehaviour
    {
        [SerializeField] private GameObject blueprintCamera;
        [SerializeField] private GameObject gameCamera;

        private const float TWEEN_TIME = .25f;
        private const float CAMERA_MOVE = .7f;
        private bool _canOffsetCamera = true;

        private void Awake()
        {
            GameManager.OnGameStateChanged += ToggleCameras;
            MainMenuUI.OnMenuOpened += OffsetCamera;
            MainMenuUI.OnMenuClosed += ResetCamera;
        }
    
        private void ToggleCameras(GameState state)
        {
            blueprintCamera.SetActive(state == GameState.BluePrint);
            // In the BluePrint state both cameras are active; only MainMenu turns the game camera
            // off.
            gameCamera.SetActive(state != GameState.MainMenu);
        }

        private void OffsetCamera()  
        {
            // The flag stops repeated menu-open events from stacking offsets; only ResetCamera
            // sets it back.
            if (!_canOffsetCamera) return;
            gameCamera.transform.DOComplete();
            Vector3 cameraPos = gameCamera.transform.position;
            // Example: a camera at (5, 2, 5) moves to (4.3, 2, 4.3) over 0.25 s.
            gameCamera.transform.DOMove(new Vector3(cameraPos.x - CAMERA_MOVE, cameraPos.y, cameraPos.z - CAMERA_MOVE), TWEEN_TIME);
            _canOffsetCamera = false;
        }

        private void ResetCamera()
        {
            _canOffsetCamera = true;
            // Completing first lets an unfinished offset land, so adding 0.7 back returns the
            // camera to its start, e.g. (4.3, 2, 4.3) back to (5, 2, 5).
            gameCamera.transform.DOComplete();
            Vector3 cameraPos = gameCamera.transform.position;
            gameCamera.transform.DOMove(new Vector3(cameraPos.x + CAMERA_MOVE, cameraPos.y, cameraPos.z + CAMERA_MOVE), TWEEN_TIME);
        }

        private void OnDestroy()
        {
            // The events are static, so without this they would keep calling into a destroyed
            // instance.
            GameManager.OnGameStateChanged -= ToggleCameras;
            MainMenuUI.OnMenuOpened -= OffsetCamera;
            MainMenuUI.OnMenuClosed -= ResetCamera;
        }
    }
}
