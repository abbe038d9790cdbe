/*
 * This class is the base class for all data downloaders
 **/
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Quavarel.Cryptography;
using Quavarel.Managers;
using PrideLin;
using UnityEngine;

namespace Quavarel.Net
{

  /// <summary>
  /// Abstract base for data downloaders: subclasses supply the lookups (connection check, URL,
  /// text, sprite, asset bundle path), while this class provides coroutines that fetch one URL or a
  /// batch of URLs through a fixed pool of WWW slots. Both coroutines share the isDownloading and
  /// downloadProgress fields, so only one download should be reported at a time. It also keeps a
  /// disk cache under Application.persistentDataPath, where each entry is a JSON-serialized
  /// CachedFile holding a version number and either text (optionally encrypted) or bytes. Readers
  /// compare the stored version with a requested one before trusting an entry.
  /// </summary>
  public abstract class KoDataDownloader : KoLoadableManager<KoDataDownloader>, ILoadable
  {
    #region Delegates & Enums

    /// <summary>
    /// One cache entry as written to disk: text entries fill content, binary entries fill binary,
    /// and version holds the Version.AsUInt value it was cached with.
    /// </summary>
    [System.Serializable]
    protected struct CachedFile
    {
      public uint version;
      public string content;
      public byte[] binary;
    }

    public enum LoadingSteps
    {
      Connecting,
      DownloadingText,
      DownloadingTextures,
      DownloadingAssetBundles,
      Completed
    }

    /// <summary>
    /// Signals the completion of a download
    /// </summary>
    public delegate void DataDownloaderFinishedCallback(KoDownloadResult result);
    /// <summary>
    /// Signals an update in progress
    /// </summary>
    public delegate void DataDownloaderUpdateCallback(int filesDownloaded, int filesToDownload);

    #endregion

    /// <summary>
    /// Category of network messages
    /// </summary>
    public const string LOG_CATEGORY = "Network";

    /// <summary>
    /// Maximum number of concurrent download threads
    /// </summary>
    [SerializeField]
    protected int maximumDownloadThreads = 5;
    /// <summary>
    /// Download timeout (seconds)
    /// </summary>
    [SerializeField]
    protected float timeout = 30.0f;

    /// <summary>
    /// The version of the datasource
    /// </summary>
    protected string versionString = "0.0.1";
    /// <summary>
    /// The object representing the version
    /// </summary>
    protected PrideLin.Version version = new PrideLin.Version();

    /// <summary>
    /// Stores strings inside memory
    /// </summary>
    protected Dictionary<string, string> stringCache = new Dictionary<string, string>();

    /// <summary>
    /// Encryptor module (optional)
    /// </summary>
    public IEncryptor encryptor;
    /// <summary>
    /// Decryptor module (optional)
    /// </summary>
    public IDecryptor decryptor;

    /// <summary>
    /// Downloading status
    /// </summary>
    private bool isDownloading = false;
    /// <summary>
    /// Download progress in percentage
    /// </summary>
    private float downloadProgress = 0.0f;
    /// <summary>
    /// The progress of the download state in string format
    /// </summary>
    private string downloadProgressStr = null;

    protected KoDataDownloader()
    {

    }

    public float Timeout
    {
      get { return this.timeout; }
      set { this.timeout = value; }
    }

    public int MaximumDownloadThreads
    {
      get { return this.maximumDownloadThreads; }
      set { this.maximumDownloadThreads = value; }
    }

    public virtual bool IsDownloading
    {
      get { return this.isDownloading; }
      protected set { this.isDownloading = value; }
    }

    public virtual float DownloadProgress
    {
      get { return this.downloadProgress; }
      protected set { this.downloadProgress = value; }
    }

    public virtual string DownloadProgressString
    {
      get { return this.downloadProgressStr; }
      protected set { this.downloadProgressStr = value; }
    }

    public string VersionString
    {
      get { return versionString; }
      // Updates the string and the parsed Version object together; assigning versionString
      // directly would leave version stale.
      set {
        versionString = value;
        version.AsString = value;
      }
    }

    public bool IsLoaded
    {
      get; set;
    }

    #region Data retrieval methods

    public abstract bool IsConnectionAvailable();

    public abstract string GetFileURL (string key);

    public abstract string GetFileText(string key);

