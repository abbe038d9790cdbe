using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using PrideLin;
using PrideLin.Interfaces;

using Quavarel.Cryptography;
using Quavarel.Extensions;
using Quavarel.Extensions.RichString;

using KoNewtonsoft.Json;

namespace Quavarel.Managers
{
	/// <summary>
	/// A default implementation of the serialization manager
	/// </summary>
	public abstract class KoSerializationManager : KoLoadableManager<KoSerializationManager>, KoEventListener, ILoadable
    {
		/// <summary>
		/// Event name that Initialize listens for; raising it wipes local backups and cloud groups
		/// through Reset(true, true).
		/// </summary>
		public const string RESET_GAME_STATE = "ResetGameState";

		public const string LOG_CATEGORY = "Serialization";

		/// <summary>
		/// When redundantDepth is set to this value, the manager will automatically clear the save
		/// when it encounters an invalid save
		/// </summary>
		public const int CLEAR_SAVE_REDUNDANT_DEPTH = -1;

        protected const string SAVE_EXISTS_KEY = "saveExists";

		protected const string GAME_VERSION = "GameVersion";

        #region Variables
        /// <summary>
        /// When true, the Serialization Manager will automatically save when it is destroyed
        /// </summary>
        [Tooltip("When true, the Serialization Manager will automatically save when it is destroyed")]
        public bool saveOnDestroy;

		/// <summary>
		/// When true, the Serialization Manager will automatically save when the focus changes
		/// </summary>
		[Tooltip("When true, the Serialization Manager will automatically save when the focus changes")]
		public bool saveOnFocus;
        #endregion

		public abstract PrideLin.Version SaveVersion { get; }

		/// <summary>
		/// The maximum redundant depth
		/// </summary>
		/// <value>The maximum redundant depth.</value>
		public abstract int MaximumRedundantDepth { get; }

		/// <summary>
		/// The minimum amount of time that must pass before the serialization manager will
		/// save cloud data. A save to cloud is non-instantaneous. An asynchronous call is made to
		/// the cloud and we must wait for a confirmation of a successful save before calling another
		/// save to the cloud. However, we will still save locally. The only exception being a redundant save.
		/// If there is a redundant save we need to perform that instantaneously and so we will forcefully override
		/// this condition.
		/// </summary>
		/// <value>The cloud save delay seconds.</value>
		public abstract double CloudSaveDelaySeconds { get; }

		/// <summary>
		/// The timestamp of the last time the serializaiton manager successfully saved to cloud
		/// </summary>
		public DateTime lastSavedCloudTime = new DateTime();

        #region Private Variables
        protected LoadResponse response;

        protected List<object> systems = new List<object>();

        protected Dictionary<string, string> database = new Dictionary<string, string>();

		protected PrideLin.Version savedVersion = new PrideLin.Version();

		/// <summary>
		/// Internal ownership of the save groups the manager has. Used to compare the differences when
		/// pushing to the cloud.
		/// </summary>
		/// <value>The save groups.</value>
		protected Dictionary<string, KoSaveGroup> lastSavedGroups = new Dictionary<string, KoSaveGroup>();

		/// <summary>
		/// Set by LoadFromCloudSource when a cloud save group failed to decrypt, unzip or parse.
		/// </summary>
		protected bool cloudGroupFailed;
        #endregion

        protected KoSerializationManager()
        {}

		#region Abstract Variables
		/// <summary>
		/// The path to the save file to write to and/or read from
		/// </summary>
		public abstract string SavePath(int redundantDepth = 0);

		/// <summary>
		/// Gets the time at which the given save data was saved
		/// </summary>
		protected abstract DateTime GetSavedTime(Dictionary<string, string> database);
		#endregion

		#region Save Source Variables

		/// <summary>
		/// The encryptor used to encrypt the cloud save data
		/// </summary>
		/// <value>The encryptor.</value>
		public IEncryptor Encryptor { get; protected set; }

