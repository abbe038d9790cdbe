/*
 * Describes one save file by name, path, last save time and version.
 */
using System;
using PrideLin;

namespace Quavarel {
	public class KoSaveProfile {
		public string name;
		public string path;
		public DateTime lastSavedTime;
		public PrideLin.Version version;
	}
}