    public abstract Sprite GetFileSprite(string key);

    public abstract void GetAssetBundleWWWPathAndVersion(string key, out string path, out int version);

    #endregion

    #region ILoadable Members

    /// <summary>
    /// Default load finishes immediately without setting IsLoaded or the load response; subclasses
    /// override this to do real work.
    /// </summary>
    public virtual IEnumerator BeginLoad()
    {
      yield break;
    }

    /// <summary>
    /// Throws unless a subclass overrides it.
    /// </summary>
    public virtual void ResetData()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Holds its default value until SetLoadResponse is first called.
    /// </summary>
    private LoadResponse loadResponse;
    public LoadResponse GetLoadResponse()
    {
      return this.loadResponse;
    }

    /// <summary>
    /// Calling with only loadComplete reports success with an empty message.
    /// </summary>
    public void SetLoadResponse(bool loadComplete, bool success = true, string message = "")
    {
      this.loadResponse.loadComplete = loadComplete;
      this.loadResponse.success = success;
      this.loadResponse.message = message;
    }

    #endregion

    #region Download methods

    /// <summary>
    /// Fetches one URL, polling once per fixed update and adding Time.deltaTime to elapsedTime,
    /// then reports a result with exactly one entry in either successfulFiles or failedFiles.
    /// </summary>
    public virtual IEnumerator DownloadFile(string url, DataDownloaderFinishedCallback callback)
    {
      float elapsedTime = 0.0f;
      isDownloading = true;
      downloadProgress = 0;

      KoDownloadResult result = new KoDownloadResult
      {
        totalFilesRequested = 1,
        successfulFiles = new Dictionary<string, WWW>(),
        failedFiles = new Dictionary<string, WWW>()
      };

      WWW request = new WWW(url);

      // Stops on whichever comes first: timeout, completion, or a non-empty error. With the
      // default 30 s timeout, the loop ends after about 30 s of accumulated frame time.
      while (elapsedTime < Timeout
          && !request.isDone
          && string.IsNullOrEmpty(request.error))
      {
        yield return new WaitForFixedUpdate();
        elapsedTime += Time.deltaTime;
      }

      // A timed-out request is not done, so it lands in failedFiles, possibly with an empty error
      // in the log.
      if (request.isDone && string.IsNullOrEmpty(request.error))
      {
        result.totalFilesDownloaded++;
        // Keyed by request.url, which may differ from the url argument.
        result.successfulFiles[request.url] = request;
      }
      else
      {
        result.failedFiles[request.url] = request;
        KoLogger.LogError(LOG_CATEGORY,
            string.Format("[DataDownloader] Could not download url \"{0}\"\nError \"{1}\"", request.url, request.error));
      }

      result.downloadTime = elapsedTime;
      isDownloading = false;
      downloadProgress = 1.0f;

      // The callback fires once, after the progress fields are reset.
      if (callback != null) callback(result);
    }

    /// <summary>
    /// Plain batch: no cache check and no progress callback; runs the full overload as a nested
    /// coroutine.
    /// </summary>
    public virtual IEnumerator BatchDownload(string[] urls,
        DataDownloaderFinishedCallback finishedCallback)
    {
      yield return StartCoroutine(BatchDownload(urls, null, null, finishedCallback));
    }