		/// <summary>
		/// The decryptor used to decrypt the cloud save data
		/// </summary>
		/// <value>The decryptor.</value>
		public IDecryptor Decryptor { get; protected set; }

		/// <summary>
		/// The cloud save source.
		/// </summary>
		/// <value>The cloud save source.</value>
		public ICloudSource CloudSaveSource { get; protected set; }

		/// <summary>
		/// The grouping algorithm that splits up the save data according to
		/// the KoSaveGroup objects registered.
		/// </summary>
		/// <value>The save group factory.</value>
		public KoSaveGroupFactory SaveGroupFactory { get; protected set; }

		#endregion Save Source Variables

		/// <summary>
		/// The lock that saves all data on the Serialization Manager. See MultiLock for more
		/// information if need be.
		/// </summary>
		/// <value>The save lock.</value>
		public MultiLock SaveLock { get; protected set; }

		/// <summary>
		/// The lock that disallows all data from being loaded and pushed into the serialization manger. See MultiLock for
		/// more information if need be.
		/// </summary>
		/// <value>The load lock.</value>
		public MultiLock LoadLock { get; protected set; }

		/// <summary>
		/// The last version of the game that was loaded.
		/// </summary>
		/// <value>The version of the game that the save was loaded in.</value>
		public PrideLin.Version LoadedGameVersion { get; protected set; }

		/// <summary>
		/// Gets or sets a value indicating whether data is loaded.
		/// </summary>
		/// <value><c>true</c> if data loaded; otherwise, <c>false</c>.</value>
		public bool DataLoaded {get;set;}

		/// <summary>
		/// Gets a value indicating whether this is the first run.
		/// </summary>
		/// <value><c>true</c> if this is the first run; otherwise, <c>false</c>.</value>
		public virtual bool IsFirstRun { get; protected set; }

		/// <summary>
		/// Loaders run by priority; -3 is this manager's place in the load order among the other
		/// KoLoadableManager types.
		/// </summary>
		public override int LoadPrority { get { return -3; } }

		#region Loading Methods
		/// <summary>
		/// Begins the load.
		/// </summary>
		public virtual IEnumerator BeginLoad()
		{
			// Initialize registers systems and runs the first Load synchronously, so the load
			// response is only marked complete after save data is in place.
			Initialize();
			SetLoadResponse(true);
			yield break;
		}

		/// <summary>
		/// Resets all progress
		/// </summary>
		public virtual void ResetData()
		{
		    Reset(true, true);
		}
		#endregion

		#region Initialization
		protected virtual void Initialize()
		{
			IsFirstRun = true;
			SaveLock = new MultiLock();
			LoadLock = new MultiLock();
			SaveGroupFactory = new KoSaveGroupFactory();
			KoEvents.RegisterEventListener(RESET_GAME_STATE, this, ResetHandler);
			//Register all savable systems found on game objects in the scene
			GameObject[] gos = UnityEngine.Object.FindObjectsOfType<GameObject>();
			// Only components present in the scene at this moment are registered here. Anything
			// spawned later has to call RegisterSystem itself.
			for(int i = 0; i < gos.Length; i++)
			{
				ISavableSystem[] systems = gos[i].GetComponents<ISavableSystem>();
				for(int j = 0; j < systems.Length; j++)
				{
					// AutoImport decides per manager type which system classes it may take.
					// Systems it refuses are never saved or loaded unless registered by hand.
					if(AutoImport.CanSystemImportClass(GetType(), systems[j].GetType()))
					{
						KoLogger.Log(LOG_CATEGORY, string.Format ("[SerializationManager] Automatically registered {0}", systems [j].GetType().Name.italics().blue()));
						RegisterSystem(systems[j], false);
					}
				}
			}
			//Initial load
			Load();
		}

		protected virtual void OnEditorAwake()
		{
			Initialize();
		}
		#endregion

		#region Setters/Getters
		public LoadResponse GetLoadResponse()
		{
			return response;
		}

		public void SetLoadResponse(bool loadComplete, bool success = true, string message = "")
		{
			response.loadComplete = loadComplete;
			response.success = success;
			response.message = message;
		}
		#endregion

