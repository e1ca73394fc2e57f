/*
 * Switches the game into screenshot mode when the assigned button is clicked, and back to placing
 * mode when Escape is pressed during screenshot mode; the current mode is read from and written to
 * GameManager.
 */
using GeneralSystems;
using UnityEngine;
using UnityEngine.UI;

namespace Screenshot
{
    public class ScreenshotManager : MonoBehaviour
    {
        [SerializeField] private Button screenshotStateButton;
    
        private void Awake()
        {
            screenshotStateButton.onClick.AddListener(ChangeState);
        }
    
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && GameManager.CurrentState == GameState.Screenshotting)
            {
                GameManager.UpdateGameState(GameState.Placing);
            }
        }

        private void ChangeState()
        {
            GameManager.UpdateGameState(GameState.Screenshotting);
        }
    }
}
