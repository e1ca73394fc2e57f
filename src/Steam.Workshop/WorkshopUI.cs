/*
 * Makes the listed tab buttons act as one group: choosing any tab turns its text white and shows
 * its view, while every other tab gets inactiveColor and hides its view.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Steam.Workshop
{
    public class WorkshopUI : MonoBehaviour
    {
        [SerializeField] private Color inactiveColor;
        [SerializeField] private List<WorkshopTabButton> allButtons = new List<WorkshopTabButton>();

        private void Awake()
        {
            // Only buttons in the list when Awake runs are subscribed.
            foreach (var button in allButtons)
            {
                button.OnTabButtonSelected += SelectButton;
            }
        }
        
        private void SelectButton(WorkshopTabButton selectedButton, GameObject selectedView)
        {
            foreach (var button in allButtons)
            {
                // selectedView goes unused, since each button toggles its own view.
                var isEqual = selectedButton == button;
                button.SetButtonColor(isEqual ? Color.white : inactiveColor);
                button.SetViewActive(isEqual);
            }
        }
    }
}