		#region Cleanup, Focus, Events
		protected override void OnDestroy()
		{
			KoEvents.RemoveListener(this);
            base.OnDestroy ();
			if(saveOnDestroy)
				Save();
		}

		protected virtual void OnApplicationFocus(bool hasFocus)
		{
			if(!hasFocus && !KoLoader.Get.IsLoading && saveOnFocus)
				Save();
		}
		#endregion

		#region System registration methods
        /// <summary>
        /// Determines whether a system is registered with the serialization manager.
        /// </summary>
        /// <returns><c>true</c> if this system is registered; otherwise, <c>false</c>.</returns>
        /// <param name="system">Savable system.</param>
        public bool IsSystemRegistered(ISavableSystem system)
        {
            return systems.Contains(system);
        }

		/// <summary>
		/// Register the system with the Generic Serialization Manager
		/// System will now be saved / loaded when Save / Load is called
		/// </summary>
		/// <param name="system">System to be saved / logged</param>
		public virtual void RegisterSystem(ISavableSystem system, bool verbose = true)
		{
			if(verbose)
				KoLogger.Log(LOG_CATEGORY, string.Format ("[SerializationManager] Manually registered {0}", system.GetType().Name.italics().green()));
			// No duplicate check. A system registered twice is saved and loaded twice per pass.
			systems.Add(system);
		}

		public void RegisterSaveKeyToSaveGroup (string saveKey, string saveGroup)
		{
			if(SaveGroupFactory != null)
			{
				SaveGroupFactory.RegisterSaveKey (saveKey, saveGroup);
			}
		}

		public void ClearSaveKeyToSaveGroupList ()
		{
			// Replaces the factory, so every key-to-group mapping registered so far is dropped and
			// those keys fall back to the misc group.
			SaveGroupFactory = new KoSaveGroupFactory ();
		}

		#endregion

		#region Save and Load Methods
		/// <summary>
		/// Saves this instance of the Serialization Manager.
		/// </summary>
		/// <param name="redundantDepth">
		/// 	Level of redundant saving.
		/// 	0 is the normal depth
		/// </param>
		/// <returns> Whether or not the save was successful </returns>
		public virtual bool Save(int redundantDepth = 0)
		{
			// A locked save reports success so callers do not treat the skip as a failure. Nothing
			// is written.
			if (SaveLock != null && SaveLock.IsLocked) 
			{
				return true;
			}

			// Saving is refused until a Load has finished, so empty in-memory state can never
			// overwrite an existing save.
			if (DataLoaded) 
			{
				// only attempt to save currently valid data
				Dictionary<string, string> cachedData = database;

				// clear the database out so we save correctly
				database = new Dictionary<string, string>();

				// Systems write into a fresh dictionary, so keys no system writes any more drop
				// out of the save instead of lingering.
				KoSavingContext saveContext = new KoSavingContext (database);
				saveContext.savedWithVersion = SaveVersion;

				for (int i = 0; i < systems.Count; i++) 
				{
					ISavableSystem system = systems [i] as ISavableSystem;
					if (system != null) 
					{
						system.Save(saveContext);
                        // Returns before anything is written locally or to the cloud, so a failed
                        // pass leaves existing files untouched.
                        if (saveContext.didEncounterError)
						{
						    KoLogger.LogError(LOG_CATEGORY, string.Format ("[KoSerializationManager] Save: Failed to save. Depth {0}", redundantDepth));
							return false;
						}
					}
				}

				// Save the game version into the save data 
				saveContext.SaveString (GAME_VERSION, saveContext.savedWithVersion.AsString);
				savedVersion = saveContext.savedWithVersion;

				// Construct the DB grouper to determine which save data will be pushed into the cloud.
				Dictionary<string, KoSaveGroup>	saveGroups = SaveGroupFactory.ConstructSaveGroups(saveContext._data);

				// Save the data into the local source.
				SaveToLocalSource (redundantDepth, saveContext._data);

				// save to the cloud if we must
				if (CloudSaveSource != null && ((DateTime.Now - lastSavedCloudTime).TotalSeconds >= CloudSaveDelaySeconds || redundantDepth != 0)) 
				{
					SaveToCloudSource(redundantDepth, saveGroups);
					lastSavedCloudTime = DateTime.Now;
				}

				// For a redundant save, the live database goes back to the state it held before
				// this pass.
				if (redundantDepth > 0) 
				{
					// restore the cached data if we are running a redundant save
					database = cachedData;
				}

				KoLogger.Log(LOG_CATEGORY, string.Format ("{0} Save: Save Successful. Depth {1}", "[KoSerializationManager]".purple(), redundantDepth));

				return true;
			}

			return false;
		}

