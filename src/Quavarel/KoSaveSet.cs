/*
 * Tracks a list of save profiles plus which one is active and which is initial. Both are stored by
 * profile name rather than reference, so the set serializes as plain data, and the computed
 * properties are excluded from JSON. Name lookups scan the list and return the first match, or
 * null if there is none.
 */
using System;
using System.Collections.Generic;

namespace Quavarel {
	public class KoSaveSet {
		public string activeSavePathName;
		public string initialSavePathName;
		public List<KoSaveProfile> profiles;

		public KoSaveSet() {
			this.profiles = new List<KoSaveProfile>();
		}

		[KoNewtonsoft.Json.JsonIgnore]
		public int Count {
			get {
				// Tolerates a null list, for example after deserializing data with no profiles
				// field.
				return profiles != null ? profiles.Count : 0;
			}
		}
		[KoNewtonsoft.Json.JsonIgnore]
		public KoSaveProfile ActiveSaveProfile {
			get {
				KoSaveProfile result = null;

				for (int i = 0; i < profiles.Count; ++i) {
					var iteratorProfile = profiles[i];

					if (iteratorProfile.name == activeSavePathName) {
						result = iteratorProfile;
						break;
					}
				}

				return result;
			}

			set {
				if (value != null) {
					// Contains uses reference equality, since KoSaveProfile does not override
					// Equals, so only an instance taken from this list is accepted; a rejected
					// value leaves the stored name unchanged.
					if (profiles.Contains(value)) {
						activeSavePathName = value.name;
					} else {
						KoLogger.LogError("Serialization", "ActiveSaveProfile+set: Provided profile is not in the set");
					}
				} else {
					activeSavePathName = null;
				}
			}
		}
		[KoNewtonsoft.Json.JsonIgnore]
		public KoSaveProfile InitialSaveProfile {
			get {
				KoSaveProfile result = null;

				for (int i = 0; i < profiles.Count; ++i) {
					var iteratorProfile = profiles[i];

					if (iteratorProfile.name == initialSavePathName) {
						result = iteratorProfile;
						break;
					}
				}

				return result;
			}

			set {
				if (value != null) {
					if (profiles.Contains(value)) {
						initialSavePathName = value.name;
					} else {
						KoLogger.LogError("Serialization", "ActiveSaveProfile+set: Provided profile is not in the set");
					}
				} else {
					initialSavePathName = null;
				}
			}
		}

		public KoSaveProfile this[string name] {
			get {
				KoSaveProfile result = null;


				for(int i = 0; i < profiles.Count; ++i) {
					var iteratorProfile = profiles[i];

					// If names repeat, the earliest profile in the list wins.
					if(iteratorProfile.name == name) {
						result = iteratorProfile;
						break;
					}
				}

				return result;
			}
		}
		public KoSaveProfile this[int index] {
			get {
				// Checks bounds itself so that it throws IndexOutOfRangeException rather than the
				// list's own exception type.
				if(index < profiles.Count && index >= 0) {
					return profiles[index];
				}

				throw new System.IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// Deletes each profile's file from disk, skipping null profiles and missing paths, then
		/// empties the list. The active and initial names are kept, so those properties return null
		/// afterwards.
		/// </summary>
		public void DeleteAllProfiles() {
			if (profiles != null) {
				for(int i = 0; i < profiles.Count; ++i) {
					KoSaveProfile profile = profiles[i];
					if(profile != null && System.IO.File.Exists(profile.path))
						System.IO.File.Delete(profile.path);
				}

				profiles.Clear();
			}
		}
	}
}
