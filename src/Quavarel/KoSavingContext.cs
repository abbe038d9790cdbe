/*
 * Writes typed values into a shared string-to-string map as text, the inverse of KoLoadingContext.
 * Numbers use ToString, DateTime and TimeSpan are stored as tick counts, assets use their
 * ToString, and other objects become JSON. Each write overwrites any existing value under the key.
 */
using System;
using System.Collections.Generic;

using PrideLin;
using KoNewtonsoft.Json;

namespace Quavarel {
	public class KoSavingContext {
		public Dictionary<string, string> _data;
		public bool didEncounterError;
		public PrideLin.Version savedWithVersion = new PrideLin.Version();

		public KoSavingContext(Dictionary<string, string> data) {
			_data = data;
		}
		public void SaveInt(string key, int value) {
			_data[key] = value.ToString();
		}
		public void SaveFloat(string key, float value) {
			_data[key] = value.ToString();
		}
		public void SaveString(string key, string value) {
			_data[key] = value;
		}
		public void SaveDouble(string key, double value) {
			_data[key] = value.ToString();
		}
		public void SaveDateTime(string key, DateTime value) {
			_data[key] = value.Ticks.ToString();
		}
		public void SaveTimeSpan(string key, TimeSpan value) {
			// Only the ticks are kept; for example, one day is stored as 864000000000.
			_data[key] = value.Ticks.ToString();
		}
		public void SaveAsset(string key, ISavableAsset asset) {
			// A null asset writes nothing, so any earlier value under that key remains.
			if (asset != null) {
				_data[key] = asset.ToString();
			}
		}
		public void SaveObject(string key, object value) {
			_data[key] = JsonConvert.SerializeObject(value);
		}
		public bool DoesKeyExist(string key) {
			return _data.ContainsKey(key);
		}

	}
}
