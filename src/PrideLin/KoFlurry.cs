/*
 * Holds per-platform app IDs set in the inspector and exposes analytics logging entry points on a
 * singleton component. A parameter dictionary with more than ten entries is cut into chunks of at
 * most ten, and each chunk is re-logged under a numbered event name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace PrideLin
{
    public class KoFlurry : KoSingletonComponent<KoFlurry>
    {
        [SerializeField]
        string FlurryAppID = string.Empty;
        [SerializeField]
        string AndroidFlurryAppID = string.Empty;
        [SerializeField]
        string IOSFlurryAppID = string.Empty;

        protected override void Start()
        {
            // The base singleton Start runs first, then FlurryAppID is taken from the Android
            // field.
            base.Start();
            FlurryAppID = AndroidFlurryAppID;
        }

        /// <summary>
        /// Packs the values joined by "|||", then "///", then the keys in the same enumeration
        /// order, so index i on each side belongs to one pair. For example, {a:1, b:2} gives
        /// "1|||2///a|||b", and an empty dictionary gives "///".
        /// </summary>
        private static string DictionaryToString(Dictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder();

            List<string> values = new List<string>();
            List<string> keys = new List<string>();

            //Collect values and keys
            foreach (var entry in parameters)
            {
                values.Add(entry.Value);
                keys.Add(entry.Key);
            }

            //Build string with values
            for (int i = 0; i < values.Count; i++)
            {
                sb.Append(values[i]);

                if (i < values.Count - 1)
                {
                    sb.Append("|||");
                }
            }

            //Add "///" as separator
            sb.Append("///");

            //Same thing but with keys;
            for (int i = 0; i < keys.Count; i++)
            {
                sb.Append(keys[i]);

                if (i < keys.Count - 1)
                {
                    sb.Append("|||");
                }
            }

            return sb.ToString();
        }

		/// <summary>
		/// Splits a Dictionary into array of Dictionary with no more then 10 entries each.
		/// </summary>
		/// <param name="parameters">The dictionary to split</param>
		/// <returns></returns>
		private Dictionary<string, string>[] SplitDictionary(Dictionary<string, string> parameters)
		{
			var arrayDictionaries = new List<Dictionary<string, string>>();
			arrayDictionaries.Add(new Dictionary<string, string>());

			int currentDictionaryIndex = 0;
			foreach (var item in parameters)
			{
				arrayDictionaries[currentDictionaryIndex].Add(item.Key, item.Value);

				// A new chunk opens as soon as one reaches ten entries. So 23 entries give 10, 10
				// and 3, while exactly 20 give 10, 10 and an empty last chunk.
				if (arrayDictionaries[currentDictionaryIndex].Count >= 10)
				{
					arrayDictionaries.Add(new Dictionary<string, string>());
					currentDictionaryIndex++;
				}
			}

			return arrayDictionaries.ToArray();
		}


        public void LogEvent(string eventName)
        {
        }


        public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
        {
			// Only sets of more than ten entries go through the split. For example, 23 parameters
			// under "Buy" are re-sent as "Buy", "Buy2" and "Buy3". Each chunk holds at most ten,
			// so the recursive calls do not split again. A null dictionary throws on Count.
			if (parameters.Count > 10)
			{
				var split = SplitDictionary(parameters);

				for (int i = 0; i < split.Length; i++)
				{
					LogEventWithParameters(eventName + (i == 0 ? string.Empty : (i + 1).ToString()), split[i]);
				}
			}
        }

        public void LogTimedEvent(string eventName)
        {
        }

        public void EndTimedEvent(string eventName)
        {
        }

        public void LogTimedEventWithParameters(string eventName, Dictionary<string, string> parameters)
        {
        }

        public void EndTimedEventWithParameters(string eventName, Dictionary<string, string> parameters)
        {
        }

        public void SetGender(string gender)
        {
        }

        public void SetAge(int age)
        {
        }
    }
}
