/*
 * Drives the main-menu options panel: previous/next buttons step through fixed language and
 * screen-resolution lists, and toggles write straight to fullscreen, vsync, tips and the
 * hide-tall-objects flag. The index properties are the single path for a choice, so each change
 * updates the label and applies the setting together. Awake wires every control, builds the
 * resolution list and forces vsync on. After a load, SaveManager.OnGameLoaded pushes the loaded
 * values back into the controls. Update watches the display resolution and rebuilds the list
 * whenever it changes.
 */
using System;
using System.Collections.Generic;
using Localization;
using Saving;
using TMPro;
using UI.Tips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MainMenu
{
    public class Options : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI languageText;
        [SerializeField] private Button nextLanguage;
        [SerializeField] private Button previousLanguage;
        /// <summary>
        /// Parallel to _languagesText: the same index must give the enum value and its display
        /// name, so add or reorder entries in both lists together.
        /// </summary>
        private readonly List<Language> _languages = new List<Language>
        {
            Language.English,
            Language.German,
            Language.Spanish,
            Language.French,
            Language.Ukrainian,
            Language.Portuguese,
            Language.Chinese,
            Language.Japanese,
            Language.Polish,
            Language.Turkish,
            Language.Swedish,
            Language.Italian
        };
        private readonly List<string> _languagesText = new List<string>
        {
            "English",
            "Deutsch",
            "Español",
            "Français",
            "Українська",
            "Português",
            "简体中文",
            "日本語",
            "Polski",
            "Türkçe",
            "Svenska",
            "Italiano"
        };
        private int _languageIndex;

        public static bool hideTallObjects = true;
        public static event Action<bool> OnHideTallObjectsPressed;

        /// <summary>
        /// Stepping past either end does not wrap; the clamp holds the index at the first or last
        /// language, so pressing next on the last entry reapplies it.
        /// </summary>
        private int LanguageIndex
        {
            get => _languageIndex;
            set
            {
                _languageIndex = Mathf.Clamp(value, 0, _languages.Count - 1);
                
                languageText.text = _languagesText[_languageIndex];
                LanguageManager.CurrentLanguage = _languages[_languageIndex];
            }
        }

        [SerializeField] private TextMeshProUGUI resolutionText;
        [SerializeField] private Button nextResolution;
        [SerializeField] private Button previousResolution;
        private readonly List<Resolution> _resolutions = new List<Resolution>();
        private Resolution _currentResolution;

        [SerializeField] private Toggle fullScreenToggle;
        [SerializeField] private Toggle vSyncToggle;
        [SerializeField] private Toggle tipsToggle;
        [SerializeField] private Toggle hideTallObjectsToggle;

        private int _resolutionIndex;

        /// <summary>
        /// Clamped like LanguageIndex, and every assignment calls Screen.SetResolution while
        /// keeping the current fullscreen mode, even when the index stays the same.
        /// </summary>
        private int ResolutionIndex
        {
            get => _resolutionIndex;
            set
            {
                _resolutionIndex = Mathf.Clamp(value, 0, _resolutions.Count - 1);
                
                resolutionText.text = GetCurrentResolutionText;
                Screen.SetResolution(_resolutions[_resolutionIndex].width, _resolutions[_resolutionIndex].height, Screen.fullScreen);
            }
        }

        private string GetCurrentResolutionText => $"{_resolutions[_resolutionIndex].width}x{_resolutions[_resolutionIndex].height}";

        private void Awake()
        {
            nextLanguage.onClick.AddListener(SelectNextLanguage);
            previousLanguage.onClick.AddListener(SelectPreviousLanguage);
            
            nextResolution.onClick.AddListener(SelectNextResolution);
            previousResolution.onClick.AddListener(SelectPreviousResolution);
            
            // Listeners are added before the toggles are set below, so those assignments also run
            // the handlers, for example SetVSync(true).
            fullScreenToggle.onValueChanged.AddListener(SetFullScreen);
            vSyncToggle.onValueChanged.AddListener(SetVSync);
            tipsToggle.onValueChanged.AddListener(SetTips);
            hideTallObjectsToggle.onValueChanged.AddListener(SetHideTallObjects);
            
            // Seeds the snapshot that Update compares against, so the list is not rebuilt again on
            // the first frame.
            _currentResolution.width = Screen.currentResolution.width;
            _currentResolution.height = Screen.currentResolution.height;
            UpdateResolutions();
            
            QualitySettings.vSyncCount = 1;
            vSyncToggle.isOn = true;
            
            fullScreenToggle.isOn = Screen.fullScreen;
            
            SaveManager.OnGameLoaded += SetSettingsValuesFromLoad;
        }

        private void SetSettingsValuesFromLoad()
        {
            // Casting the enum to an int only picks the right list entry when the enum's numeric
            // order matches the order of _languages.
            LanguageIndex = (int) LanguageManager.CurrentLanguage;
            vSyncToggle.isOn = QualitySettings.vSyncCount == 1;
            tipsToggle.isOn = TipsManager.TipsAllowed;
            hideTallObjectsToggle.isOn = hideTallObjects;
        }

        /// <summary>
        /// Polls every frame because the code has no change callback; a new monitor resolution can
        /// change which modes Screen.resolutions lists.
        /// </summary>
        private void Update()
        {
            if (_currentResolution.width != Screen.currentResolution.width || _currentResolution.height != Screen.currentResolution.height)
            {
                _currentResolution.width = Screen.currentResolution.width;
                _currentResolution.height = Screen.currentResolution.height;
                UpdateResolutions();
            }
        }

        private void UpdateResolutions()
        {
            _resolutions.Clear();
            foreach (var resolution in Screen.resolutions)
            {
                // Skips an entry only when it matches the width and height of the last one kept,
                // so repeated sizes appear once only if they come next to each other.
                if (_resolutions.Count == 0 || (_resolutions[_resolutions.Count - 1].width != resolution.width ||
                                                _resolutions[_resolutions.Count - 1].height != resolution.height))
                {
                    _resolutions.Add(resolution);
                }
            }
            
            // Selects the entry that matches the window size, then refreshes the label in case no
            // entry matched and the index stayed the same.
            SetResolutionIndex();
            resolutionText.text = GetCurrentResolutionText;
        }

        private void SelectNextLanguage()
        {
            LanguageIndex += 1;
        }

        private void SelectPreviousLanguage()
        {
            LanguageIndex -= 1;
        }

        private void SelectNextResolution()
        {
            ResolutionIndex += 1;
        }
        
        private void SelectPreviousResolution()
        {
            ResolutionIndex -= 1;
        }

        private void SetResolutionIndex()
        {
            // The loop does not stop at the first match, so the last matching entry wins. Each
            // match goes through ResolutionIndex and applies that resolution.
            for (var i = 0; i < _resolutions.Count; i++)
            {
                if (_resolutions[i].width == Screen.width && _resolutions[i].height == Screen.height)
                {
                    ResolutionIndex = i;
                }
            }
        }

        private static void SetFullScreen(bool fullScreen)
        {
            Screen.fullScreen = fullScreen;
        }

        private static void SetVSync(bool isOn)
        {
            QualitySettings.vSyncCount = isOn ? 1 : 0;
        }

        private static void SetTips(bool isOn)
        {
            TipsManager.TipsAllowed = isOn;
        }

        private static void SetHideTallObjects(bool isOn)
        {
            // Subscribers get the new value as the argument, but the static field still holds the
            // old one until the next line runs.
            OnHideTallObjectsPressed?.Invoke(isOn);
            hideTallObjects = isOn;
        }

        private void OnDestroy()
        {
            // The event is static, so without this it would keep calling into a destroyed panel.
            SaveManager.OnGameLoaded -= SetSettingsValuesFromLoad;
        }
    }
}
