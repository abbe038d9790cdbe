using System;
using System.Collections.Generic;
using UnityEngine;
using PrideLin;

namespace PrideLin
{
	/// <summary>
	/// Loads one language database as key/value strings and translates keys, with lookups, gender
	/// variants, placeholders and number formatting.
	/// </summary>
	public class KoLocalizationManager : KoSingletonPrefab<KoLocalizationManager>
	{
		// The culture to use if no localization culture has been set
		public const string         DEFAULT_LANGUAGE 	= "en";
		
		// This property name is expected in languages to specify the culture
		private const string       CULTURE_KEY   		= "culture";

		// Female localization text
		private const string       FEMALE_LOC_SUFFIX 	= "_female";
		
		// These surround string identifiers in localization texts to identify
		// parameters to provide
		private const string PARAMETER_PREFIX 			= "{";
		private const string PARAMETER_SUFFIX 			= "}";
		
		// Surrounds a localization key to look that key up 
		private const string LOOKUP_PREFIX = "#";
		private const string LOOKUP_SUFFIX = "#";
		
		// Localization strings, as parsed form the language CSV
		private Dictionary<string, string> _localizationStrings;
		
		// Currently loaded language data
		private KoStaticDataDatabase _currentLang;
	
		// Language to load if it is not loaded through locale settings etc
		public KoStaticDataDatabase DefaultLang;
		
		// Set by any code that wants to be informed when the languafge changes
		public Action OnLanguageChanged;

		/// <summary>
		/// Counts database entries, duplicates included, not dictionary keys.
		/// </summary>
		public int 			LoadedKeyCount 					{get { return _currentLang != null ? _currentLang.Count : 0;}}
	
		protected override void Awake()
		{
			base.Awake();
			LoadLanguage(DefaultLang);
		}

		/// <summary>
		/// Load the data for the different language.
		/// </summary>
		public void LoadLanguage(KoStaticDataDatabase languageData)
		{
			// Loading the same database again neither rebuilds the table nor raises
			// OnLanguageChanged.
			if (languageData == _currentLang)
			{
				return;
			}
	
			_currentLang = languageData;
	
			_localizationStrings = new Dictionary<string, string>();
			
			// Load all the key/value pairs into the dictionary for fast access
			// Ignore any dupllicate keys
			for (int index = 0; index < languageData.Count; ++index)
			{
				// The first value wins for a duplicate key; later ones are logged and dropped.
				if (!_localizationStrings.ContainsKey(languageData.StaticDataValue(index).key))
					_localizationStrings.Add(languageData.StaticDataValue(index).key, languageData.StaticDataValue(index).value);
				else 
					Debug.LogError("[KoLocalizationManager] Duplicate key found in localization: " + languageData.StaticDataValue(index).key);
			}
	
			if (OnLanguageChanged != null)
			{
				OnLanguageChanged();
			}
		}
	
		/// <summary>
		/// Translate the identifier.
		/// </summary>
		/// <param name="pKey">Localization string identifier</param>
		public string Translate(string pKey)
		{
			// Look up the requested string
			
			string translation;
	
			// Service localized String
			string 	result 		= string.Empty;
			
			// We may get called before loading the language, in which case an empty string is returned
			
			if (_localizationStrings != null)
				result = _localizationStrings.TryGetValue(pKey, out translation) ? translation : pKey;
			
			// A missing key comes back as the key itself; before any language is loaded the result
			// is empty.
			result = ReplaceLookups(result);
			
			return result;
		}
		