		/// <summary>
		/// Loads the save file into the Serialization Manager and prepares it to be populated into the systems registered
		/// </summary>
		/// <returns> Whether or not the load was successful </returns>
		public virtual bool Load(int redundantDepth = 0)
		{
			KoLoadingContext loadContext = null;

			// Saved pulled from the cloud
			Dictionary<string, string> cloudDB = null;

			// Saved pulled from the local storage
			Dictionary<string, string> localDB = null;

			// Data as string pulled from the cloud
			string cloudDataStr = null;

			// The clear depth skips reading every source, so the code below builds an empty
			// first-run context.
			if (redundantDepth != CLEAR_SAVE_REDUNDANT_DEPTH)
			{
				if (CloudSaveSource != null)
				{
					cloudDB = LoadFromCloudSource (redundantDepth);
					if (cloudDB != null && cloudDB.Count > 0)
					{
						KoLogger.Log(LOG_CATEGORY, string.Format ("{0} Load: Cloud save available", "[KoSerializationManager]".purple()));
					}
					else
					{
						KoLogger.LogWarning(LOG_CATEGORY, string.Format ("{0} Load: Cloud save not available. Loaded data is null or empty", "[KoSerializationManager]".purple()));
					}
				}
				else
				{
					KoLogger.LogWarning(LOG_CATEGORY, string.Format ("{0} Load: Cloud save not available. CloudSaveSource is null", "[KoSerializationManager]".purple()));
				}

				// cloudDataStr is still null here, so the local file at this depth is always read.
				if (string.IsNullOrEmpty (cloudDataStr))
				{
					localDB = LoadFromLocalSource (redundantDepth);
					if (localDB != null && localDB.Count > 0)
					{
						KoLogger.Log (LOG_CATEGORY, string.Format ("{0} Load: Local save available", "[KoSerializationManager]".purple()));
					}
					else
					{
						KoLogger.LogWarning (LOG_CATEGORY, string.Format ("{0} Load: Local save not available. Loaded data is null or empty", "[KoSerializationManager]".purple()));
					}
				}
			}

			bool didCloudDBLoad = cloudDB != null && cloudDB.Count > 0;
			bool didLocalDBLoad = localDB != null && localDB.Count > 0;

			database = null;

			// While loads are locked, any data read is ignored and the clear depth is forced. The
			// result is an empty first-run state with no backup retries.
			if (LoadLock != null && LoadLock.IsLocked) 
			{
				didCloudDBLoad = didLocalDBLoad = false;
				redundantDepth = CLEAR_SAVE_REDUNDANT_DEPTH;
			}

			//Create the loading context
			if (didCloudDBLoad && didLocalDBLoad == false) 
			{
				loadContext = new KoLoadingContext (cloudDB);
				database = cloudDB;
				IsFirstRun = false;
				KoLogger.Log (LOG_CATEGORY, string.Format ("{0} Save: Using cloud save", "[KoSerializationManager]".purple()));
			}
			else if (didLocalDBLoad && didCloudDBLoad == false) 
			{
				loadContext = new KoLoadingContext (localDB);
				database = localDB;
				IsFirstRun = false;
				KoLogger.Log (LOG_CATEGORY, string.Format ("{0} Save: Using local save", "[KoSerializationManager]".purple()));
			} 
			else if (didLocalDBLoad && didCloudDBLoad) 
			{
				// We now have two choices. Use the local or the cloud. Base the decision on which one is more recent. 
				DateTime localSavedTime = GetSavedTime(localDB);
			    DateTime cloudSavedTime = GetSavedTime (cloudDB);

				KoLogger.Log (LOG_CATEGORY, string.Format ("{0} Save: Last saved cloud time {1}", "[KoSerializatinManager]".purple(), cloudSavedTime));
				KoLogger.Log (LOG_CATEGORY, string.Format ("{0} Save: Last saved local time {1}", "[KoSerializatinManager]".purple(), localSavedTime));

				// Ticks are compared, and a tie goes to the cloud copy. A cloud copy missing a group
				// that failed to load never wins over the local one.
				database = !cloudGroupFailed && cloudSavedTime.Ticks >= localSavedTime.Ticks ? cloudDB : localDB;
				loadContext = new KoLoadingContext (database);

				IsFirstRun = false;

				if (database == cloudDB) 
				{
					KoLogger.Log (LOG_CATEGORY, string.Format ("{0} Save: Using cloud save", "[KoSerializationManager]".purple()));
				}
				else
				{
					KoLogger.Log (LOG_CATEGORY, string.Format ("{0} Save: Using local save", "[KoSerializationManager]".purple()));
				}
			}

			if (database == null) 
			{
				// Each retry reads SavePath(depth + 1). The cloud is read only at depth 0. With a
				// maximum of 2, depths 0, 1 and 2 are tried before falling back to an empty save.
				if (redundantDepth < MaximumRedundantDepth && redundantDepth != CLEAR_SAVE_REDUNDANT_DEPTH) 
				{
					return Load (redundantDepth + 1);
				}
				else 
				{
					loadContext = new KoLoadingContext ();
					database = new Dictionary<string, string> ();
					IsFirstRun = true;
				}
			}

			// Get the version of the save
			loadContext.savedWithVersion = savedVersion = new PrideLin.Version(loadContext.LoadString (GAME_VERSION, SaveVersion.ToString()));

			for (int i = 0; i < systems.Count; i++) 
			{
				ISavableSystem system = systems[i] as ISavableSystem;
				if (system != null) 
				{
					try
					{
						// Systems load in registration order. A failure partway through leaves
						// earlier systems already loaded from the copy that is about to be
						// abandoned.
						system.Load (loadContext);
					}
					catch(Exception e)
					{
						// Any exception thrown by a system is handled as a request to fall back to
						// the next backup.
						loadContext.loadResult = LoadResult.ErrorOccuredUseBackup;
						KoLogger.LogException (e);
					}

					if (loadContext.loadResult == LoadResult.ErrorOccuredUseBackup)
					{
						if (redundantDepth >= 0 && redundantDepth < MaximumRedundantDepth) {
							KoLogger.LogError(LOG_CATEGORY, string.Format ("[KoSerializationManager] Load: Failed to load, attempting to use backup. Depth {0}", redundantDepth));
							return Load (redundantDepth + 1);
						} else {
							KoLogger.LogError(LOG_CATEGORY, "[KoSerializationManager] Load: Failed to load backup");
							return false;
						}
					}
					else if (loadContext.loadResult == LoadResult.ErrorOccuredClearSave)
					{
						// The clear depth is -1, so this branch fires only when even an empty save
						// fails. At that point nothing is left to fall back to, so it throws.
						if (redundantDepth >= 0)
						{
							KoLogger.LogError(LOG_CATEGORY, string.Format("[KoSerializationManager] Load: Failed to load, attempting to clear save. Depth {0}", redundantDepth));
							return Load(CLEAR_SAVE_REDUNDANT_DEPTH);
						}
						else
						{
							throw new Exception("[KoSerializationManager] Load: Fatal error, unable to load an empty save");
						}
					}
				}
			}

			// Set only on success. Save depends on this flag to allow writing.
			DataLoaded = true;
			LoadedGameVersion = loadContext.savedWithVersion;

			KoLogger.Log(LOG_CATEGORY, string.Format ("{0} Load Successful. Depth {1}", "[KoSerializationManager]".purple(), redundantDepth)); 

			return true;
		}

