/*
 * Keeps per-character token settings and rolls random token drops. At Start, a coroutine waits for
 * the game manager's settings, loads the stored dictionary, adds any missing progression family
 * and saves. Lookups try the key first and then CharacterName. A character is maxed by its token
 * count or by an owned currency item. Both roll methods walk non-maxed entries, subtracting drop
 * chances from a random value.
 */
using System.Collections.Generic;
using UnityEngine;

using Quavarel;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdTokenManager : KoSingletonComponent<UdTokenManager>
	{
		
		[SerializeField]
		private UdCharacterTokenSettingsDictionary dict;

		private void Start ()
		{
			base.StartCoroutine(Load());
		}
		
		private System.Collections.IEnumerator Load ()
		{
			// Polls at each frame end until both the game manager and its settings exist, because
			// the lines below dereference them.
			while(KoSingletonPrefab<UdGameManager>.Instance == null || KoSingletonPrefab<UdGameManager>.Instance.Settings == null) {
				yield return new WaitForEndOfFrame();
			}
		    dict = KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterTokenSettings;
            List<UdCharacterProgressionSettings> progressions = KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings;
            dict.Load(); //after the token character tokens are loaded from local, verify for default values
			for (int i = 0; i < progressions.Count; i++) {
				// New families get CurrencyToken cleared on the progression's own TokenSettings
				// object, and that same object goes into the dictionary.
				if (!dict.ContainsKey(progressions[i].ProgressionFamilyName)) { //if there is a new character not in the character upgrades then populate it
					progressions[i].TokenSettings.CurrencyToken = false;                               // Assume its not currency
					dict.Add(progressions[i].ProgressionFamilyName, progressions[i].TokenSettings);
				}
			}
            dict.Save();
		}

		public UdCharacterTokenSettings GetToken(string characterName)
		{
			UdCharacterTokenSettings token = null;
            if (dict.ContainsKey(characterName))
            {
                token = dict[characterName];
            }
            else
            {
                // The fallback scans a copy of the keys and returns the first entry whose
                // CharacterName matches, or null if none does.
                List<string> dictKeys = new List<string>(dict.Keys());
                for (int i = 0; i < dictKeys.Count; i++)
                {
                    if (dict[dictKeys[i]].CharacterName == characterName)
                    {
                        token = dict[dictKeys[i]];
                        break;
                    }
                }
            }
			return token;
		}
		
		public bool MaxTokenReached(string characterName)
		{
			bool result = false;
			UdCharacterTokenSettings token = GetToken(characterName);
			if(token != null) {
				result = MaxTokenReached(token);
			}
			return result;
		}

        public bool MaxTokenReached(UdCharacterTokenSettings token)
		{
			bool result = false;
            if (token != null)
            {
                string itemName = string.Format("{0}_token", token.CharacterName);
                // Maxed when the owned count of "<name>_token" reaches TotalCount (e.g. 5 of 5),
                // or, for a currency token, once the character item itself is owned.
                if (KoSingletonPrefab<UdPlayerData>.Instance.NumItem(itemName) >= token.TotalCount || (token.CurrencyToken && KoSingletonPrefab<UdPlayerData>.Instance.NumItem(token.CharacterName) >= 1))
                {
                    result = true;
                }
            }
			return result;
		}
		
		public bool RollToken(out UdCharacterTokenSettings token)
		{
			bool result = false;
			token = null;
			
			// The roll is in [0,1] and entries are taken in dictionary order. E.g. chances 0.2 and
			// 0.3 with a roll of 0.45 leave 0.25, then -0.05, so the second is picked. If the
			// chances sum below the roll, nothing is picked.
			float randomPercent = UnityEngine.Random.Range(0f,1f);
			List<UdCharacterTokenSettings> dictValues = new List<UdCharacterTokenSettings>(dict.Values());
			for(int i = 0; i < dictValues.Count; i++) {
				if(!MaxTokenReached(dictValues[i])) {
					randomPercent -= dictValues[i].DropChance;	
					if(randomPercent <= 0f) {
						result = true;
						token = dictValues[i];
						break;
					}
				}
			}
			
			return result;
		}

        public bool RollTokenWithoutEmptyWeights(out UdCharacterTokenSettings token)
		{
			bool result = false;
			token = null;
            List<UdCharacterTokenSettings> dictValues = new List<UdCharacterTokenSettings>(dict.Values());
            float maxWeight = 0f;

            for (int i = 0; i < dictValues.Count; i++)
            {
                if (!MaxTokenReached(dictValues[i]))
                {
                    maxWeight += dictValues[i].DropChance;
                }
            }
            // The roll range is the sum of non-maxed chances instead of 1, e.g. 0.1 and 0.1 give a
            // roll in [0,0.2]. When every entry is maxed, the sum is 0 and the result is false.
            float randomPercent = UnityEngine.Random.Range(0f, maxWeight);
			
            for(int i = 0; i < dictValues.Count; i++) {
				if(!MaxTokenReached(dictValues[i])) {
					randomPercent -= dictValues[i].DropChance;	
					if(randomPercent <= 0f) {
						result = true;
						token = dictValues[i];
						break;
					}
				}
			}
			
			return result;
		}
    }
}
