/*
 * Describes one tile: a named pattern, a variation and its art themes. Spawn builds a live copy of
 * the tile as a coroutine. It loads the pattern through the spawner if needed, builds the
 * variation's objects for the current difficulty, and mirrors them when inverted. It then
 * instantiates the art and places the track at the path's spawn transform. It waits until every
 * art callback has arrived, static batches the collected objects, shifts the world, and hands the
 * result to the path. _instantiatedArtLeft and _objectsToBatch carry state between the art
 * callbacks and the batching wait.
 */
using System.Collections;
using System.Collections.Generic;
using PrideLin;
using UnityEngine;

namespace EndlessEngine
{
    [System.Serializable]
    public class EsTile
    {
        [SerializeField] protected string _name = string.Empty;
        [SerializeField] protected int _variationIndex;
        [SerializeField] protected string _worldTheme;
        [SerializeField] protected string _obstacleTheme;
        [SerializeField] protected string _trackArt;

        /// <summary>
        /// Outstanding art callbacks; WaitForBatching polls it until it reaches zero.
        /// </summary>
        int _instantiatedArtLeft = 0;

        [SerializeField]
        protected Vector3 _archetypesOffset = Vector3.zero;

        /// <summary>
        /// Filled by EsTileSpawner.LoadPattern on the first spawn; the copy constructor leaves it
        /// and _track unset, so copies load their pattern again.
        /// </summary>
        protected EsPattern _pattern;
        protected EsTrack _track;

        protected List<GameObject> _objectsToBatch;

        public EsTile() : this(string.Empty)
        {
        }

        public EsTile(string pName)
        {
            _name = pName;
        }