		/// <summary>
		/// Remove all save data
		/// </summary>
		public virtual void Reset(bool localSave = true, bool cloudSave = true)
		{
			if (localSave) 
			{
				// The bound is inclusive, so MaximumRedundantDepth + 1 files are removed, covering
				// depths 0 through the maximum.
				for(int i = 0; i <= MaximumRedundantDepth; ++i)
				{
					if(File.Exists(SavePath(i)))
					{
						File.Delete(SavePath(i));
					}
				}
			}

			if (CloudSaveSource != null && cloudSave)
			{
				Dictionary<string, string> newSaveData = new Dictionary<string, string>();
				// Pushing null for the misc key and for every registered group key clears each
				// cloud group.
				newSaveData[SaveGroupFactory.miscSaveKey] = null;

				var keys = SaveGroupFactory.GetRegisteredKeys ();
				for (int i = 0; i < keys.Count; ++i)
				{
					newSaveData [keys [i]] = null;
				}

				CloudSaveSource.PushSaveData (newSaveData);
			}

			if(database != null)
			{
				database.Clear ();
			}
			IsFirstRun = true;
		}

		/// <summary>
		/// Get the current loading context
		/// </summary>
		/// <returns> Current Loading context </returns>
		public virtual KoLoadingContext GetLoadingContext()
		{
			// Each call returns a new context, but it wraps the live database dictionary rather
			// than a copy of it.
			return new KoLoadingContext(database)
			{
				savedWithVersion = savedVersion
			};
		}
		#endregion

