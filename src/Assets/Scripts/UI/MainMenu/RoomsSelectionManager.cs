/*
 * Manages the save-slot buttons and preview cards in the room selection panel. Each button
 * switches SaveManager to its 1-based slot, and all buttons stay disabled until the game finishes
 * loading. Before the menu opens, it captures a screenshot into the current slot's card and raises
 * OnScreenShotUpdated, which MainMenuUI answers by entering the MainMenu state. The card's date is
 * refreshed on each save and whenever the room list opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GeneralSystems;
using Screenshot;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MainMenu
{
    public class RoomsSelectionManager : MonoBehaviour
    {
        [SerializeField] private List<Button> saveButtons;
        [SerializeField] private List<SaveSlot> saveSlots;
        [SerializeField] private Canvas gameCanvas;
        public List<SaveSlot> GetSaveSlots => saveSlots;
        
        public static RoomsSelectionManager instance;
        public static event Action OnScreenShotUpdated;

        private void Awake()
        {
            instance = this;
            InitSaveButtons();

            MainMenuUI.OnBeforeMenuOpened += InvokeUpdateScreenShot;
            MainMenuUI.OnRoomsOpened += SetLastModifiedDate;
            Saving.SaveManager.OnSave += SetLastModifiedDate;
            Saving.SaveManager.OnGameLoaded += OnGameLoaded;
        }

        private void InitSaveButtons()
        {
            for (var i = 0; i < saveButtons.Count; i++)
            {
                // Copied on each iteration because the lambda would otherwise capture the shared
                // loop variable; button 0 selects slot 1, and button 2 selects slot 3.
                var index = i + 1;
                saveButtons[i].onClick.AddListener(() => { ChangeCurrentSaveSlot(index); });
            }
        }

        private void ChangeCurrentSaveSlot(int index)
        {
            // The buttons stay off until OnGameLoaded, so a second click cannot start another slot
            // change during a load.
            SetButtonsActiveState(false);
            Saving.SaveManager.instance.ChangeCurrentSaveSlot(index);
        }

        private void OnGameLoaded()
        {
            SetButtonsActiveState(true);
        }

        private void SetButtonsActiveState(bool activeState)
        {
            foreach (var button in saveButtons)
            {
                button.enabled = activeState;
            }
        }

        private void SetLastModifiedDate()
        {
            // Slots are 1-based while the list is 0-based, so slot 2 writes to saveSlots[1]; only
            // the short date is stored.
            saveSlots[Saving.SaveManager.CurrentSaveSlot - 1].SetDate(DateTime.Now.Date.ToShortDateString());
        }
        
        private void InvokeUpdateScreenShot()
        {
            StartCoroutine(UpdateScreenShot());
        }

        private IEnumerator UpdateScreenShot()
        {
            // The game canvas is disabled so the UI is left out of the capture.
            gameCanvas.enabled = false;
            // The index is read before the waits, so the image goes to the slot that was current
            // when the capture began.
            var index = Saving.SaveManager.CurrentSaveSlot - 1;
            ScreenshotTaker.instance.InvokeTakeScreenShot(false);
            // Waits for two frame ends before reading ScreenshotTaker.texture2D.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            saveSlots[index].SetImage(ScreenshotTaker.texture2D);
            OnScreenShotUpdated?.Invoke();
        }

        private void OnDestroy()
        {
            MainMenuUI.OnBeforeMenuOpened -= InvokeUpdateScreenShot;
            MainMenuUI.OnRoomsOpened -= SetLastModifiedDate;
            Saving.SaveManager.OnSave -= SetLastModifiedDate;
            Saving.SaveManager.OnGameLoaded -= OnGameLoaded;
        }
    }
}
