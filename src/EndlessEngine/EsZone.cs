/*
 * Describes a zone: an ordered tile list, optionally followed by a junction tile, plus its allowed
 * successors and difficulty levels. _currentTileIndex counts the tiles spawned; IsDone and
 * CurrentTile read it, and SpawnTile advances it. When a path finishes a zone, NextZone either
 * picks a successor index or, at a junction, builds one sub path per out node. OnPickZone decides
 * once per pick whether the zone's tiles are mirrored.
 */
using PrideLin;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
    [System.Serializable]
    public class EsZone
    {
        [SerializeField] private string _name = string.Empty;
        [SerializeField] private List<EsTile> _tiles = new List<EsTile>();
        [SerializeField] private EsNextZone _nextZones = new EsNextZone();
        [SerializeField] protected EsJunctionTile _junctionTile;
        [SerializeField] private bool[] _difficultyLevels = new bool[0];
        [SerializeField] private bool _canBeInverted = true;
        [SerializeField] private bool _invertArtOnZ;

        bool _invert;

        public void ResetProgress()
        {
            _currentTileIndex = 0;
        }

        /// <summary>
        /// Progress is reset first so the zone restarts if it is picked again. At a junction, out
        /// node i pairs with the junction tile's NextZones[i]. NO_ZONE is returned, which makes
        /// EsPath.NextZone forward later requests to the new sub paths.
        /// </summary>
        public int NextZone(EsPath pPath)
        {
            ResetProgress();

            if (HasJunctionTile)
            {
                EsJunctionTrack track = _junctionTile.Track as EsJunctionTrack;
                List<EsPath> subpaths = new List<EsPath>();
                List<EsSplineOutNode> outNodes = track.OutNodes;
                for (int i = 0; i < outNodes.Count; i++)
                {
                    EsSplineOutNode iOutNode = outNodes[i];
                    EsNextZone subNextZone = _junctionTile.NextZones[i];
                    subpaths.Add(new EsPath(i, pPath, iOutNode, this, subNextZone));
                }

                pPath.SubPaths = new List<EsPath>(subpaths);

                pPath.StopZonePicker();
                return EsUtils.NO_ZONE;                
            }
            else
            {
                return PickZone(pPath, _nextZones);
            }
        }

        /// <summary>
        /// A picker result above zero is used as is. Otherwise successors allowed at the current
        /// difficulty are taken, narrowed to those still in the level's random playlist. If none
        /// remain there, all allowed successors are used, and the playlist draws from that set.
        /// </summary>
        public int PickZone(EsPath pPath, EsNextZone pNextZone)
        {
            EsLevelManager levelManager = EsLevelManager.Instance;
            int i = pPath.PickZone(pPath.PathIndex == 0);
            if (i > 0)
            {
                return i;
            }

            List<int> reachableZones = GetReachableZones(pNextZone.NextZones);
            if (reachableZones.Count == 0)
            {
                Debug.LogError("No Reachable zones for " + _name);
            }
            KoPlaylistedRandomNumber playlist = levelManager.RandomZones;

            List<int> randomPick = new List<int>();
            foreach (int ireachableZone in reachableZones)
            {
                if (playlist.Contains(ireachableZone))
                {
                    randomPick.Add(ireachableZone);
                }
            }


            if (randomPick.Count == 0)
            {
                randomPick = new List<int>(reachableZones);
            }
            
            i = playlist.Next(randomPick);
            return i;
        }

        /// <summary>
        /// Indexes refer to the level manager's zone list, not to a path's copied zones.
        /// </summary>
        public List<int> GetReachableZones(List<int> pNextZones)
        {
            List<int> reachableZones = new List<int>();
            EsLevelManager levelManager = EsLevelManager.Instance;
            List<EsZone> zones = levelManager.Zones;
            int difficulty = levelManager.Difficulty;

            foreach (int inextZone in pNextZones)
            {
                if (zones[inextZone].IsReachable(difficulty))
                {
                    reachableZones.Add(inextZone);
                }
            }

            return reachableZones;
        }

        public bool IsReachable(int pDifficulty)
        {
            if (pDifficulty >= _difficultyLevels.Length)
            {
                Debug.LogError("You must set the difficulty levels of zone " + _name);
            }

            return _difficultyLevels[pDifficulty];
        }

        public EsZone() : this(string.Empty)
        {
        }

        public EsZone(string pName)
        {
            _name = pName;
        }

        /// <summary>
        /// Deep copy for sub paths: tiles and the junction tile are copied, and progress and
        /// mirroring are left at their defaults.
        /// </summary>
        public EsZone(EsZone pOriginal)
        {
            _name = pOriginal._name;
            _nextZones = new EsNextZone(pOriginal._nextZones);
            _tiles = new List<EsTile>();
            foreach(EsTile iTile in pOriginal._tiles)
            {
                _tiles.Add(new EsTile(iTile));
            }

            if(pOriginal._junctionTile != null)
            {
                _junctionTile = new EsJunctionTile(pOriginal._junctionTile); 
            }

            _difficultyLevels = new bool[pOriginal._difficultyLevels.Length];
            pOriginal._difficultyLevels.CopyTo(_difficultyLevels, 0);
            _canBeInverted = pOriginal._canBeInverted;
            _invertArtOnZ = pOriginal._invertArtOnZ;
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

        public List<EsTile> Tiles
        {
            get
            {
                return _tiles;
            }
            set
            {
                _tiles = value;
            }
        }

        public EsJunctionTile JunctionTile
        {
            get
            {
                return _junctionTile;
            }
            // A zone with a junction takes its successors from the junction's own NextZones, so
            // the zone's list is emptied.
            set
            {
                _junctionTile = value;
                _nextZones = new EsNextZone();
            }
        }

        public EsNextZone NextZones
        {
            get
            {
                return _nextZones;
            }
        }

        public bool IsDone
        {
            get
            {
                // Counts the junction as one extra tile: 3 tiles plus a junction are done after 4
                // spawns.
                return _currentTileIndex >= _tiles.Count + (HasJunctionTile ? 1 : 0);
            }
        }

        public EsTile CurrentTile
        {
            get
            {
                // Once the tile list is exhausted this returns the junction tile, which may be
                // null.
                return _currentTileIndex < _tiles.Count ? _tiles[_currentTileIndex] : _junctionTile;
            }
        }

        public bool HasJunctionTile
        {
            get
            {
                // A junction tile object with an empty name counts as none.
                return _junctionTile != null && !string.IsNullOrEmpty(_junctionTile.Name);
            }
        }

        public bool[] DifficultyLevels
        {
            get
            {
                return _difficultyLevels;
            }
            set
            {
                _difficultyLevels = value;
            }
        }

        public bool CanBeInverted
        {
            get
            {
                return _canBeInverted;
            }
            set
            {
                _canBeInverted = value;
            }
        }

        public bool InvertArtOnZ
        {
            get { return _invertArtOnZ; }
            set { _invertArtOnZ = value; }
        }

        int _currentTileIndex;

        /// <summary>
        /// Mirroring is decided once per pick, with even odds, and applies to every tile of the
        /// zone until the next pick.
        /// </summary>
        public void OnPickZone()
        {
            _invert = false;
            if (_canBeInverted)
            {
                _invert = Random.Range(0, 2) == 0;
            }
        }

        public IEnumerator SpawnTile(EsTileSpawner pSpawner, EsTileSpawnRequest pRequest)
        {
            EsTile currentTile = null;
            bool isJunctionTile = false;
            if (_currentTileIndex < _tiles.Count)
            {
                currentTile = _tiles[_currentTileIndex];
            }
            else
            {
                isJunctionTile = true;
                currentTile = _junctionTile;
            }

            // The index advances only after the spawn coroutine completes, so CurrentTile still
            // reports the tile being built.
            yield return pSpawner.StartCoroutine(currentTile.Spawn(pSpawner, pRequest, isJunctionTile, _invert, _invertArtOnZ));
            _currentTileIndex++;
        }
    }
}