		#region Generic save sources, to be overriden for specialized platforms (WebPlayers, Mobile Platforms, etc.)
		/// <summary>
		/// Encrypt the key and value in the database
		/// </summary>
		/// <param name="database">Database to encrypt</param>
		/// <returns> The encrypted database </returns>
		protected Dictionary<string,string> EncryptDatabase(Dictionary<string,string> database)
		{
			// With no encryptor, the same dictionary instance is returned, not a copy.
			Dictionary<string,string> encryptedDatabase = database;

			if (Encryptor != null) 
			{
				encryptedDatabase = new Dictionary<string,string>();
				foreach(KeyValuePair<string,string> pair in database)
				{
					var key = pair.Key;
					var value = pair.Value;

					key = Encryptor.Encrypt(key);
					value = Encryptor.Encrypt(value);

					// Add throws if two keys encrypt to the same string.
					encryptedDatabase.Add(key, value);
				}
			}

			return encryptedDatabase;
		}

		/// <summary>
		/// Decrypt the key and value of a database
		/// </summary>
		/// <param name="database">Database to decrypt</param>
		/// <returns> The decrypted database </returns>
		protected Dictionary<string,string> DecryptDatabase(Dictionary<string,string> database)
		{
			Dictionary<string,string> decryptedDatabase = database;

			if (Decryptor != null) 
			{
				decryptedDatabase = new Dictionary<string,string>();
				foreach(var pair in database)
				{
					var key = pair.Key;
					var value = pair.Value;

					key = Decryptor.Decrypt(key);
					value = Decryptor.Decrypt(value);

					decryptedDatabase.Add(key, value);
				}
			}

			return decryptedDatabase;
		}

