/*
 * Shows workshop download progress as a running count over a total. It is driven by two static
 * download events, which are subscribed in Awake and removed in OnDestroy so that a destroyed
 * object is not called.
 */
using TMPro;
using UnityEngine;

namespace UI
{
    public class LoadingWorkshopItemsUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textField;
        
        private int _currentItemsLoaded;
        private int _maxItems;
        private string BaseString => "Loading workshop items...";

        private void Awake()
        {
            SteamWorkshop.OnItemsDownloadStarted += InitializeUI;
            SteamWorkshop.OnItemDownloaded += UpdateUI;
        }

        private void InitializeUI(int itemsCount)
        {
            // With zero items the text field is not enabled here, and _maxItems keeps whatever
            // value it had before.
            if (itemsCount == 0)
                return;
            
            _maxItems = itemsCount;
            textField.enabled = true;
        }

        private void UpdateUI(string fileName, string[] tagsArray)
        {
            // The counter is never reset, so after the third download of five the text ends in
            // 3/5.
            _currentItemsLoaded++;
            textField.text = BaseString + " " + _currentItemsLoaded + "/" + _maxItems;
        }

        private void OnDestroy()
        {
            SteamWorkshop.OnItemsDownloadStarted -= InitializeUI;
            SteamWorkshop.OnItemDownloaded -= UpdateUI;
        }
    }
}
