/*
 * Dispatches saving and loading of an object by save-format version. At construction it reflects
 * over the helpee's instance methods, finds those marked with VersionedSaveMethod or
 * VersionedLoadMethod, binds each one to the helpee as a delegate and files it under the
 * attribute's saveVersion. Several methods for one version are combined into a multicast delegate
 * that runs them all. Save and Load then pick the delegate matching the context's savedWithVersion
 * and call it, logging an error when none exists.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using PrideLin;

namespace Quavarel.Utils {
	public class KoSerializationHelper : KoEventListener, ISavableSystem {
		public const string LOG_CATEGORY = "Serialization";
		/// <summary>
		/// Keyed by PrideLin.Version, so lookups depend on that type's Equals and GetHashCode.
		/// </summary>
		protected Dictionary<PrideLin.Version, LoadMethodDelegate> loadMethods;
		protected Dictionary<PrideLin.Version, SaveMethodDelegate> saveMethods;

		public delegate void SaveMethodDelegate(KoSavingContext context);

		public delegate void LoadMethodDelegate(KoLoadingContext context);

		/// <summary>
		/// The helpee must be non-null because its runtime type is scanned and every delegate is
		/// bound to this instance.
		/// </summary>
		public KoSerializationHelper(object helpee) {
			if (helpee == null)
				throw new ArgumentNullException("helpee must have a non-null value");

			Helpee = helpee;

			saveMethods = new Dictionary<PrideLin.Version, SaveMethodDelegate>();
			loadMethods = new Dictionary<PrideLin.Version, LoadMethodDelegate>();

			FindSaveMethods();
			FindLoadMethods();
		}

		public object Helpee { get; protected set; }

		public void Save(KoSavingContext context) {
			SaveMethodDelegate method;

			if (!saveMethods.TryGetValue(context.savedWithVersion, out method) || method == null) {
				KoLogger.LogError(
					LOG_CATEGORY,
					string.Format("[KoSerializationHelper] Save: Could not find save method for version {0}. Unable to save", context.savedWithVersion.AsString)
				);
			} else {
				method(context);
			}
		}

		public void Load(KoLoadingContext context) {
			KoLogger.Log(LOG_CATEGORY, "[KoSerializationHelper] Load: Last saved version was " + context.savedWithVersion.AsString);

			LoadMethodDelegate method;
			if (!loadMethods.TryGetValue(context.savedWithVersion, out method) || method == null) {
				// A missing loader sets ErrorOccuredUseBackup on the context for the caller to act
				// on; when a loader is found, loadResult is left to whatever the loader sets.
				context.loadResult = Quavarel.Managers.LoadResult.ErrorOccuredUseBackup;
				KoLogger.LogError(LOG_CATEGORY, "[KoSerializationHelper] Load: Unable to find load method for version " + context.savedWithVersion.AsString);
			} else {
				method(context);
			}
		}

		protected void FindSaveMethods() {
			// Clearing first means a repeated scan rebuilds the map rather than combining
			// delegates twice.
			saveMethods.Clear();

			// This returns instance methods of any visibility, including inherited public and
			// protected ones, but not private methods declared on base classes.
			var methods = Helpee.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

			for (int i = 0; i < methods.Length; ++i) {
				var method = methods[i];

				//Find if the method has the custom attribute
				object[] customAttributes = method.GetCustomAttributes(typeof(VersionedSaveMethod), true);

				// Inherited attributes count, and a method carrying the attribute more than once
				// is registered once per attribute instance, possibly under different versions.
				for (int j = 0; j < customAttributes.Length; ++j) {
					var versionedSaveMethod = customAttributes[j] as VersionedSaveMethod;
					
					Delegate dele = null;
					try {
						// CreateDelegate throws when the signature does not match
						// void(KoSavingContext); the error is logged and that method is skipped.
						dele = Delegate.CreateDelegate(typeof(SaveMethodDelegate), Helpee, method);
					} catch {
						KoLogger.LogError(LOG_CATEGORY, string.Format("[KoSerializationHelper] Unable to create save delegate for function \"{0}\"", method.Name));
					}

					if (versionedSaveMethod != null && dele != null) {
						//Map the method
						if (saveMethods.ContainsKey(versionedSaveMethod.saveVersion)) {
							// Combine appends, so every save method for one version runs, in the
							// order GetMethods returned them, which reflection does not guarantee.
							saveMethods[versionedSaveMethod.saveVersion] = (SaveMethodDelegate)Delegate.Combine(saveMethods[versionedSaveMethod.saveVersion], (SaveMethodDelegate)dele);
						} else {
							saveMethods[versionedSaveMethod.saveVersion] = (SaveMethodDelegate)dele;
						}
					}

				}
			}
		}

		protected void FindLoadMethods() {
			loadMethods.Clear();

			var methods = Helpee.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);


			for (int i = 0; i < methods.Length; ++i) {
				var method = methods[i];

				//Find if the method has the custom attribute
				object[] customAttributes = method.GetCustomAttributes(typeof(VersionedLoadMethod), true);

				for (int j = 0; j < customAttributes.Length; ++j) {
					var versionedLoadMethod = customAttributes[j] as VersionedLoadMethod;

					Delegate dele = null;
					try {
						// A signature other than void(KoLoadingContext) fails to bind here and
						// leaves dele null.
						dele = Delegate.CreateDelegate(typeof(LoadMethodDelegate), Helpee, method);
					} catch {
						KoLogger.LogError(LOG_CATEGORY, string.Format("[KoSerializationHelper] Unable to create load delegate for function \"{0}\"", method.Name));
					}

					//Map the method
					if (versionedLoadMethod != null) {
						if (loadMethods.ContainsKey(versionedLoadMethod.saveVersion)) {
							loadMethods[versionedLoadMethod.saveVersion] = (LoadMethodDelegate)Delegate.Combine(loadMethods[versionedLoadMethod.saveVersion], (LoadMethodDelegate)dele);
						} else {
							loadMethods[versionedLoadMethod.saveVersion] = (LoadMethodDelegate)dele;
						}
					}
				}
			}
		}
	}
}
