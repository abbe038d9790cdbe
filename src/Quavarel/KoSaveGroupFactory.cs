/*
 * Splits a flat save dictionary into groups. RegisterSaveKey maps each save key to a group key,
 * and ConstructSaveGroups files every entry under its mapped group, or under miscSaveKey if it is
 * unmapped. A key only leaves the misc group if it was registered before construction.
 */
using System;
using System.Collections.Generic;

namespace Quavarel {
	public class KoSaveGroupFactory {
		public string miscSaveKey = "other";
		protected Dictionary<string, string> saveKeyToGroupKey =  new Dictionary<string, string>();
		protected HashSet<string> registeredGroupKeys = new HashSet<string>();

		public void RegisterSaveKey(string saveKey, string groupKey) {
			{//Regiser the saveKey to the groupKey
				// Registering a save key again moves it to the new group, while the old group key
				// stays in the registered set.
				saveKeyToGroupKey[saveKey] = groupKey;
			}


			if (!registeredGroupKeys.Contains(groupKey)) {
				registeredGroupKeys.Add(groupKey);
			}
		}

		public bool IsGroupKeyRegistered(string groupKey) {
			// The misc group always counts as registered even though it is never added to the set.
			return groupKey == miscSaveKey || registeredGroupKeys.Contains(groupKey);
		}

		public List<string> GetRegisteredKeys() {
			return new List<string>(registeredGroupKeys);
		}

		public Dictionary<string, KoSaveGroup> ConstructSaveGroups(Dictionary<string, string> data) {
			Dictionary<string, KoSaveGroup> result = new Dictionary<string, KoSaveGroup>();

			// A null input yields an empty result rather than throwing.
			if (data != null) {
				var enumerator = data.GetEnumerator();

				while (enumerator.MoveNext()) {
					string key = enumerator.Current.Key;
					string value = enumerator.Current.Value;
					string saveGroupKey = null;
					KoSaveGroup saveGroup = null;


					if (!saveKeyToGroupKey.TryGetValue(key, out saveGroupKey)) {
						saveGroupKey = miscSaveKey;
					}


					// Groups are created lazily, so only groups that receive an entry appear; for
					// example, with a mapped to x and b unmapped, the result holds groups x and
					// "other".
					if (!result.TryGetValue(saveGroupKey, out saveGroup)) {
						KoSaveGroup newGroup = new KoSaveGroup();
						result[saveGroupKey] = newGroup;
						saveGroup = newGroup;

						saveGroup.saveGroupKey = saveGroupKey;
					}

					saveGroup.data[key] = value;
				}
			}

			return result;
		}
	}
}
