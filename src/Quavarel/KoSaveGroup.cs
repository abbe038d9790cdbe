/*
 * Holds one named group of saved key/value strings and compares groups by content. Two groups are
 * equal when they share the group key and hold the same keys with equal values.
 */
using System;
using System.Runtime;
using System.Collections.Generic;

using KoNewtonsoft.Json;

namespace Quavarel {
	public class KoSaveGroup {
		public string saveGroupKey;
		public Dictionary<string, string> data = new Dictionary<string, string>();

		public override bool Equals(object obj) {
			if (object.ReferenceEquals(obj, this))
				return true;

			KoSaveGroup saveGroup = obj as KoSaveGroup;

			if (
				object.ReferenceEquals(obj, null)				||
				object.ReferenceEquals(this, null)				||
				object.ReferenceEquals(saveGroup, null)
			)
				return false;
			
			if (object.ReferenceEquals(data, saveGroup.data))
				return true;
			
			// Equal counts combined with every key of this group being found in the other mean the
			// two key sets are identical.
			if (data == null || saveGroup.data == null || data.Count != saveGroup.data.Count)
				return false;

			if (this.saveGroupKey != saveGroup.saveGroupKey)
				return false;

			{
				bool result = true;
				var enumerator = data.GetEnumerator();

				while(result && enumerator.MoveNext()) {
					string key = enumerator.Current.Key;
					string val = enumerator.Current.Value;
					string otherVal = null;

					if(saveGroup.data.TryGetValue(key, out otherVal)) {
						// String == compares values ordinally, and two null values count as a
						// match.
						result = otherVal == val;
					} else {
						result = false;
					}
				}

				return result;
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return string.Format("[KoSaveGroup]");
		}
	}
}
