/*
 * Routes asset requests by load type. In AssetBundle mode, which is also used when no type is set,
 * it forwards to KoAssetBundleLoader with lowercased asset paths and starts the manifest load in
 * Start. It also reads static data as JSON, taking text from the optional downloader before
 * falling back to Resources. It offers helpers for picking a sprite out of a Resources atlas and
 * for zipping or unzipping files with SharpZipLib.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using PrideLin;
using System;
using Quavarel.Extensions;
using Quavarel.Net;
using Quavarel;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace PrideLin
{
    public class KoAssetLoader : KoSingletonPrefab<KoAssetLoader>
    {
        [SerializeField]
        private E_LoadType _loadType;

        [HideInInspector]
        public KoDataDownloader downloader;

        public E_LoadType LoadType
        {
            get
            {
                // A None setting is treated as AssetBundle.
                return _loadType == E_LoadType.None ? E_LoadType.AssetBundle : _loadType;
            }
        }

        void Start()
        {
            switch (LoadType)
            {
                case E_LoadType.AssetBundle:
                    
                    // Loads the manifest bundle named "StreamingAssets" from the platform's local
                    // bundle path; every bundle load waits until this finishes.
                    StartCoroutine(KoAssetBundleLoader.Instance.LoadManifest(KoAssetBundleLoader.Instance.BundlesLocalPath, "StreamingAssets"));

                    break;
            }
        }

        /// <summary>
        /// Returns false in any mode other than AssetBundle.
        /// </summary>
        public bool IsAssetLoaded(string pBundleName)
        {
            bool isLoaded = false;

            
            switch(LoadType)
            {
                case E_LoadType.AssetBundle:

                    isLoaded = KoAssetBundleLoader.Instance.IsAssetBundleLoaded(pBundleName);

                    break;
            }

            return isLoaded;
        }

        public void LoadPersistentAsset<T>(string pBundleName, string pAssetPath, System.Action<T, bool, AssetBundle, bool> pCallback) 
            where T : UnityEngine.Object
        {
            switch(LoadType)
            {
                case E_LoadType.Local:

                    LoadFromLocal(pAssetPath, pCallback);

                    break;
                case E_LoadType.AssetBundle:

                    // Lowercasing makes the same asset requested with different casing share one
                    // cache entry.
                    KoAssetBundleLoader.Instance.LoadPersistentAsset(pBundleName ,pAssetPath.ToLower(), pCallback);

                    break;
            }
        }

		public void LoadAsset<T>(string pBundleName, string pAssetPath, System.Action<T, bool, AssetBundle, bool> pCallback)
			where T : UnityEngine.Object
		{
			switch(LoadType)
			{
				case E_LoadType.Local:

					LoadFromLocal(pAssetPath, pCallback);

					break;
				case E_LoadType.AssetBundle:

					KoAssetBundleLoader.Instance.LoadAsset(pBundleName, pAssetPath.ToLower(), pCallback);

					break;
			}
		}

		public List<T> LoadStaticDataAsList<T>(string path)
		{
			return LoadStaticDataAsJSON<List<T>>(path);
		}

        /// <summary>
        /// Deserializes text from the downloader or, when that is missing or empty, from Resources
        /// at "StaticData/" plus path. Any deserialization exception is logged, and default(T) is
        /// returned.
        /// </summary>
        public T LoadStaticDataAsJSON<T>(string path)
        {
            T output = default(T);

            string resultString = null;

            if (downloader != null)
            {
                resultString = downloader.GetFileText(path);
            }

            if (string.IsNullOrEmpty(resultString))
            {
                TextAsset textAsset = Resources.Load<TextAsset>("StaticData/" + path);

                if(textAsset != null)
                {
                    resultString = textAsset.text;
                }
            }

            try
            {
                output = KoNewtonsoft.Json.JsonConvert.DeserializeObject<T>(resultString);
            }
            catch(Exception ex)
            {
                KoLogger.LogError(string.Format("[KoAssetoader] Unable to deserialize static data \"{0}\".\nReason: {1}", path, ex.Message));
            }

            return output;
        }

        void LoadFromLocal<T>(string pAssetPath, System.Action<T, bool, AssetBundle, bool> pCallback) where T : UnityEngine.Object
        {
        }

        /// <summary>
        /// Loads every sprite under the Resources path and returns the first whose name matches, or
        /// null when none does.
        /// </summary>
        public static Sprite LoadSpriteFromAtlas(string atlasPath, string spriteName)
        {
            Sprite sprite = null;
            Sprite[] sprites = Resources.LoadAll<Sprite>(atlasPath);

            if (sprites != null)
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    if (sprites[i].name == spriteName)
                    {
                        sprite = sprites[i];
                        break;
                    }
                }
            }

            return sprite;
        }

        /// <summary>
        /// Zips inputDirectory recursively into outputZip, with filter limiting which files are
        /// included; any exception returns false instead of propagating.
        /// </summary>
        public static bool ZipDirectory(string inputDirectory, string outputZip, string filter = "")
        {
            bool succes = true;

            try
            {
                var fb = new FastZip();

                fb.CreateZip(outputZip, inputDirectory, true, filter);
            }
            catch
            {
                succes = false;
            }

            return succes;
        }

        /// <summary>
        /// Returns null when the file does not exist, whereas the byte overload always returns a
        /// list, possibly empty.
        /// </summary>
        public static List<KoZippedFile> UnzipFile(string filePath)
        {
            byte[] fileBuffer = null;
            List<KoZippedFile> list = null;

            if (File.Exists(filePath))
            {
                fileBuffer = File.ReadAllBytes(filePath);

                list = UnzipFile(fileBuffer);

                return list;
            }

            return list;
        }

        /// <summary>
        /// Reads entries in order, skipping directories, and copies each file's bytes in 4096-byte
        /// chunks. Its source field holds the bytes decoded as UTF-8, or null if decoding throws.
        /// </summary>
        public static List<KoZippedFile> UnzipFile(byte[] source)
        {
			List<KoZippedFile> list = new List<KoZippedFile>();

            using (ZipInputStream s = new ZipInputStream(new MemoryStream(source)))
            {
                ZipEntry theEntry;

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    if (theEntry.IsFile)
                    {
                        KoZippedFile file = new KoZippedFile();
                        file.name = theEntry.Name;
                        file.creationTime = theEntry.DateTime;
                        using (MemoryStream entryData = new MemoryStream())
                        {
                            byte[] buffer = new byte[4096];
                            int read = 0;

                            while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                entryData.Write(buffer, 0, read);
                            }

                            file.data = entryData.ToArray();
                        }

                        file.size = file.data.Length;

                        try
                        {
                            file.source = Encoding.UTF8.GetString(file.data);
                        }
                        catch
                        {
                            file.source = null;
                        }

                        list.Add(file);
                    }
                }

                s.Close();
            }

            return list;
        }
    }
}
