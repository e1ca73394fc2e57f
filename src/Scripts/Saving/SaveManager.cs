using System;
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

        private void Awake()
        {
            instance = this;
        }

        public void ChangeCurrentSaveSlot(int index)
        {
            OnSave?.Invoke();
            CurrentSaveSlot = index;
            OnSaveSlotChanged?.Invoke();
            GameLoaded = true;
            OnGameLoaded?.Invoke();
        }
    }
}