		/// <summary>
		/// The internal method to save to cloud. Overload this to modify or inject code into the save process
		/// </summary>
		/// <param name="saveDepth">Save depth.</param>
		/// <param name="groups">Groups.</param>
		protected virtual void SaveToCloudSource(int saveDepth, Dictionary<string, KoSaveGroup> groups)
		{
			// Only depth 0 reaches the cloud. Backup depths stay local.
			if (CloudSaveSource != null && saveDepth == 0) 
			{
				List<KoSaveGroup> groupsThatChanged = new List<KoSaveGroup> ();

				// A group is pushed only if it is new or not Equal to the group from the last
				// push, so unchanged groups cost no upload.
				groups.ForEach((key, value) =>
					{
						KoSaveGroup lastSavedGroup = null;

						if(lastSavedGroups.TryGetValue (key, out lastSavedGroup))
						{
							// we know it exists, so compare the data is unique
							if(!lastSavedGroup.Equals(value))
							{
								// we have have a new object
								groupsThatChanged.Add (value);

								KoLogger.Log(LOG_CATEGORY, string.Format("[KoSerializationManager] Save: Change detected in the \"{0}\" save group", key));
							}
						}
						else
						{
							// we have a new object
							groupsThatChanged.Add(value);
						}
					});

				// Gather the new save data to send to the cloud...
				Dictionary<string, string> newSaveData = new Dictionary<string, string> ();

				// ...serialize and encrypt all the data specific to each save group
				for (int i = 0; i < groupsThatChanged.Count; ++i) 
				{
					var group = groupsThatChanged [i];

					// convert each group to a string
					string serializedGroup = JsonConvert.SerializeObject (group.data);
					// Order is serialize, zip, then encrypt. LoadFromCloudSource undoes it as
					// decrypt, unzip, then deserialize.
					serializedGroup = KoTextTools.Zip (serializedGroup);

					// encrypt if need be (encryption could significantly slow down performance)
					if (Encryptor != null) 
					{
						serializedGroup = Encryptor.Encrypt (serializedGroup);
					}

					// save it within our new save data object
					newSaveData [group.saveGroupKey] = serializedGroup;
				}

				// push the data into the cloud
				if (newSaveData.Count > 0) 
				{
					CloudSaveSource.PushSaveData (newSaveData);
				}

				// Save a copy of the data we pushed as we need it to set a comparison check
				// if the data has changed or not. If it has changed, it will be pushed into the
				// next cloud save.
				lastSavedGroups = groups;
			}
		}

		/// <summary>
		/// The internal method to load from cloud. Overload this to modify or inject code into the load process
		/// </summary>
		/// <param name="loadDepth">Depth of file to load</param>
		/// <returns>Returns the save data loaded from the cloud source.</returns>
		protected virtual Dictionary<string, string> LoadFromCloudSource(int loadDepth)
		{
			// The final output object
			Dictionary<string, string> result = new Dictionary<string, string>();
			cloudGroupFailed = false;

			// Any depth other than 0 returns an empty dictionary, which Load treats as having no
			// cloud save.
			if (CloudSaveSource != null && loadDepth == 0)
			{
				// load a KVP array of saved data
				Dictionary<string, string> saveData = CloudSaveSource.GetSaveData();

				// iterate over the save data, extracting data that matches only
				// registered save keys
				saveData.ForEach((key, value) =>
					{
						// check if we know this group key
						if (SaveGroupFactory.IsGroupKeyRegistered (key))
						{
							try
							{
								// decrypt the save data if we need to...
								if (Decryptor != null) 
								{
									value = Decryptor.Decrypt(value);
								}

								value = KoTextTools.Unzip (value);

								// ...deserialize the save data back into a KVP dictionary
								Dictionary<string, string> deserializedGroup = JsonConvert.DeserializeObject<Dictionary<string, string>> (value);

								// iterate over the DB, inserting the save data into the
								// KVP result object.
								deserializedGroup.ForEach((saveKey, saveValue) => result[saveKey] = saveValue);
							}
							catch
							{
								// A group that fails to decrypt, unzip or parse is skipped, and
								// the remaining groups are still merged into the result; Load
								// then prefers a local save over this incomplete copy.
								cloudGroupFailed = true;
								KoLogger.LogError (LOG_CATEGORY, string.Format("[KoSerializationManager] Load: Unable to deserialize group \"{0}\"", key));
							}
						}
					});
			}

			return result;
		}

