/*
 * Looks up blueprint messages in the current language, keyed by the enum member's name.
 */
using BluePrint;
using UnityEngine;

namespace Localization
{
    public class BlueprintLocalization : MonoBehaviour
    {
        public string GetLocalizedText(BlueprintMessage message)
        {
            return LanguageManager.GetText(message);
        }
    }
}
