/*
 * Serialises tile spawning: requests are queued, and only one spawn coroutine runs at a time. When
 * a coroutine finishes, it dequeues its request and starts the one at the head. Loaded patterns
 * are cached by name, and concurrent loads of the same name wait on one shared load.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PrideLin;

namespace EndlessEngine
{
    public class EsTileSpawner : KoSingletonComponent<EsTileSpawner>
    {
        int _instantiatedTileCount;

        Queue<EsTileSpawnRequest> _tileRequests = new Queue<EsTileSpawnRequest>();
        Dictionary<string, EsPattern> _loadedPatterns = new Dictionary<string, EsPattern>();

        public int InstantiatedTileCount
        {
            get
            {
                return _instantiatedTileCount;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _instantiatedTileCount = 0;
        }
        /// <summary>
        /// A new request starts work only when the queue was empty; otherwise it waits for the
        /// running coroutine to reach it.
        /// </summary>
        public void SpawnTile(EsPath pPath, Transform pParent, string pEnvironment)
        {
            EsTileSpawnRequest request = new EsTileSpawnRequest(pPath, pParent, pEnvironment);
            _tileRequests.Enqueue(request);
            if (_tileRequests.Count > 1)
            {
                return;
            }
            StartCoroutine(SpawnTile(request));
        }

        IEnumerator SpawnTile(EsTileSpawnRequest pRequest)
        {
            EsZone nextZone = pRequest.Path.NextZone(pRequest.TilesParent, pRequest.Environment);

            if (nextZone != null)
            {
                pRequest.Zone = nextZone;
                yield return StartCoroutine(pRequest.Zone.SpawnTile(this, pRequest));
            }

            // The finished request is still at the head, so Dequeue removes exactly it.
            _tileRequests.Dequeue();
            if (_tileRequests.Count > 0)
            {
                StartCoroutine(SpawnTile(_tileRequests.Peek()));
            }
        }

        /// <summary>
        /// A null entry marks a load in progress, and every caller for that name waits each frame
        /// until it is filled. The first caller adds the null marker, starts the asset load and
        /// then waits through the same recursive call.
        /// </summary>
        public IEnumerator LoadPattern(bool pIsJunctionTile, EsTile pTile, string pName)
        {
            if (_loadedPatterns.ContainsKey(pName))
            {
                EsPattern pattern = null;
                while((pattern =_loadedPatterns[pName]) == null)
                {
                    yield return null;
                }
                pTile.Pattern = pattern;
            }
            else
            {
                _loadedPatterns.Add(pName, null);
                string path = pIsJunctionTile ? "Assets/Data/Junction Patterns" : "Assets/Data/Patterns";
                KoAssetLoader.Instance.LoadAsset<GameObject>("data", path + "/" + pName + ".prefab", OnPatternLoaded);
                yield return StartCoroutine(LoadPattern(pIsJunctionTile, pTile, pName));
            }
        }

        /// <summary>
        /// The cache key is the pattern's own name, so the waiting loop ends only when it equals
        /// the requested name.
        /// </summary>
        void OnPatternLoaded(GameObject pPatternGO, bool pIsNewAsset, AssetBundle pAssetBundle, bool pIsNewBundle)
        {
            EsPattern pattern = pPatternGO.GetComponent<EsPattern>();
            _loadedPatterns[pattern.name] = pattern;
        }

        public void OnTileInstantiated()
        {
            _instantiatedTileCount++;
        }

        /// <summary>
        /// Drops every queued request and cached pattern and stops all running spawn and load
        /// coroutines.
        /// </summary>
        public void Stop()
        {
            StopAllCoroutines();
            _instantiatedTileCount = 0;
            _tileRequests = new Queue<EsTileSpawnRequest>();
            _loadedPatterns = new Dictionary<string, EsPattern>();
        }
    }
}
