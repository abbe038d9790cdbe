/*
 * Keeps a UI Text on the same GameObject showing the translation of a key from
 * KoLocalizationManager, redrawing it whenever the key or the language changes. Replacements come
 * either as an array of ids or as a dictionary, set through SetText. Start must find a Text
 * component before any text is drawn or the language subscription is made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
    public class KoLocalizedString : MonoBehaviour
    {
        [SerializeField] private string key;

        private Text _localizedText;
        private string[] replacementIds;
        private Dictionary<string, string> replacements;

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                UpdateText();
            }
        }

        private void Start()
        {
            _localizedText = GetComponent<Text>();

            if (_localizedText == null) Debug.LogError("[KoLocalizedString] No text component attached to " + gameObject.name);
            else
            {
                UpdateText();

                KoSingletonPrefab<KoLocalizationManager>.Instance.OnLanguageChanged += UpdateText;
            }
        }

        void OnDestroy()
        {
            KoSingletonPrefab<KoLocalizationManager>.Instance.OnLanguageChanged -= UpdateText;
        }

        private void UpdateText()
        {
            // Does nothing until Start has found the Text, so SetText called before Start only
            // stores values for Start to draw.
            if (KoSingletonPrefab<KoLocalizationManager>.Instance != null && !string.IsNullOrEmpty(key) && _localizedText != null)
            {
                // Replacement ids take precedence over the dictionary; with neither, the key is
                // translated plainly.
                if (replacementIds != null) _localizedText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.TranslateWithReplacements(Key, replacementIds);
                else if (replacements != null) _localizedText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.TranslateWithReplacements(Key, replacements);
                else _localizedText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate(Key);

            }
        }

        /// <summary>
        /// Clears the other kind of replacement; assigning Key then triggers the redraw.
        /// </summary>
        public void SetText(string pKey, string[] pReplacementIds)
        {
            replacementIds = pReplacementIds;
            replacements = null;
            Key = pKey;
        }

        public void SetText(string pKey, Dictionary<string,string> pReplacements)
        {
            replacementIds = null;
            replacements = pReplacements;
            Key = pKey;
        }
    }
}