		/// <summary>
		/// The internal method to save to a local space. Overload this to modify or inject code into the save process
		/// </summary>
		/// <param name="loadDepth">get the depth of the save</param>
		/// <param name="data">Data.</param>
		protected virtual void SaveToLocalSource(int loadDepth, Dictionary<string, string> data)
		{
			// Set before the write, so it turns false even if the platform write throws.
			IsFirstRun = false;

			// write the save file at the given depth
			string path = SavePath(loadDepth);

			// Convert the data into a json string
			string source = JsonConvert.SerializeObject (data);
			// The same pipeline as the cloud path: JSON, then zip, then optional encryption.
			// LoadFromLocalSource must reverse it in the opposite order.
			source = KoTextTools.Zip (source);

			// if an encryptor has been provided, encrypt the save for a modest amount of protection from
			// casual hackers
			if (Encryptor != null) {
				source = Encryptor.Encrypt(source);
			}

			// Save the file to a platform specific location
			PlatformSpecificSave(path, source);

			KoLogger.Log(LOG_CATEGORY, string.Format("[KoSerializationManager] Save: saving locally to \"{0}\"", path));
		}

		/// <summary>
		/// The internal method to load from a local space. Overload this to modify or inject code into the load process
		/// </summary>
		/// <param name="loadDepth">Depth of file to load</param>
		/// <returns>Returns the save data loaded from the local source.</returns>
		protected virtual Dictionary<string, string> LoadFromLocalSource(int loadDepth)
		{
			// The final output object
			Dictionary<string, string> result = null;

			//Load different types of files based on the current depth
			string path = SavePath(loadDepth);

			// Ask a platform specific way to load our data (file on platforms, playerprefs on webplayers, etc)
			string source = PlatformSpecificLoad (path);

			// Deserialize the source
			if (string.IsNullOrEmpty(source) == false) 
			{
				try
				{
					// decrypt the save from casual hackers
					if (Decryptor != null) {
						source = Decryptor.Decrypt(source);
					}

					// unzip the string
					source = KoTextTools.Unzip (source);

					// take our data and deserailize it into our database
					result = JsonConvert.DeserializeObject<Dictionary<string,string>>(source);
				}
				catch
				{
					// Any decrypt, unzip or parse failure also gives null, so a corrupt file falls
					// through to the next backup just like a missing one.
					result = null;
					KoLogger.LogError (LOG_CATEGORY, string.Format ("[KoSerializationManager] Load: Unable to deserialize local save"));
				}
			} 
			else 
			{
				KoLogger.LogWarning (LOG_CATEGORY, string.Format ("[KoSerializationManager] Load: No local save to load. Depth {0}", loadDepth));
			}

			return result;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// This handler is trigered when the ResetGameState event is triggered. 
		/// Resets all local and cloud save data.
		/// </summary>
		/// <param name="epi">Event Params Info</param>
		void ResetHandler(EventParamsInfo epi)
        {
            Reset(true, true);
        }
		#endregion

		#region Platform Specific Load and Save Methods
		/// <summary>
		/// Saves the passed value with the passed key
		/// </summary>
		/// <param name="path">Path to save to.</param>
		/// <param name="source">The saved output.</param>
		protected virtual void PlatformSpecificSave(string path, string source) 
		{
			// Overwrites the whole file at this path.
			File.WriteAllText(path, source);
		}

		/// <summary>
		/// Loads a value given it's key
		/// </summary>
		/// <param name="path">Path to save to.</param>
		/// <return>The loaded output. If the output could not be loaded, it will return null.</return>
		protected virtual string PlatformSpecificLoad(string path)
		{
			string contents = null;
			if(File.Exists(path))
			{
				contents = File.ReadAllText(path);
			}
			return contents;
		}

		protected virtual bool DoesSaveExist(string path)
		{
			return File.Exists(path);
		}
		#endregion

		/// <summary>
		/// Explicit implementation that forwards to the base IsLoaded, so ILoadable callers and the
		/// manager share one flag.
		/// </summary>
		bool ILoadable.IsLoaded
		{
			get { return IsLoaded; }
			set { IsLoaded = value; }
		}
	}
}
