/*
 * Wires up the blueprint panel, which is shown only while the game state is BluePrint. The delete
 * buttons raise static events; delete-all clears the outline in LineDrawer. Build turns a closed
 * drawn outline into a room and then closes the panel. Close returns the game to the Placing
 * state.
 */
using System;
using GeneralSystems;
using RoomCreation;
using UnityEngine;
using UnityEngine.UI;

namespace BluePrint
{
    public class BlueprintUI : MonoBehaviour
    {
        public static event Action OnDeleteAllPressed;
        public static event Action OnDeleteFurniturePressed;

        [SerializeField] private GameObject blueprintPanel;
        [SerializeField] private Button buildButton;
        [SerializeField] private Button deleteAllButton;
        [SerializeField] private Button deleteFurnitureButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private BlueprintMessageLogger messageLogger;

        private void Awake()
        {
            buildButton.onClick.AddListener(BuildRoom);
            deleteAllButton.onClick.AddListener(() => OnDeleteAllPressed?.Invoke());
            deleteFurnitureButton.onClick.AddListener(() => OnDeleteFurniturePressed?.Invoke());
            closeButton.onClick.AddListener(Close);
            GameManager.OnGameStateChanged += TogglePanel;
        }

        private void TogglePanel(GameState state)
        {
            blueprintPanel.SetActive(state == GameState.BluePrint);
        }

        private void BuildRoom()
        {
            // An open outline is refused with a message, and the game stays in BluePrint.
            if (!LineDrawer.instance.IsClosed)
            {
                messageLogger.Show(BlueprintMessage.RoomNotClosed);
                return;
            }
            // LineDrawer supplies corner points in meters, with mid-wall points already dropped.
            RoomCreationManager.instance.GenerateRoom(LineDrawer.instance.GetRoomPoints());
            Close();
        }

        private static void Close()
        {
            GameManager.UpdateGameState(GameState.Placing);
        }

        private void OnDestroy()
        {
            GameManager.OnGameStateChanged -= TogglePanel;
        }
    }
}