		/// <summary>
		/// Parses a translation string for lookups. Lookups are like text replacement but it makes the order
		/// of the params in the csv strings more natural
		/// E.g for strings like:
		/// [DUST_TOPAZ_SPRITE_NAME] 	= Topaz Dust
		/// [DUST_PITAYA_SPRITE_NAME]	= Pitaya Dust
		/// [SHOP_EGG_BUTTON_TEXT]		= Buy #DUST_TOPAZ_SPRITE_NAME#
		/// 
		/// The button text will be translated to "Buy Topaz Dust".
		/// 
		/// A "#" that does not enclose a known key is kept as it is.
		/// </summary>
		/// <returns>The lookups.</returns>
		/// <param name="translation">Translation.</param>
		private string ReplaceLookups(string translation)
		{
			// Walks each # in turn. A #KEY# with a known key is replaced by its translation, which
			// can hold lookups of its own; anything else is copied over as it is.
			int index = translation.IndexOf(LOOKUP_PREFIX);
			
			if(index >= 0)
			{
				int previousIndex 			= 0;
				string result   			= string.Empty;
				
				while(index >= 0)
				{
					// The closing # is searched after the opening one, so ## gives an empty lookup
					// and is copied over.
					int closeIndex          = translation.IndexOf(LOOKUP_SUFFIX, index + 1);
					
					if(closeIndex >= 0)
					{
						string lookup          	= translation.Substring(index + 1, closeIndex - index - 1);
						
						if(!string.IsNullOrEmpty(lookup) && _localizationStrings.ContainsKey(lookup))
						{
							result 				= string.Format("{0}{1}{2}", result, translation.Substring(previousIndex, index - previousIndex), Translate(lookup));
							previousIndex 		= closeIndex + 1;
							index          		= translation.IndexOf(LOOKUP_PREFIX, closeIndex + 1);
						}
						else
						{
							// On a miss only the opening # is copied over and the search goes on
							// from the next character, so the closing # can open the next lookup.
							result 				= string.Format("{0}{1}", result, translation.Substring(previousIndex, index - previousIndex + 1));
							previousIndex 		= index + 1;
							index          		= translation.IndexOf(LOOKUP_PREFIX, previousIndex);
						}
					}
					else
					{
						result 					= string.Format("{0}{1}", result, translation.Substring(previousIndex, index - previousIndex + 1));
						previousIndex 			= index + 1;
						index          			= translation.IndexOf(LOOKUP_PREFIX, previousIndex);
					}
				}
				
				// The text after the last handled # is added at the end.
				result 							= string.Format("{0}{1}", result, translation.Substring(previousIndex));
				translation 					= result;
			}
			
			return translation;
		}
	
		public string TranslateWithGender(string stringId, CharacterGender gender)
		{
			return Translate(GetGenderedStringId(stringId, gender));
		}
	
		// Return the string id to use for the given gender
		// (Which may not be different, depending on loc data
		public string GetGenderedStringId(string stringId, CharacterGender gender)
		{
			// Only Female looks for a variant; without a _female key the plain key is used.
			if (gender == CharacterGender.Female)
			{
				if (StringIdExists(stringId + FEMALE_LOC_SUFFIX))
				{
					stringId = stringId + FEMALE_LOC_SUFFIX;
				}
			}
			return stringId;
		}
			/// <summary>
		/// Translates a UI string with a set of replacement values inserted. The replacements need to
		/// be wrapped in { and } e.g. "Hello {PlayerName}"
		/// </summary>
		/// <returns>The translated and replaced string.</returns>
		/// <param name="stringId">Localization key.</param>
		/// <param name="replacements">Dictionary of replacements to pass in</param>
		public string TranslateWithReplacements(string stringId, Dictionary<string, string> replacements)
		{
			string translation = Translate(stringId);

			foreach (var item in replacements)
			{
				// The placeholders use the {Key} form; a placeholder with no entry stays in the
				// text.
				translation = translation.Replace("{" + item.Key + "}", item.Value);
			}

			return translation;
		}

		/// <summary>
		/// Takes a localization string with "{phs}" parameters in it and replaces them
		/// with the other parameters passed in. Parameters should be in pairs:
		/// {0} is the placeholder text to be replaced
		/// {1} is the text to replace {0} with
		/// </summary>
		/// <returns>The replaced string.</returns>
		/// <param name="stringId">String identifier.</param>
		/// <param name="replacements">Replacements.</param>
		public string TranslateWithReplacements(string stringId, params string[] replacements)
		{
			string translation = Translate(stringId);

			// The values come in pairs; an odd last value has no pair and is ignored.
			for (int i = 0; i < replacements.Length - 1; i += 2)
				translation = translation.Replace("{" + replacements[i] + "}", replacements[i + 1]);

			return translation;
		}
		
