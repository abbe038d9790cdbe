/*
 * Reads typed values back from a string-to-string map of saved data. Each loader returns its
 * fallback when the key is absent and otherwise parses the stored text, mirroring how
 * KoSavingContext wrote it: numbers from their ToString text, dates and spans from a tick count,
 * and objects from JSON. A value that is present but malformed makes the parse throw instead of
 * falling back.
 */
using System;
using System.Collections.Generic;

using PrideLin;
using KoNewtonsoft.Json;
namespace Quavarel {
	public class KoLoadingContext {
		public Dictionary<string, string> _data;
		public Quavarel.Managers.LoadResult loadResult;
		public PrideLin.Version savedWithVersion = new PrideLin.Version();

		public KoLoadingContext() {
			_data = new Dictionary<string, string>();
		}
		/// <summary>
		/// Keeps the given dictionary itself rather than a copy; a null map makes every later
		/// lookup throw.
		/// </summary>
		public KoLoadingContext(Dictionary<string, string> data) {
			_data = data;
		}

		public int LoadInt(string key, int fallback = 0) {
			if(_data.ContainsKey(key)) {
				return Int32.Parse(_data[key]);
			}

			return fallback;
		}
		public float LoadFloat(string key, float fallback = 0) {
			if(_data.ContainsKey(key)) {
				return float.Parse(_data[key]);
			}

			return fallback;
		}
		public string LoadString(string key, string fallback = null) {
			if (_data.ContainsKey(key)) {
				return _data[key];
			}

			return fallback;
		}
		public double LoadDouble(string key, double fallback = 0) {
			if (_data.ContainsKey(key)) {
				return double.Parse(_data[key]);
			}

			return fallback;
		}
		public DateTime LoadDateTime(string key, DateTime fallback = default(DateTime)) {
			if (_data.ContainsKey(key)) {
				// The text is a tick count, so for example "0" yields DateTime.MinValue; the Kind
				// is not stored and comes back Unspecified.
				return new DateTime(long.Parse(_data[key]));
			}

			return fallback;
		}
		public TimeSpan LoadTimeSpan(string key, TimeSpan fallback = default(TimeSpan)) {
			if (_data.ContainsKey(key)) {
				return new TimeSpan(long.Parse(_data[key]));
			}

			return fallback;
		}
		public T LoadAsset<T>(string key, T fallback = default(T)) {
			// Finds a public method named FromString on T by reflection and invokes it with a null
			// target, so it must be static and take the stored string as its single argument.
			var method = typeof(T).GetMethod("FromString");

			if(method != null) {
				if (_data.ContainsKey(key)) {
					return (T)method.Invoke(null, new object[] {_data[key]});
				}
			} else {
				// This error is logged on every call for such a type, whether or not the key
				// exists.
				UnityEngine.Debug.LogError("The type \"" + typeof(T).Name + "\" does not have a function 'FromString'"); 
			}


			return fallback;
		}
		public T LoadObject<T>(string key, T fallback = default(T)) {
			if (_data.ContainsKey(key)) {
				return JsonConvert.DeserializeObject<T>(_data[key]);
			}

			return fallback;
		}
		public bool DoesKeyExist(string key) {
			return _data.ContainsKey(key);
		}
	}
}
