/*
 * A language picker button. A click stores its language code in player data, and its sprite is
 * highlighted when the stored language matches its code. The highlight refreshes on enable. If the
 * localization manager existed at Start, it also refreshes whenever the manager raises its
 * language-changed event, and that subscription is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Quavarel;
using PrideLin;

namespace UndeadCityRun
{
    public class UdLanguageButton : MonoBehaviour
    {
        [SerializeField]
        private string languageCode = string.Empty;

        [SerializeField]
        private Image button;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener( ChangeLanguage );

            if (KoSingletonPrefab<KoLocalizationManager>.Exists)
            {
                KoSingletonPrefab<KoLocalizationManager>.Instance.OnLanguageChanged += LanguageChanged;
            }
        }

        private void OnDestroy()
        {
            if (KoSingletonPrefab<KoLocalizationManager>.Exists)
            {
                KoSingletonPrefab<KoLocalizationManager>.Instance.OnLanguageChanged -= LanguageChanged;
            }
        }

        private void OnEnable()
        {
            LanguageChanged();
        }

        public void ChangeLanguage()
        {
            // An empty code makes a click do nothing.
            if (!string.IsNullOrEmpty(languageCode))
            {
                KoSingletonPrefab<UdPlayerData>.Instance.Language = languageCode;
            }
        }

        public void LanguageChanged()
        {
            // Logic for highlighting yellow by matching the language
            if (button != null)
            {
                // The code is compared against player data, not the localization manager, so the
                // highlight tracks whatever language is stored there.
                if (KoSingletonPrefab<UdPlayerData>.Instance.Language == languageCode)
                {
                    button.sprite = KoAssetLoader.LoadSpriteFromAtlas( "Art/Atlas/MainAtlas" , "ui_button_with_yellow" );
                }
                else
                {
                    button.sprite = KoAssetLoader.LoadSpriteFromAtlas( "Art/Atlas/MainAtlas" , "ui_button_circle" );
                }
            }
        }

    }
}
