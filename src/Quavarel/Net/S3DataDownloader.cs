/*
 * Downloads game data from several regional S3 buckets and serves it to the game, falling back to
 * the disk cache and Resources. BeginLoad runs the steps in order. PickBestBucket races every
 * bucket for the static-data catalogue and keeps the quickest valid answer, which sets urlPrefix.
 * Text files are then fetched when the remote variation is newer than the cached one, and textures
 * and asset bundles follow when enabled. Each step resets the shared counters and a step index,
 * which DownloadProgress turns into a progress value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Quavarel.Expressions;
using Quavarel.Extensions;
using Quavarel.Extensions.RichString;
using PrideLin;
using KoNewtonsoft.Json;
using Quavarel.Managers;
using Quavarel;
using UnityEngine;

namespace Quavarel.Net
{
	public class S3DataDownloader : KoDataDownloader
	{
		/// <summary>
		/// One texture catalogue entry: url is relative to urlPrefix, and subversion becomes the
		/// Build part of the version that decides whether the cached copy is fetched again.
		/// </summary>
		public struct TextureEntry
		{
			public string url;
			public uint subversion;
		}

		/// <summary>
		/// PlayerPrefs key holding the raw JSON of the last asset bundle catalogue that parsed; it
		/// is read when a later download or parse fails.
		/// </summary>
		protected const string ASSETBUNDLE_CATALOGUE_PLAYERPREF_KEY = "AssetBundleCatalogue";
		
		/// <summary>
		/// Each entry is a host plus bucket path that ConstructURL puts in place of #BUCKET#;
		/// PickBestBucket races all five.
		/// </summary>
		protected static readonly string[] BUCKETS = new string[] { "s3.amazonaws.com/us-example-data", "s3-us-west-1.amazonaws.com/uswest-example-data", "s3-eu-central-1.amazonaws.com/europe-example-data", "s3-ap-southeast-1.amazonaws.com/asia-example-data", "s3-sa-east-1.amazonaws.com/southamerica-example-data" };
		
		public const string STEP_CATALOGUE = "Connecting to Servers...";
		public const string STEP_STATIC_DATA = "Downloading Static Data...";
		public const string STEP_IMAGES = "Downloading Images...";
		public const string STEP_ASSET_BUNDLES = "Downloading Assets...";
		public const string STEP_DONE = "Loading Game";

		[SerializeField]
		protected string assetBundleCataloguePath = "AssetBundles/#PLATFORM#/Catalogue.txt";

		[SerializeField]
		[Tooltip("The base URL for S3 requests. #BUCKET#, #MODE#, #VERSION# and #PLATFORM# are automatically replaced")]
		protected string urlPrefixFormat = "https://#BUCKET#/GAME_HEADER/#MODE#/#VERSION#/";
		public bool canDownloadAssetBundles = false;
		
		public const string STATIC_DATA_PATH = "StaticData/";
		
		protected const string STATICDATA_CATALOGUE_FILE_PATH = STATIC_DATA_PATH + "Catalogue.txt";
		protected const string TEXTURE_CATALOGUE_FILE_PATH = "Sprites/Catalogue.txt";

		/// <summary>
		/// Empty until CatalogueDownloadComplete accepts a catalogue; it then holds the formatted
		/// prefix of the winning bucket, and every catalogue-relative path is appended to it.
		/// </summary>
		protected string urlPrefix = string.Empty;

		/// <summary>
		/// Maps each catalogue URL requested in PickBestBucket to its bucket, so the completion
		/// callback can recover the bucket from the response's url.
		/// </summary>
		protected Dictionary<string, string> urlToBucket = new Dictionary<string, string>();

		protected S3Catalogue assetBundleCatalogue = null;

		protected bool isConnectionAvailable = false;
		
		/// <summary>
		/// Counters shared by every step: each step resets them, its callbacks advance them, and
		/// DownloadProgress divides the first by the second, which starts at 0 out of 1.
		/// </summary>
		protected int filesDownloadedCount = 0;
		protected int fileCountToDownload = 1;
		protected int downloadedStaticDataCatalogues = 0;
		protected float staticDataCatalogueDownloadTime = 0;

		protected KoProgress downloadProgress = new KoProgress();

		protected Dictionary<string, string> staticDataFileSources = new Dictionary<string, string>();
		/// <summary>
		/// staticDataCatalogue is the remote winner of the bucket race; cachedStaticDataCatalogue
		/// is the copy saved earlier, compared with it by variation.
		/// </summary>
		protected S3Catalogue staticDataCatalogue = null;
		protected S3Catalogue cachedStaticDataCatalogue = null;

		/// <summary>
		/// Gives a bundle's full URL and cache version only when Unity already caches that exact
		/// version; otherwise, including an unknown key or no loadable catalogue, version is -1 and
		/// path is null.
		/// </summary>
		public override void /* KoDataDownloader.GetAssetBundleWWWPathAndVersion */ GetAssetBundleWWWPathAndVersion(string key, out string path, out int version)
		{
			if (assetBundleCatalogue == null)
			{
				RecoverAssetBundleCatalogueFromCache();
			}

			if (assetBundleCatalogue != null && assetBundleCatalogue.files.TryGetValue(key, out path))
			{

				path = urlPrefix + path;
				// The cache version is the catalogue version with Build replaced by variation,
				// packed by AsUInt, the same number DownloadAssetBundles passes when fetching.
				Version lVersion = new Version(assetBundleCatalogue.version.AsUInt);

				lVersion.Build = (uint)assetBundleCatalogue.variation;

				if (Caching.enabled && Caching.IsVersionCached(path, (int)lVersion.AsUInt))
				{
					version = (int)lVersion.AsUInt;
				}
				else
				{
					version = -1;
					path = null;
				}
			}
			else
			{
				version = -1;
				path = null;
			}
		}

		
		/// <summary>
		/// Step 3: downloads the asset bundle catalogue, falling back to the PlayerPrefs copy, then
		/// has BatchDownload fetch every listed bundle under one shared cache version. Nothing is
		/// fetched when Unity caching is disabled.
		/// </summary>
		protected IEnumerator DownloadAssetBundles()
		{
			//
			// Create the request URL used to download the catalogue
			//
			string catalogueURL = string.Format("{0}{1}?{2}", urlPrefix, ConstructURL(assetBundleCataloguePath, string.Empty), System.DateTime.Now.Ticks);
			downloadProgress.currentStepIndex = 3;
			downloadProgress.currentStepProgress = 0.0F;
			filesDownloadedCount = 0;
			fileCountToDownload = 1;

			if (Caching.enabled)
			{
				// Caching calls wait until Unity reports the cache ready, polling once per frame.
				while (!Caching.ready)
				{
					yield return new WaitForEndOfFrame();
				}

				//
				// Download the catalogue
				//
				using (WWW catalogueRequest = new WWW(catalogueURL))
				{
					yield return catalogueRequest;

					//
					// Check for errors
					//
					if (string.IsNullOrEmpty(catalogueRequest.error))
					{
						try
						{
							assetBundleCatalogue = JsonConvert.DeserializeObject<S3Catalogue>(catalogueRequest.text);
							PlayerPrefs.SetString(ASSETBUNDLE_CATALOGUE_PLAYERPREF_KEY, catalogueRequest.text);
							PlayerPrefs.Save();

							KoLogger.Log(LOG_CATEGORY, "{0} Downloaded Asset Bundle catalogue\nURL: {1}".CTSubs("[S3DataDownloader]".green(), catalogueURL));
						}
						catch
						{
							KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] Unable to deserialize Asset Bundle catalogue\nURL: {0}".CTSubs(catalogueURL));
							assetBundleCatalogue = null;
						}
					}
					else
					{
						KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] Unable to download Asset Bundle catalogue. Error: {1}\nURL: {0}".CTSubs(catalogueURL, catalogueRequest.error));
						assetBundleCatalogue = null;
					}
				}

				// A failed download or parse falls back to the last saved catalogue, so the
				// bundles listed there can still be fetched or found in the cache.
				if (assetBundleCatalogue == null && PlayerPrefs.HasKey(ASSETBUNDLE_CATALOGUE_PLAYERPREF_KEY))
				{
					RecoverAssetBundleCatalogueFromCache();
				}

				//
				// Asset bundle files
				//
				if (assetBundleCatalogue != null && assetBundleCatalogue.files.Count > 0)
				{
					int count = 0;
					string[] urls = new string[assetBundleCatalogue.files.Count];

					assetBundleCatalogue.files.ForEachValue((value) =>
					{
						// ConstructURL runs over the full URL, so placeholders inside catalogue
						// paths are replaced too.
						urls[count++] = ConstructURL(urlPrefix + value);
					});

					Version bundleVersion = new Version(assetBundleCatalogue.version.AsUInt);

					bundleVersion.Build = (uint)assetBundleCatalogue.variation;

					Stopwatch stopwatch = new Stopwatch();

					stopwatch.Start();
					filesDownloadedCount = 0;
					fileCountToDownload = urls.Length;

					yield return StartCoroutine(BatchDownload(urls, (int)bundleVersion.AsUInt, OnAssetBundleDownloadUpdate, (result) =>
					{
						result.successfulFiles.ForEachValue((www) =>
						{
							if (www != null)
							{
								KoLogger.Log(LOG_CATEGORY, "{0} Caching Asset Bundle\nURL: {1}".CTSubs("[S3DataDownloader]".green(), www.url));
							}
						});

						//
						// Check for all files succeeding
						//
						if (result.failedFiles.Count == 0)
						{
							KoLogger.Log(LOG_CATEGORY, "{0} Successfully {1} of {2} files in {3} seconds",
								"[S3DataDownloader]".green(),
								result.totalFilesDownloaded.ToString().green(),
								result.totalFilesRequested.ToString().green(),
								stopwatch.Elapsed.Seconds.ToString("N2"));
						}
						else
						{
							result.failedFiles.ForEach((path, www) =>
							{
								if (www != null)
								{
									KoLogger.LogError(LOG_CATEGORY, "{0} Unable to download asset bundle. Error: {1}\nURL: {2}",
										"[S3DataDownloader]".orange(),
										www.error,
										path);
								}
							});

							KoLogger.Log(LOG_CATEGORY, "{0} Successfully {1} of {2} files in {3} seconds",
								"[S3DataDownloader]".green(),
								result.totalFilesDownloaded.ToString().red(),
								result.totalFilesRequested.ToString().red(),
								stopwatch.Elapsed.Seconds.ToString("N2"));
						}
						
						result.Dispose();
					}));
				}
			}
			else
			{
				KoLogger.LogError(LOG_CATEGORY, "{0} Caching is disabled, unable to download", "[S3DataDownloader]".red());
			}
		}

		/// <summary>
		/// Acts only when no catalogue is loaded; on a parse failure the catalogue stays null and
		/// bundle lookups report none.
		/// </summary>
		protected void RecoverAssetBundleCatalogueFromCache()
		{
			if (assetBundleCatalogue == null && PlayerPrefs.HasKey(ASSETBUNDLE_CATALOGUE_PLAYERPREF_KEY))
			{
				try
				{
					assetBundleCatalogue = JsonConvert.DeserializeObject<S3Catalogue>(PlayerPrefs.GetString(ASSETBUNDLE_CATALOGUE_PLAYERPREF_KEY));
					KoLogger.Log(LOG_CATEGORY, "{0} Recovered Asset Bundle catalogue from cache", "[S3DataDownloader]".green());
				}
				catch
				{
					KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] Unable to deserialize Asset Bundle catalogue");
					assetBundleCatalogue = null;
				}
			}
		}

		protected void OnAssetBundleDownloadUpdate(int filesDownloaded, int filesToDownload)
		{
			filesDownloadedCount = filesDownloaded;
			fileCountToDownload = filesToDownload;
		}

		/// <summary>
		/// PickBestBucket must finish first: it sets staticDataCatalogue and urlPrefix, which every
		/// later step and the connection check use. Without a connection all downloads are skipped
		/// and data comes from the cache and Resources.
		/// </summary>
		public override IEnumerator /* KoDataDownloader.BeginLoad */ BeginLoad()
		{
			DownloadProgressString = STEP_CATALOGUE;

			yield return StartCoroutine(PickBestBucket());

			if (IsConnectionAvailable())
			{
				DownloadProgressString = STEP_STATIC_DATA;
				yield return StartCoroutine(DownloadTextData());

				if (canDownloadTextures)
				{
					DownloadProgressString = STEP_IMAGES;
					yield return StartCoroutine(DownloadFile(urlPrefix + TEXTURE_CATALOGUE_FILE_PATH, DownloadTextureCatalogueCallback));
					// DownloadTextureCatalogueCallback sets this coroutine, so yielding it holds
					// the load until the textures finish; if the texture catalogue failed, it is
					// null and only one frame passes.
					yield return textureDownloadCoroutine;
				}

				if (canDownloadAssetBundles)
				{
					yield return StartCoroutine(DownloadAssetBundles());
				}
			}
			else
			{
				KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] No connection is available");
			}

			//
			// Make sure visually we see we are at the last bit of loading
			//
			fileCountToDownload = 1;
			// A 1 of 1 ratio on step 4 makes progress read as finished whatever the last step left
			// behind. Success is reported even when no connection was found.
			filesDownloadedCount = 1;
			downloadProgress.currentStepIndex = 4;
			DownloadProgressString = STEP_DONE;

			IsLoaded = true;
			SetLoadResponse(true);
		}
		
		public override int /* KoDataDownloader.LoadPrority */ LoadPrority
		{
			get
			{
				return -2;
			}
		}

		/// <summary>
		/// The as cast yields null when the registered KoDataDownloader is some other subclass.
		/// </summary>
		public new static S3DataDownloader Get
		{
			get
			{
				return KoSingletonManager<KoDataDownloader>.Get as S3DataDownloader;
			}
		}

		/// <summary>
		/// Gets the instance without any nullification checks.
		/// </summary>
		/// <value>The instance without checks.</value>
		public static new S3DataDownloader GetAsIs
		{
			get
			{
				return KoSingletonManager<KoDataDownloader>.GetAsIs as S3DataDownloader;
			}
		}

		/// <summary>
		/// True only after a parsed catalogue was accepted; the empty placeholder installed after a
		/// parse failure leaves the flag false.
		/// </summary>
		public override bool /* KoDataDownloader.IsConnectionAvailable */ IsConnectionAvailable()
		{
			return staticDataCatalogue != null &&  staticDataCatalogue.files != null && isConnectionAvailable;
		}

		/// <summary>
		/// Recomputes the step fraction on every read, over steps 0 bucket race, 1 static data, 2
		/// textures, 3 asset bundles and 4 done. For example, 3 of 12 textures gives 0.25.
		/// </summary>
		public override float /* KoDataDownloader.DownloadProgress */ DownloadProgress
		{
			get
			{
				downloadProgress.totalSteps = 4;
				downloadProgress.currentStepProgress = (float)filesDownloadedCount / fileCountToDownload;

				return downloadProgress.Progress;
			}
			protected set
			{
				base.DownloadProgress = value;
			}
		}
		
		protected string ConstructURL(string baseURL, string bucket = "")
		{

			string mode = "prod";
			string platform = "Android";
			if ( urlPrefixFormat.Contains("GAME_HEADER") )
			{
				KoLogger.LogWarning( LOG_CATEGORY, "[S3DataDownloader] URLPrefixFormat has not been set. Remember to set URLPrefixFormat to the correct value in the inspector" );
			}

			string url = baseURL.Replace("#BUCKET#", bucket);
			url = url.Replace("#PLATFORM#", platform);
			url = url.Replace("#MODE#", mode);
			url = url.Replace("#VERSION#", versionString);
			
			return url;
		}

		/// <summary>
		/// Step 0: starts a catalogue request to every bucket at once so they race, then waits
		/// until CatalogueDownloadComplete has counted one callback per bucket, so the slowest
		/// bucket bounds this step.
		/// </summary>
		protected IEnumerator PickBestBucket()
		{
			downloadedStaticDataCatalogues = 0;
			fileCountToDownload = BUCKETS.Length;
			filesDownloadedCount = 0;
			downloadProgress.currentStepIndex = 0;

			for (int i = 0; i < BUCKETS.Length; i++)
			{
				// The catalogue path is appended after formatting, so it is not scanned for
				// placeholders; the same string is the key in urlToBucket.
				string url = ConstructURL(urlPrefixFormat, BUCKETS[i]) + STATICDATA_CATALOGUE_FILE_PATH;
				urlToBucket[url] = BUCKETS[i];
				StartCoroutine(DownloadFile(url, CatalogueDownloadComplete));
			}

			while (downloadedStaticDataCatalogues < BUCKETS.Length)
			{
				yield return new WaitForFixedUpdate();
			}
		}

		/// <summary>
		/// Returns the relative catalogue path without urlPrefix, or null when the key or the
		/// catalogue is missing.
		/// </summary>
		public override string /* KoDataDownloader.GetFileURL */ GetFileURL(string category)
		{
			string url = null;

			//
			// Make sure the file is available
			//
			if (staticDataCatalogue != null && staticDataCatalogue.files != null)
			{
				staticDataCatalogue.files.TryGetValue(category, out url);
			}

			return url;
		}

		/// <summary>
		/// Tries the downloaded text, then the disk cache for the current version, then a Resources
		/// TextAsset. A fallback hit is memoised, so its warning is logged once per key; a miss
		/// returns null and is retried on the next call.
		/// </summary>
		public override string /* KoDataDownloader.GetFileText */ GetFileText(string key)
		{
			string rawText = default(string);

			if (!staticDataFileSources.TryGetValue(key, out rawText))
			{
				rawText = GetCachedTextFile(key, version);

				if (rawText == null)
				{
					TextAsset asset = Resources.Load<TextAsset>(key);

					if (asset != null)
					{
						rawText = asset.text;
					}
				}
				
				if (rawText != null)
				{
					staticDataFileSources[key] = rawText;
					KoLogger.LogWarning(LOG_CATEGORY, "[S3DataDownloader] GetFileText: Could not find file \"{0}\", using cached backup", key);
				}
				else
				{
					KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] GetFileText: Could not find file \"{0}\" and no backup was available", key);
				}
			}
			else
			{
				KoLogger.Log(LOG_CATEGORY, "Pulled {0} from downloaded file", key);
			}

			return rawText;
		}

		/// <summary>
		/// Step 1: dereferences staticDataCatalogue, so it must run only after a catalogue was
		/// accepted, which BeginLoad ensures through IsConnectionAvailable.
		/// </summary>
		protected IEnumerator DownloadTextData()
		{
			string json = GetCachedTextFile(STATICDATA_CATALOGUE_FILE_PATH, version);
			
			downloadProgress.currentStepIndex = 1;
			fileCountToDownload = 1;
			
			if (json != null)
			{
				try
				{
					cachedStaticDataCatalogue = JsonConvert.DeserializeObject<S3Catalogue>(json);
				}
				catch
				{
					cachedStaticDataCatalogue = null;
				}
			}
			
			// Downloads when no cached catalogue parses or the remote variation is higher: cached
			// 3 and remote 4 downloads, while cached 3 and remote 3 skips.
			if (cachedStaticDataCatalogue == null || staticDataCatalogue.variation > cachedStaticDataCatalogue.variation)
			{
				bool wasArchiveDownloaded = false;
				
				//
				// Check if we have an archive available
				//
				if (!string.IsNullOrEmpty(staticDataCatalogue.archive))
				{
					Stopwatch stopwatch = new Stopwatch();
					stopwatch.Start();
					
					// The Ticks query makes each request URL unique, so intermediate caches cannot
					// return an older archive.
					string url = urlPrefix + staticDataCatalogue.archive + "?" + System.DateTime.Now.Ticks;
					
					fileCountToDownload = 1;
					filesDownloadedCount = 0;
					
					// wasArchiveDownloaded is set inside the callback and read after this yield,
					// which decides whether the per-file download below runs.
					yield return StartCoroutine(DownloadFile(url, (result) =>
					{
						stopwatch.Stop();
						List<WWW> successfulBundles = new List<WWW>(result.successfulFiles.Values);
						
						if (successfulBundles.Count > 0)
						{
							byte[] data = successfulBundles[0].bytes;
							List<KoZippedFile> files = KoAssetLoader.UnzipFile(data);
							
							if (files != null && files.Count > 0)
							{
								KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] Downloaded archive ({0} files) in {1} seconds", files.Count, stopwatch.Elapsed.TotalSeconds);
								wasArchiveDownloaded = true;
								for (int i = 0; i < files.Count; i++)
								{
									KoZippedFile file = files[i];
									
									KoLogger.Log(LOG_CATEGORY, "File in archive: " + file.name);
									// An archive entry is stored under its catalogue key, its name
									// with everything from its first dot removed, for example
									// "items.json" becomes "items". A name with no dot makes Remove throw.
									string staticDataPath = file.name.Remove(file.name.IndexOf("."));
									// Each unzipped file is kept in memory and also cached under
									// the current version, where GetFileText looks next time.
									staticDataFileSources[staticDataPath] = file.source;
									CacheFile(staticDataPath, file.source, version);
								}
							}
							else
							{
								KoLogger.LogWarning("[S3DataDownloader] The archive was downloaded successfully, but it was empty");
							}
						}
						else
						{
							KoLogger.LogWarning(LOG_CATEGORY, "[S3DataDownloader] Could not download the archive", result.totalFilesDownloaded, result.totalFilesRequested, stopwatch.Elapsed.TotalSeconds);
						}
					}));
				}
				
				if (!wasArchiveDownloaded)
				{
					List<string> urls = new List<string>(staticDataCatalogue.files.Values);
					
					for (int i = 0; i < urls.Count; i++)
					{
						urls[i] = urlPrefix + urls[i] + "?" + System.DateTime.Now.Ticks;
						KoLogger.Log(LOG_CATEGORY, "{0} Downloaded Text File\nURL: {1}", "[S3DataDownloader]".green(), urls[i]);
					}

					Stopwatch stopwatch = new Stopwatch();
					stopwatch.Start();

					fileCountToDownload = 1;
					filesDownloadedCount = 0;

					yield return StartCoroutine(BatchDownload(urls.ToArray(), (result) =>
					{
						stopwatch.Stop();
						KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] Downloaded {0} of {1} files in {2} seconds", result.totalFilesDownloaded, result.totalFilesRequested, stopwatch.Elapsed.TotalSeconds);

						foreach (KeyValuePair<string, WWW> pair in result.successfulFiles)
						{
							string staticDataPath = GetStaticDataCatalogueKeyFromURL(pair.Key);

							if (staticDataPath != null)
							{
								staticDataFileSources[staticDataPath] = pair.Value.text;
								CacheFile(staticDataPath, pair.Value.text, version);
							}
						}

						foreach (KeyValuePair<string, WWW> pair in result.failedFiles)
						{
							KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] Failed to download {0}", pair.Key);
						}
					}));
					
					//
					// Cache the result
					//
					CacheFile(STATICDATA_CATALOGUE_FILE_PATH, JsonConvert.SerializeObject(staticDataCatalogue), version);
				}
			}
			else
			{
				KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] Ignoring static data. No changes detected");
			}
		}

		/// <summary>
		/// Counts every call, failed or not, so PickBestBucket can finish. Among full successes the
		/// first parsed catalogue is taken and replaced only by a faster one: with 0.8 s and 0.3 s,
		/// the 0.3 s catalogue wins in either arrival order.
		/// </summary>
		protected void CatalogueDownloadComplete(KoDownloadResult result)
		{
		 	downloadedStaticDataCatalogues++;
			filesDownloadedCount++;

			if (result.totalFilesDownloaded == result.totalFilesRequested)
			{
				WWW catalogueWWW = null;

				result.successfulFiles.ForEachValue((www) =>
				{
					catalogueWWW = www;
				});

				try
				{
					S3Catalogue cat = JsonConvert.DeserializeObject<S3Catalogue>(catalogueWWW.text);

					if (staticDataCatalogue == null || result.downloadTime < staticDataCatalogueDownloadTime)
					{
						staticDataCatalogue = cat;
						staticDataCatalogueDownloadTime = result.downloadTime;
						isConnectionAvailable = true;

						//
						// Determine the URL prefix
						//
						string bucket = urlToBucket[catalogueWWW.url];
						// urlPrefix follows the accepted catalogue; the bucket lookup needs the
						// response url to equal the requested string exactly.
						urlPrefix = ConstructURL(urlPrefixFormat, bucket);

						KoLogger.Log(LOG_CATEGORY, "{0} Downloaded faster catalogue in <b>{1}</b> seconds\n{2}", "[S3DataDownloader]".green(),
						             result.downloadTime,
						             catalogueWWW.url);
					}
					else
					{
						KoLogger.Log(LOG_CATEGORY, "{0} Downloaded slower catalogue in <b>{1}</b> seconds\n{2}", "[S3DataDownloader]".orange(),
						             result.downloadTime,
						             catalogueWWW.url);
					}
				}
				catch
				{
					KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] CatalogueDownloadComplete: unable to deserialize catalogue");
					KoLogger.Log(LOG_CATEGORY, "Content: " + catalogueWWW.text);
					// An empty catalogue is installed on a parse failure when no valid one has
					// arrived yet, so staticDataCatalogue is no longer null. Later callbacks then
					// only compare download times, and a valid catalogue that arrives after a
					// faster failure is discarded.
					if (!isConnectionAvailable)
					{
						staticDataCatalogue = new S3Catalogue();
					}
				}
			}
		}

		/// <summary>
		/// Strips everything from the last '?', then finds the entry whose urlPrefix plus path
		/// equals the rest. For example, urlPrefix + "StaticData/items.txt?123" gives the key of
		/// "StaticData/items.txt". Returns null if nothing matches; if several match, the last one
		/// enumerated wins.
		/// </summary>
		protected string GetStaticDataCatalogueKeyFromURL(string url)
		{
			string result = null;
			int lastIndex = url.LastIndexOf('?');
			
			if (lastIndex >= 0)
			{
				url = url.Remove(lastIndex);
			}

			if (staticDataCatalogue != null && staticDataCatalogue.files != null)
			{
				staticDataCatalogue.files.ForEach((key, value) =>
				{
					if (urlPrefix + value == url)
					{
						result = key;
					}
				});
			}

			return result;
		}

		#region Texture Downloading (UKG)
		protected Dictionary<string, Sprite> textureFileSources = new Dictionary<string, Sprite>();
		public bool canDownloadTextures = false;
		protected Coroutine textureDownloadCoroutine = null;
		/// <summary>
		/// Texture requests still in flight; DownloadTextures keeps this below
		/// MaximumDownloadThreads and waits for it to reach zero.
		/// </summary>
		private int _texturesDownloadingCount;
		
		/// <summary>
		/// Tries memory, then cached bytes for the current version decoded into a new sprite, then
		/// a Resources sprite. A fallback hit is memoised; a miss returns null.
		/// </summary>
		public override Sprite /* KoDataDownloader.GetFileSprite */ GetFileSprite(string key)
		{
			Sprite sprite = null;
			
			if (!textureFileSources.TryGetValue(key, out sprite))
			{
				//
				// Attempt the cached data first
				//
				byte[] bytes = GetCachedBinaryFile(key, version);
				
				if (bytes != null && bytes.Length > 0)
				{
					Texture2D texture = new Texture2D(2, 2);
					
					if (texture.LoadImage(bytes))
					{
						sprite = CreateSpriteForTexture(texture);
					}
				}
				
				//
				// Attempt to get the image from the default directory
				//
				if (sprite == null)
				{
					var image = Resources.Load<Sprite>(key);
					
					if (image != null)
					{
						sprite = image;
					}
				}
				
				if (sprite != null)
				{
					textureFileSources[key] = sprite;
					KoLogger.LogWarning(LOG_CATEGORY, "[S3DataDownloader] GetFileTexture: Could not find file \"{0}\", using cached backup", key);
				}
				else
				{
					KoLogger.LogWarning(LOG_CATEGORY, "[S3DataDownloader] GetFileTexture: Could not find file \"{0}\" and no backup was available", key);
				}
			}
			
			return sprite;
		}
		
		protected Sprite CreateSpriteForTexture(Texture texture)
		{
			Texture2D texture2D = texture as Texture2D;
			Sprite sprite = null;
			
			if (texture2D != null)
			{
				// The pivot is the centre, given in the normalised 0–1 units Sprite.Create expects.
				sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
			}
			
			return sprite;
		}
		
		/// <summary>
		/// Proceeds only on a full download. It parses a key-to-TextureEntry map and starts
		/// DownloadTextures for BeginLoad to wait on; a parse failure clears isConnectionAvailable
		/// and starts nothing.
		/// </summary>
		protected void DownloadTextureCatalogueCallback(KoDownloadResult result)
		{
			if (result.totalFilesDownloaded == result.totalFilesRequested)
			{
				WWW catalogueWWW = null;
				
				result.successfulFiles.ForEachValue((www) =>
				{
					catalogueWWW = www;
				});
				
				try
				{
					KoLogger.Log(LOG_CATEGORY, "Deserializing catalogue");
					Dictionary<string, TextureEntry> textureCatalogue = JsonConvert.DeserializeObject<Dictionary<string, TextureEntry>>(catalogueWWW.text);
					
					textureDownloadCoroutine = StartCoroutine(DownloadTextures(textureCatalogue));
				}
				catch (System.Exception e)
				{
					KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] CatalogueDownloadComplete: unable to deserialize texture catalogue: " + e.Message);
					KoLogger.Log(LOG_CATEGORY, "Content: " + catalogueWWW.text);
					isConnectionAvailable = false;
				}
			}
		}
		
		/// <summary>
		/// Step 2: starts at most MaximumDownloadThreads requests at once, and requests a texture
		/// only when IsFileVersionNewer finds versionString with Build set to subversion newer than
		/// the cached copy. It returns once every started callback has run.
		/// </summary>
		protected IEnumerator DownloadTextures(Dictionary<string, TextureEntry> textureCatalogue)
		{
			Dictionary<string, TextureEntry>.Enumerator it = textureCatalogue.GetEnumerator();
			
			fileCountToDownload = textureCatalogue.Count;
			filesDownloadedCount = 0;
			downloadProgress.currentStepIndex = 2;
			
			var stopwatch = new System.Diagnostics.Stopwatch();
			stopwatch.Start();
			while (it.MoveNext())
			{
				while (_texturesDownloadingCount >= MaximumDownloadThreads)
				{
					yield return new WaitForFixedUpdate();
				}
				
				TextureEntry entry = it.Current.Value;
				string key = it.Current.Key;
				// CreateTextureCallback receives this exact string, because results are keyed by
				// the requested URL.
				string url = urlPrefix + entry.url + "?" + System.DateTime.Now.Ticks;
				Version version = new Version(versionString);
				version.Build = entry.subversion;
				
				if (IsFileVersionNewer(key, version, false))
				{
					_texturesDownloadingCount++;
					
					KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] Downloading {0}", key);
					StartCoroutine(DownloadFile(url, CreateTextureCallback(entry, key, url)));
				}
				else
				{
					KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] Skipping {0}, already downloaded", key);
				}
			}
			
			while (_texturesDownloadingCount > 0)
			{
				yield return new WaitForFixedUpdate();
			}
			
			stopwatch.Stop();
			KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] Downloaded textures in {0} seconds", stopwatch.Elapsed.TotalSeconds.ToString("N2"));
		}
		
		/// <summary>
		/// Captures one texture's entry, key and request URL. The in-flight count drops first
		/// whatever the outcome, so the throttle and the final wait move on after failures too. On
		/// success the bytes are cached under the version DownloadTextures compared, so a later run
		/// skips them.
		/// </summary>
		protected DataDownloaderFinishedCallback CreateTextureCallback(TextureEntry entry, string key, string url)
		{
			return (KoDownloadResult downloadResult) =>
			{
				filesDownloadedCount++;
				_texturesDownloadingCount--;
				if (downloadResult.totalFilesDownloaded == downloadResult.totalFilesRequested)
				{
					textureFileSources[key] = CreateSpriteForTexture(downloadResult.successfulFiles[url].texture);
					KoLogger.Log(LOG_CATEGORY, "[S3DataDownloader] Successfully downloaded {0} in {1} seconds", key, downloadResult.downloadTime.ToString("N2"));
					Version version = new Version(versionString);
					version.Build = entry.subversion;
					CacheFile(key, downloadResult.successfulFiles[url].bytes, version);
				}
				else
				{
					KoLogger.LogError(LOG_CATEGORY, "[S3DataDownloader] Failed to downloaded {0}", key);
				}
			};
		}
		#endregion
	}
	
}