    /// <summary>
    /// Each outer pass walks every slot: an empty slot takes the next queued URL, and a busy slot
    /// is checked for completion. runningThreads counts busy slots, so with MaximumDownloadThreads
    /// 5 and 12 URLs, at most 5 requests run at once.
    /// </summary>
    public virtual IEnumerator BatchDownload(string[] urls, 
        Nullable<int> wwwCachingVersion, 
        DataDownloaderUpdateCallback updateCallback, 
        DataDownloaderFinishedCallback finishedCallback)
    {
      int runningThreads = 0;
      float elapsedTime = 0.0f;

      WWW[] requests = new WWW[this.MaximumDownloadThreads];
      Queue<string> urlQueue = new Queue<string>(urls);
      KoDownloadResult result = new KoDownloadResult
      {
        totalFilesRequested = urls.Length,
        successfulFiles = new Dictionary<string, WWW>(),
        failedFiles = new Dictionary<string, WWW>()
      };

      isDownloading = true;
      downloadProgress = 0.0f;

      // Ends on timeout or when the queue is empty and no slot is busy. On timeout, still-running
      // requests are recorded in neither dictionary, yet finishedCallback still fires.
      while (elapsedTime < Timeout && (runningThreads != 0 || urlQueue.Count != 0))
      {
        for (int i = 0; i < requests.Length; i++)
        {
          bool sendUpdate = false;

          if (requests[i] == null && urlQueue.Count > 0)
          {
            string url = urlQueue.Dequeue();
            // With a caching version, URLs already in Unity's cache count as successes without any
            // request being made.
            if (wwwCachingVersion != null)
            {
              // If the file is cached, skip downloading it
              if (Caching.enabled && Caching.IsVersionCached(url, wwwCachingVersion.Value))
              {
                result.totalFilesDownloaded++;
                // Stored with a null WWW, so consumers of successfulFiles must allow null values;
                // KoDownloadResult.Dispose skips them.
                result.successfulFiles[url] = null;
                sendUpdate = true;
                // The slot stays free and runningThreads is not incremented, so the next pass can
                // dequeue into it again.
                requests[i] = null;
                KoLogger.Log(LOG_CATEGORY, string.Format("[DataDownloader] Skipping file, already cached.\nURL: {0}", url));
              }
              else
              {
                KoLogger.Log(LOG_CATEGORY, string.Format("[DataDownloader] Downloading file because it is not cached\nVersion: {1}\nURL: {0}", url, wwwCachingVersion.Value));
                requests[i] = WWW.LoadFromCacheOrDownload(url, wwwCachingVersion.Value);
                runningThreads++;
              }
            }
            else
            {
              requests[i] = new WWW(url);
              runningThreads++;
            }
          }
          else if (requests[i] != null) // execute only if the thread is running
          {
            WWW request = requests[i];

            // request finished successfully
            if (request.isDone && string.IsNullOrEmpty(request.error))
            {
              result.totalFilesDownloaded++;
              result.successfulFiles[request.url] = request;
              runningThreads--;

              requests[i] = null;

              sendUpdate = true;
            }
            // request finished with an error
            else if (request.isDone)
            {
              result.failedFiles[request.url] = request;
              runningThreads--;

              requests[i] = null;
              sendUpdate = true;
            }
          }

          if (sendUpdate && updateCallback != null)
          {
            // The count includes cache hits and failures, not only fresh downloads.
            updateCallback(result.successfulFiles.Count + result.failedFiles.Count, urls.Length);
          }
        }

        yield return new WaitForFixedUpdate();
        elapsedTime += Time.deltaTime;
        // Fraction finished so far, e.g. 3 successes plus 1 failure of 8 requested gives 0.5. An
        // empty URL array never enters the loop, so no division by zero occurs.
        downloadProgress = (float)(result.successfulFiles.Count + result.failedFiles.Count) / result.totalFilesRequested;
      }

      result.downloadTime = elapsedTime;
      // Set to 1 even when the loop ended by timeout.
      downloadProgress = 1.0f;
      isDownloading = false;

      if (finishedCallback != null) finishedCallback(result);
    }

    #endregion

    /// <summary>
    /// Removes only cache entries stored under StaticData, e.g. the name "StaticData/items" maps to
    /// persistentDataPath/StaticData/items.bin; other names are untouched.
    /// </summary>
    public void ClearCache()
    {
      DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath + "/StaticData");
      if (directory.Exists) directory.Delete(true);
    }

    /// <summary>
    /// The name may contain slashes, placing the file in a subdirectory; writers create that
    /// directory first.
    /// </summary>
    private string GetCachedFilePath(string name)
    {
      return string.Format("{0}/{1}.bin", Application.persistentDataPath, name);
    }

    /// <summary>
    /// Serializes the text entry, encrypts the whole JSON when an encryptor is set, and overwrites
    /// any existing file. GetCachedTextFile reads with decryption on, matching this.
    /// </summary>
    protected virtual void CacheFile(string name, string source, PrideLin.Version version)
    {
      string fullPath = GetCachedFilePath(name);
      DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(fullPath));
      if (!directoryInfo.Exists) directoryInfo.Create();

      CachedFile cachedFile = new CachedFile() { version = version.AsUInt, content = source };
      string fileContent = KoNewtonsoft.Json.JsonConvert.SerializeObject(cachedFile);

