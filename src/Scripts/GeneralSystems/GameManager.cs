/*
 * Holds the global game state and announces each change. The first game-loaded event returns to
 * the main menu; the handler then unsubscribes itself, so later loads do not.
 */
using System;
using Saving;
using UnityEngine;

namespace GeneralSystems
{
    public class GameManager : MonoBehaviour
    {
        public static GameState CurrentState { get; private set; }
        public static event Action<GameState> OnGameStateChanged;

        private void Awake()
        {
            CurrentState = GameState.MainMenu;
            SaveManager.OnGameLoaded += OpenMainMenu;
        }

        private void OpenMainMenu()
        {
            SaveManager.OnGameLoaded -= OpenMainMenu;
            UpdateGameState(GameState.MainMenu);
        }

        public static void UpdateGameState(GameState state)
        {
            CurrentState = state;
            // The state is set before listeners run, so they read the new value.
            OnGameStateChanged?.Invoke(state);
        }

        private void OnDestroy()
        {
            SaveManager.OnGameLoaded -= OpenMainMenu;
        }
    }
}