        /// <summary>
        /// Copies only the serialized settings; a null original gives a tile with an empty name.
        /// </summary>
        public EsTile(EsTile pOriginal)
        {
            if (pOriginal == null)
            {
                return;
            }

            _name = pOriginal._name;
            _variationIndex = pOriginal._variationIndex;
            _worldTheme = pOriginal._worldTheme;
            _obstacleTheme = pOriginal._obstacleTheme;
            _trackArt = pOriginal._trackArt;
            _archetypesOffset = pOriginal._archetypesOffset;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public EsPattern Pattern
        {
            get
            {
                return _pattern;
            }
            set
            {
                _pattern = value;
            }
        }

        public int VariationIndex
        {
            get
            {
                return _variationIndex;
            }
            set
            {
                _variationIndex = value;
            }
        }

        public string WorldTheme
        {
            get
            {
                return _worldTheme;
            }
            set
            {
                _worldTheme = value;
            }
        }

        public string ObstacleTheme
        {
            get
            {
                return _obstacleTheme;
            }
            set
            {
                _obstacleTheme = value;
            }
        }

        public string TrackArt
        {
            get
            {
                return _trackArt;
            }
            set
            {
                _trackArt = value;
            }
        }

        public Vector3 ArchetypesOffset
        {
            get
            {
                return _archetypesOffset;
            }
            set
            {
                _archetypesOffset = value;
            }
        }

        public EsTrack Track
        {
            get
            {
                return _track;
            }
        }

        /// <summary>
        /// Mirrors the direct children across the local x axis; deeper objects move with their
        /// parents.
        /// </summary>
        void Invert(Transform pParent)
        {
            foreach (Transform iChildTransform in pParent)
            {
                Vector3 newPos = iChildTransform.localPosition;
                newPos.x *= -1;
                iChildTransform.localPosition = newPos;
            }
        }

        /// <summary>
        /// Variation children are kept when named "All" or when the name contains the difficulty
        /// digits. For example, at difficulty 1 a child named "1-2" is kept, and so is one named
        /// "10".
        /// </summary>
        public IEnumerator Spawn(EsTileSpawner pSpawner, EsTileSpawnRequest pRequest, bool pIsJunctionTile, bool pInvert, bool pInvertArtOnZ)
        {
            _objectsToBatch = new List<GameObject>();

            if (_pattern == null)
            {
                yield return pSpawner.StartCoroutine(pSpawner.LoadPattern(pIsJunctionTile, this, _name));
            }

            if (_pattern == null)
            {
                Debug.LogError("Pattern \"" +_name + "\" doesn't exist");
            }

            GameObject variation = _pattern.Variations[_variationIndex];

            GameObject variationGO = new GameObject(variation.name);
            variationGO.isStatic = true;

            if(_pattern.Track == null)
            {
                Debug.LogErrorFormat("You forgot to link the track to {0}", _pattern.gameObject.name);
            }

            // The track is a fresh instance per spawn, so _track always refers to the most
            // recently spawned copy.
            GameObject trackGO = GameObject.Instantiate(_pattern.Track.gameObject);
            trackGO.name = _name + " " + variation.name;
            trackGO.transform.localScale = Vector3.one;
            _track = trackGO.GetComponent<EsTrack>();

            int difficulty = EsLevelManager.Instance.Difficulty;
            string currentDifficulty = difficulty.ToString();

            foreach (Transform iChild in variation.transform)
            {
                GameObject childGO = iChild.gameObject;
                if(childGO.name == "All" || childGO.name.Contains(currentDifficulty))
                {
                    Transform difficultyTransform = GameObject.Instantiate(childGO).transform;

                    
                    difficultyTransform.SetParent(variationGO.transform);

                    if (pInvert)
                    {
                        Invert(difficultyTransform);

                        EsIFlippable[] flippables = difficultyTransform.GetComponentsInChildren<EsIFlippable>();
                        foreach(EsIFlippable iFlippable in flippables)
                        {
                            iFlippable.Flip();
                        }
                    }
                }
            }
            
            Transform variationTransform = variationGO.transform;
            variationTransform.SetParent(trackGO.transform);
            variationTransform.localPosition = Vector3.zero;

            Vector3 offset = _archetypesOffset;
            if (pInvert)
            {
                offset.x *= -1;
            }
            // The offset's x is mirrored along with the contents, so an inverted tile stays
            // symmetric about the track centre.
            variationTransform.Translate(offset);

            // The track art is placed relative to the end node of the middle spline
            // (GetSpline(0)).
            yield return pSpawner.StartCoroutine(InstantiateArt(trackGO, variationGO, pRequest.Environment, pInvertArtOnZ, _track.GetSpline(0).Nodes.Last().transform));

            EsPath path = pRequest.Path;
            Transform spawnTransform = path.SpawnTransform;
            trackGO.transform.position = spawnTransform.position;
            trackGO.transform.rotation = spawnTransform.rotation;

            // The end node of the middle spline marks where the next tile begins.
            Transform newSpawnTransform = _track.GetSpline(0).Nodes.Last().transform;
            EsInstantiatedTile instantiatedTile = new EsInstantiatedTile(trackGO, _track, _worldTheme);
            instantiatedTile.TileGO.transform.SetParent(pRequest.TilesParent);

            yield return pSpawner.StartCoroutine(WaitForBatching(pRequest.TilesParent.gameObject));
            // The world is shifted back by the end node's local offset before the path records
            // that node as its new spawn point.
            EsLevelManager.Instance.TranslateWorld(-newSpawnTransform.localPosition);
            path.OnTileInstantiated(instantiatedTile, newSpawnTransform);
        }

        /// <summary>
        /// The counter starts at obstacle art count plus one for the track art, and every callback
        /// decrements it. Obstacle art is spread across frames: once a frame's worth of real time
        /// has passed since the previous item, the loop yields.
        /// </summary>
        IEnumerator InstantiateArt(GameObject pTrackGO, GameObject pVariationGO, string pEnvironment, bool pInvertArt, Transform overridePos = null)
        {
            float time = Time.realtimeSinceStartup;
            float previousTime = time;

            EsArt trackArt = pTrackGO.GetComponent<EsArt>();
            EsArt[] obstacleArts = pVariationGO.GetComponentsInChildren<EsArt>();

            _instantiatedArtLeft = obstacleArts.Length + 1;

            // Kept inactive until EsPath.OnTileInstantiated links and shows the tile.
            pTrackGO.SetActive(false);
            trackArt.InstantiateArt(_trackArt, pEnvironment, _worldTheme, E_ArtType.Track, OnArtInstantiated, pInvertArt, overridePos);

            for (int i = 0; i < obstacleArts.Length; i++)
            {
                time = Time.realtimeSinceStartup;
                if (time - previousTime >= Time.deltaTime)
                {
                    yield return null;
                }

                obstacleArts[i].InstantiateArt(pEnvironment, _obstacleTheme, E_ArtType.Archetype, OnArtInstantiated, false, null);
                previousTime = time;
            }
        }

        /// <summary>
        /// Art that creates more art adds its own count and routes its callbacks back here, so
        /// nested art is waited for as well.
        /// </summary>
        void OnArtInstantiated(GameObject pArtGO)
        {
            _instantiatedArtLeft--;
            EsBatcher batcher = pArtGO.GetComponent<EsBatcher>();
            if (batcher != null)
            {
                _objectsToBatch.AddRange(batcher.ObjectsToBatch);
            }

            EsIArtCreator artCreator = pArtGO.GetComponent<EsIArtCreator>();
            if (artCreator != null)
            {
                _instantiatedArtLeft += artCreator.ArtCount;
                artCreator.OnArtCreated += OnArtInstantiated;
                artCreator.InstantiateArt();
            }
        }

        IEnumerator WaitForBatching(GameObject pParent)
        {
            while (_instantiatedArtLeft > 0)
            {
                yield return null;
            }

            Batch(pParent);
        }

        /// <summary>
        /// Notifies the spawner only after batching, so InstantiatedTileCount counts fully finished
        /// tiles.
        /// </summary>
        void Batch(GameObject pParent)
        {
            StaticBatchingUtility.Combine(_objectsToBatch.ToArray(), pParent);
            _objectsToBatch.Clear();

            EsTileSpawner.Instance.OnTileInstantiated();
        }
    }
}