		/// <summary>
		/// Takes a localization string with "{phs}" parameters in it and performs translations
		/// on all the other parameters passed in. Parameters should be in pairs:
		/// {0} is the placeholder text to be replaced
		/// {1} is the loc key of the string to translate to replace {0}
		/// </summary>
		/// <returns>The replaced string.</returns>
		/// <param name="stringId">String identifier.</param>
		/// <param name="replacementIds">Replacements.</param>
		public string TranslateWithReplacementStringIds(string stringId, params string[] replacementIds)
		{
			string translation = Translate(stringId);
			
			// Replacements, stored as alternating keys and strings
			for (int i = 0; i < replacementIds.Length - 1; i += 2)
			{
				// Replacement string is either a translation or actual text. Translations will be a locid
				string replacementString = replacementIds[i+1];
				
				// A value that is a known key is translated, any other value is inserted as plain
				// text.
				if (_localizationStrings.ContainsKey(replacementString))
				{
					translation = translation.Replace("{" + replacementIds[i] + "}", Translate(replacementString));
				}
				else
				{
					translation = translation.Replace("{" + replacementIds[i] + "}", replacementString);
				}
			}

			return translation;
		}
		
		public System.Globalization.CultureInfo SystemCultureInfo() 
		{
			// The language data's culture entry names the culture; without it Translate returns
			// "culture", which CultureInfo may reject.
			string cultureName = Translate(CULTURE_KEY);
			return new System.Globalization.CultureInfo(cultureName);
		}
		
		/// <summary>
		/// Format the specified number using this set of localization strings
		/// </summary>
		public string Format(int number) 
		{
			System.Globalization.CultureInfo cultureInfo = SystemCultureInfo();
			// N0 gives group separators and no decimals, e.g. 1234567 is "1,234,567" in en and
			// "1.234.567" in de.
			return number.ToString("N0", cultureInfo);
		}
		
	    /// <summary>
		/// Format the specified number using this set of localization strings
		/// </summary>
		public string Format(float number) 
		{
            return number.ToString("N0", SystemCultureInfo());
		}

		/// <summary>
		/// Format the specified number to a number of decimal places using this set of localization strings
		/// </summary>
		public string FormatWithDecimalPlaces(float number, int decimalPlaces) 
		{
			// e.g. 2 gives "N2", so 1234.5 is "1,234.50" in en.
			string formatString = string.Format("N{0}", decimalPlaces);
			return number.ToString(formatString, SystemCultureInfo());
		}
		
		public string Format(double number) 
		{
			return number.ToString("N0", SystemCultureInfo());
		}
		
		public string FormatWithDecimalPlaces(double number, int decimalPlaces) 
		{
			string formatString = string.Format("N{0}", decimalPlaces);
			return number.ToString(formatString, SystemCultureInfo());
		}

        /// <summary>
        /// Return the language code for the device's configured language.
        /// See: http://www.w3.org/TR/REC-html40/struct/dirlang.html#langcodes
        /// </summary>
        public static string GetSystemLanguage() 
		{
			// Any language not listed falls back to DEFAULT_LANGUAGE.
			SystemLanguage lang = Application.systemLanguage;
			string language = DEFAULT_LANGUAGE;
	
			switch (lang)
			{
				case SystemLanguage.English:
					language = DEFAULT_LANGUAGE;
					break;
				case SystemLanguage.French:
					language = "fr";
					break;
				case SystemLanguage.Italian:
					language = "it";
					break;
				case SystemLanguage.German:
					language = "de";
					break;
				case SystemLanguage.Spanish:
					language = "es";
					break;
				case SystemLanguage.Turkish:
					language = "tr";
					break;
				case SystemLanguage.Portuguese:
					language = "pt-BR";
					break;
				case SystemLanguage.Russian:
					language = "ru";
					break;			
				case SystemLanguage.Korean:
					language = "kr";
					break;
				case SystemLanguage.Japanese:
					language = "jp";
					break;
				case SystemLanguage.Chinese:
					language = "zh-CHS";
					break;
				case SystemLanguage.Indonesian:
					language = "id";
					break; 
				case SystemLanguage.Polish:
					language = "pl";
					break; 
				case SystemLanguage.Finnish:
					language = "fi";
					break;
				case SystemLanguage.Arabic:
					language = "ar";
					break;
			}
			return language;
		}
	
		public bool StringIdExists(string stringId) 
		{
			// A null id gives false; the dictionary must already be loaded.
			return stringId == null ? false : _localizationStrings.ContainsKey(stringId);
		}
	}
}
