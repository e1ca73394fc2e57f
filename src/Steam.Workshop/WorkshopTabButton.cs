/*
 * A tab button that reports its click, along with the view it controls, through
 * OnTabButtonSelected; a listener such as WorkshopUI then sets its text colour and shows or hides
 * the view through the two setters.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Steam.Workshop
{
    public class WorkshopTabButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private GameObject view;

        public event Action<WorkshopTabButton, GameObject> OnTabButtonSelected;

        private void Awake()
        {
            button.onClick.AddListener(SelectButton);
        }

        private void SelectButton()
        {
            OnTabButtonSelected?.Invoke(this, view);
        }

        public void SetButtonColor(Color color)
        {
            text.color = color;
        }
        
        public void SetViewActive(bool activeState)
        {
            view.SetActive(activeState);
        }
    }
}
