/*
 * Loads the Texts resource on the first lookup into a map from key to per-language strings, then
 * answers any enum by its member name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
    public static class LanguageManager
    {
        private static Dictionary<string, string[]> _texts;

        public static Language CurrentLanguage { get; set; }

        public static string GetText(Enum message)
        {
            if (_texts == null)
            {
                _texts = new Dictionary<string, string[]>();
                foreach (TextEntry entry in JsonUtility.FromJson<TextsFile>(Resources.Load<TextAsset>("Texts").text).texts)
                    _texts[entry.key] = entry.values;
            }

            // Example: PostTweetSuccess in German reads values[1] of the PostTweetSuccess entry;
            // an absent key or a short row throws.
            return _texts[message.ToString()][(int) CurrentLanguage];
        }

        [Serializable]
        private class TextsFile
        {
            public TextEntry[] texts;
        }

        [Serializable]
        private class TextEntry
        {
            public string key;
            public string[] values;
        }
    }
}