      if (encryptor != null)
        fileContent = encryptor.Encrypt(fileContent);
      using (var outfile = new StreamWriter(GetCachedFilePath(name)))
      {
        outfile.Write(fileContent);
        outfile.Dispose();
      }
    }

    /// <summary>
    /// Binary entries are never encrypted, matching GetCachedBinaryFile, which reads with
    /// decryption off.
    /// </summary>
    protected virtual void CacheFile(string name, byte[] source, PrideLin.Version version)
    {
      string fullPath = GetCachedFilePath(name);
      DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(fullPath));
      if (directoryInfo.Exists == false) directoryInfo.Create();

      CachedFile cachedFile = new CachedFile()
      {
        version = version.AsUInt,
        binary = source
      };

      string fileContent = KoNewtonsoft.Json.JsonConvert.SerializeObject(cachedFile);

      using (var outfile = new StreamWriter(GetCachedFilePath(name)))
      {
        outfile.Write(fileContent);
        outfile.Dispose();
      }
    }

    /// <summary>
    /// Returns true when there is no cache file, when it cannot be deserialized, or when the given
    /// version is strictly greater than the cached one; equal versions, e.g. 5 against 5, return
    /// false. The encrypt flag decides whether to decrypt on read.
    /// </summary>
    protected virtual bool IsFileVersionNewer(string name, PrideLin.Version version, bool encrypt)
    {
      bool result = true;
      string path = GetCachedFilePath(name);

      if (File.Exists(path))
      {
        StreamReader reader = new StreamReader(path);
        string source = reader.ReadToEnd();
        reader.Dispose();

        if (decryptor != null && encrypt)
          source = decryptor.Decrypt(source);

        try
        {
          CachedFile cachedFile = KoNewtonsoft.Json.JsonConvert.DeserializeObject<CachedFile>(source);
          result = version > (PrideLin.Version)cachedFile.version;
        }
        catch {
          result = true;
        }
      }

      return result;
    }

    /// <summary>
    /// Returns false with a default CachedFile when the file is missing or deserialization throws;
    /// the caller decides whether to decrypt.
    /// </summary>
    protected bool GetCachedFile(string name, bool decrypt, out CachedFile result)
    {
      bool retSuccess = false;
      result = new CachedFile();

      string path = GetCachedFilePath(name);

      if (File.Exists(path))
      {
        StreamReader reader = new StreamReader(path);
        string source = reader.ReadToEnd();
        reader.Dispose();

        if (decryptor != null && decrypt)
          source = decryptor.Decrypt(source);

        try
        {
          CachedFile cachedFile = KoNewtonsoft.Json.JsonConvert.DeserializeObject<CachedFile>(source);

          result = cachedFile;
          retSuccess = true;
        }
        catch
        {
          retSuccess = false;
        }

      }

      return retSuccess;
    }

    /// <summary>
    /// Returns cached text only when the versions match under the mask, otherwise null. The default
    /// mask ignores the low 8 bits, so cached 0x01020305 matches requested 0x01020300 but not
    /// 0x01030300.
    /// </summary>
    protected virtual string GetCachedTextFile(string name, PrideLin.Version version, uint versionMask = 0xFFFFFF00)
    {
      KoLogger.Log(LOG_CATEGORY, string.Format("Trying to get cached file {0}", name));
      string cachedResult = null;
      CachedFile cachedFile = new CachedFile();

      if (GetCachedFile(name, true, out cachedFile) && (cachedFile.version & versionMask) == (version.AsUInt & versionMask))
      {
        KoLogger.Log(LOG_CATEGORY, string.Format("Successfully got cached file"));
        cachedResult = cachedFile.content;
      }

      return cachedResult;
    }

    /// <summary>
    /// Same mask rule as the text version, but reads without decryption and returns the byte array,
    /// or null on a miss.
    /// </summary>
    protected virtual byte[] GetCachedBinaryFile(string name, PrideLin.Version version, uint versionMask = 0xFFFFFF00)
    {
      byte[] cachedResult = null;
      CachedFile cachedFile = new CachedFile();

      if (GetCachedFile(name, false, out cachedFile) && (cachedFile.version & versionMask) == (version.AsUInt & versionMask))
      {
        cachedResult = cachedFile.binary;
      }

      return cachedResult;
    }
  }

}
