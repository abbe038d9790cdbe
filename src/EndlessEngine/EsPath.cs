/*
 * Tracks one chain of spawned tiles through a sequence of zones, and splits into sub paths at
 * junction tiles. NextTile queues a request on the tile spawner, which calls NextZone to choose
 * the zone that supplies the tile. The finished tile comes back through OnTileInstantiated, which
 * links its splines to the previous tile or to a junction out node. The live tile list is kept
 * oldest first and is mirrored into every sub path whenever a tile is added or removed.
 * Destruction of removed tiles is deferred through a queue, so a tile's objects outlive its
 * removal by TileDestroyCount calls.
 */
using System;
using System.Collections.Generic;
using PrideLin;
using UnityEngine;

namespace EndlessEngine
{
    public class EsPath
    {
        [NonSerialized]
        private List<EsInstantiatedTile> _instantiatedTiles = new List<EsInstantiatedTile>();

        [NonSerialized]
        private int _currentZoneIndex;

        [NonSerialized]
        private Transform _spawnTransform;

        /// <summary>
        /// Tiles already taken off the live list but not yet destroyed, oldest first.
        /// </summary>
        [NonSerialized]
        private List<EsInstantiatedTile> _tilesToRemoveQueue = new List<EsInstantiatedTile>();

        [NonSerialized]
        private EsInstantiatedTile _tileToRemove = null;

        /// <summary>
        /// Set only on a sub path until its first tile arrives; while set, that tile is linked from
        /// this junction out node instead of from the previous tile.
        /// </summary>
        [NonSerialized]
        private EsSplineOutNode _outNode = null;

        /// <summary>
        /// Non-empty once a junction zone is done; from then on NextZone forwards tile requests to
        /// these paths.
        /// </summary>
        [NonSerialized]
        List<EsPath> _subPaths = new List<EsPath>();

        /// <summary>
        /// Position of this path among its parent's sub paths; 0 for a root path and for the first
        /// sub path, which PickZone passes on as the first-path flag.
        /// </summary>
        [NonSerialized]
        int _pathIndex;

        [NonSerialized]
        List<EsZone> _zones = new List<EsZone>();

        /// <summary>
        /// How many removed tiles DestroyTile keeps alive before destroying the oldest one.
        /// </summary>
        [NonSerialized]
        int _tileDestroyCount = 1;

        [NonSerialized]
        EsIZonePicker _zonePicker;

        /// <summary>
        /// Root path: the list is copied, but the zone objects in it are still shared with the
        /// caller, and the start zone rolls its mirroring at once.
        /// </summary>
        public EsPath(List<EsZone> pZones, int pStartIndex, Transform pSpawnTransform, EsIZonePicker pZonePicker)
        {
            _zones = new List<EsZone>(pZones);
            _currentZoneIndex = pStartIndex;
            _spawnTransform = pSpawnTransform;

            _zones[_currentZoneIndex].OnPickZone();
            _zonePicker = pZonePicker;
        }

        /// <summary>
        /// Sub path created at a junction: it starts from a copy of the original's tile list, so
        /// the tiles before the junction are shared. It deep copies the zones so its tile progress
        /// is independent, and it spawns from the out node's transform. The picker must be assigned
        /// before PickZone runs, because EsZone.PickZone calls back into this path's PickZone.
        /// </summary>
        public EsPath(int pPathIndex, EsPath pOriginal, EsSplineOutNode pOutNode, EsZone pZone, EsNextZone pNextZone)
        {
            _pathIndex = pPathIndex;
            _instantiatedTiles = new List<EsInstantiatedTile>(pOriginal._instantiatedTiles);
            _tileToRemove = null;

            _zones = new List<EsZone>();
            foreach(EsZone iZone in pOriginal._zones)
            {
                _zones.Add(new EsZone(iZone));
            }

            _subPaths = new List<EsPath>();

            _outNode = pOutNode;
            _spawnTransform = _outNode.transform;

            // Lets the out node find the path it leads into.
            _outNode.Path = this;
            if (pOriginal._zonePicker != null)
            {
                _zonePicker = pOriginal._zonePicker.CreateNewPicker();
                _zonePicker.Start();
            }

            _currentZoneIndex = pZone.PickZone(this, pNextZone);
        }

        public int PathIndex
        {
            get
            {
                return _pathIndex;
            }
        }

        public Transform SpawnTransform
        {
            get
            {
                return _spawnTransform;
            }
        }     

        public EsTrack CurrentTrack
        {
            get
            {
                return _instantiatedTiles[0].Track;
            }
        }

        public EsTrack LastTrack
        {
            get
            {
                return _instantiatedTiles[_instantiatedTiles.Count - 1].Track;
            }
        }

        public List<EsPath> SubPaths
        {
            get
            {
                return _subPaths;
            }
            set
            {
                _subPaths = value;
            }
        }

        /// <summary>
        /// Write-only; the value is pushed down to every sub path so the whole tree keeps the same
        /// deferral depth.
        /// </summary>
        public int TileDestroyCount {
            set
            {
                _tileDestroyCount = value;
                for(int i=0; i < _subPaths.Count; i++)
                {
                    _subPaths[i].TileDestroyCount = _tileDestroyCount;
                }
            }
        }

        public int TilesCount
        {
            get
            {
                return _instantiatedTiles.Count;
            }
        }

        public EsTile CurrentTile
        {
            get
            {
                return _zones[_currentZoneIndex].CurrentTile;
            }
        }

        public EsIZonePicker ZonePicker
        {
            get
            {
                return _zonePicker;
            }

            set
            {
                _zonePicker = value;
            }
        }

        public EsInstantiatedTile GetTile(int pIndex) { return _instantiatedTiles[pIndex]; }

        public void NextTile(Transform pTilesParent, string pEnvironment)
        {
            EsTileSpawner.Instance.SpawnTile(this, pTilesParent, pEnvironment);
        }

        /// <summary>
        /// When sub paths exist, the request is forwarded to each of them and null is returned, so
        /// the spawner spawns nothing for this path. A null zone, or a zone with no tiles and no
        /// junction, makes the call try again. After a junction zone ends, NO_ZONE gives null, and
        /// the retry then takes the sub path branch.
        /// </summary>
        public EsZone NextZone(Transform pTilesParent, string pEnvironment)
        {
            if (_subPaths.Count > 0)
            {
                foreach (EsPath iPath in _subPaths)
                {
                    iPath.NextTile(pTilesParent, pEnvironment);
                }
                return null;
            }
            EsZone zone = NextZone();

            if (zone == null || zone.Tiles.Count == 0 && !zone.HasJunctionTile)
            {
                return NextZone(pTilesParent, pEnvironment);
            }
            zone.OnPickZone();
            return zone;
        }

        /// <summary>
        /// Moves to a new zone only once the current one has spawned all its tiles; otherwise the
        /// same zone keeps supplying tiles.
        /// </summary>
        EsZone NextZone()
        {
            EsZone currentZone = _zones[_currentZoneIndex];
            if (currentZone.IsDone)
            {
                _currentZoneIndex = currentZone.NextZone(this);
            }

            return _currentZoneIndex == EsUtils.NO_ZONE ? null : _zones[_currentZoneIndex];
        }

        /// <summary>
        /// Called by EsTile.Spawn after the tile is placed and batched; the new spawn transform
        /// becomes the point where the next tile is positioned.
        /// </summary>
        public void OnTileInstantiated(EsInstantiatedTile pInstantiatedTile, Transform pSpawnTransform)
        {
            _spawnTransform = pSpawnTransform;
            EsInstantiatedTile lastTile = _instantiatedTiles.Last();

            if (_outNode != null)
            {
                JoinJunctionTiles(_outNode, pInstantiatedTile);
                // Cleared so later tiles on this sub path chain from the previous tile.
                _outNode = null;
            }
            else
            {
                JoinTiles(lastTile, pInstantiatedTile);
            }

            AddInstanciatedTile(pInstantiatedTile);

            // EsTile deactivated the track while its art was built, so the tile is shown only once
            // it is linked.
            pInstantiatedTile.TileGO.SetActive(true);
        }

        void AddInstanciatedTile(EsInstantiatedTile pInstantiatedTile)
        {
            _instantiatedTiles.Add(pInstantiatedTile);

            foreach(EsPath iPath in _subPaths)
            {
                iPath.AddInstanciatedTile(pInstantiatedTile);
            }
        }

        /// <summary>
        /// Links each lane's last node to the same signed lane of the next tile, centre matched to
        /// centre. For example, a 5-spline tile (lanes -2..2) followed by a 3-spline tile (lanes
        /// -1..1) links lanes -1, 0 and 1 only, and the two outer lanes of the first tile get no
        /// NextNode.
        /// </summary>
        void JoinTiles(EsInstantiatedTile pStartTile, EsInstantiatedTile pEndTile)
        {
            if (pStartTile == null)
            {
                return;
            }
            List<EsSpline> precedentSplines = pStartTile.Track.Splines;
            List<EsSpline> splines = pEndTile.Track.Splines;

            int precedentMaxIndex = precedentSplines.Count / 2;
            int maxIndex = splines.Count / 2;
            for (int i = -precedentMaxIndex; i <= precedentMaxIndex; i++)
            {
                if (i < -maxIndex || i > maxIndex)
                {
                    continue;
                }
                EsSplineNode end = precedentSplines[i + precedentMaxIndex].Nodes.Last();
                EsSplineNode start = splines[i + maxIndex].Nodes[0];
                end.NextNode = start;
            }
        }

        /// <summary>
        /// A junction out node always continues into the middle spline of the first tile after it.
        /// </summary>
        void JoinJunctionTiles(EsSplineOutNode pOutNode, EsInstantiatedTile pEndTile)
        {
            List<EsSpline> splines = pEndTile.Track.Splines;
            int maxIndex = splines.Count / 2;

            EsSplineNode start = splines[maxIndex].Nodes[0];
            pOutNode.NextNode = start;
        }

        /// <summary>
        /// Returns the signed lane of a spline as measured on the oldest live tile's track.
        /// </summary>
        public int GetNextSplineIndex(EsSpline pSpline)
        {
            EsInstantiatedTile tile = _instantiatedTiles[0];
            int index = tile.Track.GetSplineIndex(pSpline.transform);
            return index;
        }

        /// <summary>
        /// Takes the oldest tile off the live list but only queues it. With TileDestroyCount 1, the
        /// first call queues A; the second call destroys A and queues B, so each tile's objects
        /// survive one extra call.
        /// </summary>
        public void DestroyTile()
        {
            EsInstantiatedTile tileToRemove = _instantiatedTiles[0];

            // Destroy the oldest tile
            if (_tilesToRemoveQueue.Count >= _tileDestroyCount)
            {
                EsInstantiatedTile oldTile = _tilesToRemoveQueue[0];
                _tilesToRemoveQueue.Remove(oldTile);
                DestroyTile(oldTile.TileGO);
            }

            _tilesToRemoveQueue.Add(tileToRemove);
            RemoveInstantiatedTile();            
        }

        void RemoveInstantiatedTile()
        {
            _instantiatedTiles.RemoveAt(0);

            foreach(EsPath iPath in _subPaths)
            {
                iPath.RemoveInstantiatedTile();
            }
        }

        /// <summary>
        /// Static batching creates meshes named "Combined Mesh" that destroying the GameObject does
        /// not free, so they are destroyed explicitly first.
        /// </summary>
        void DestroyTile(GameObject pTileGO)
        {
            MeshFilter[] meshFilters = pTileGO.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < meshFilters.Length; i++)
            {
                if (meshFilters[i].sharedMesh != null && meshFilters[i].sharedMesh.name.Contains("Combined Mesh"))
                {
                    GameObject.DestroyImmediate(meshFilters[i].sharedMesh, false);
                }
            }
            GameObject.Destroy(pTileGO);
        }

        /// <summary>
        /// Called on the parent path with the sub path that was taken. Every other sub path
        /// destroys its tiles, except the entry at this path's last index, which is only dropped
        /// from its list. The pending tiles of this path are then destroyed, and its picker is
        /// stopped.
        /// </summary>
        public void SwitchPath(EsPath pNewPath)
        {
            Debug.Log("SWITCH PATH");
            int newPathIndex = pNewPath._pathIndex;

            for(int i = 0; i < _subPaths.Count; i++)
            {
                if (i == newPathIndex)
                {
                    continue;
                }
                EsPath iPath = _subPaths[i];
                iPath.DestroyAllTiles(_instantiatedTiles.Count -1);
            }

            if(_tileToRemove != null)
            {
                DestroyTile(_tileToRemove.TileGO);
            }

            while(_tilesToRemoveQueue.Count > 0)
            {
                EsInstantiatedTile iTile = _tilesToRemoveQueue[0];
                _tilesToRemoveQueue.RemoveAt(0);
                DestroyTile(iTile.TileGO);
            }

            StopZonePicker();
        }

        /// <summary>
        /// Destroys live and queued tiles of this path and of every sub path, but leaves the zone
        /// picker running.
        /// </summary>
        public void ClearTiles()
        {
            while (_instantiatedTiles.Count > 0)
            {
                EsInstantiatedTile iTile = _instantiatedTiles[0];
                _instantiatedTiles.RemoveAt(0);
                DestroyTile(iTile.TileGO);
            }

            while (_tilesToRemoveQueue.Count > 0)
            {
                EsInstantiatedTile iTile = _tilesToRemoveQueue[0];
                _tilesToRemoveQueue.RemoveAt(0);
                DestroyTile(iTile.TileGO);
            }

            if (_subPaths.Count > 0)
            {
                Debug.LogError("Clearing " + _subPaths.Count + " subPaths");
                foreach (EsPath iPath in _subPaths)
                {
                    iPath.ClearTiles();
                }
            }
        }

        /// <summary>
        /// The entry at pTileIndexToKeep is removed from the list without destroying its
        /// GameObject; an index of -1 or one outside the list keeps nothing. Sub paths always
        /// destroy everything.
        /// </summary>
        public void DestroyAllTiles(int pTileIndexToKeep = -1)
        {
            if (_tileToRemove != null)
            {
                DestroyTile(_tileToRemove.TileGO);
            }

            if(pTileIndexToKeep >= 0 && pTileIndexToKeep < _instantiatedTiles.Count)
            {
                _instantiatedTiles.RemoveAt(pTileIndexToKeep);
            }

            while (_instantiatedTiles.Count > 0)
            {
                EsInstantiatedTile iTile = _instantiatedTiles[0];
                _instantiatedTiles.RemoveAt(0);
                DestroyTile(iTile.TileGO);
            }

            if (_subPaths.Count > 0)
            {
                foreach(EsPath iPath in _subPaths)
                {
                    iPath.DestroyAllTiles(-1);
                }
            }

            StopZonePicker();
        }

        public void StartZonePicker()
        {
            if (_zonePicker != null)
            {
                _zonePicker.Start();
            }
        }

        /// <summary>
        /// Nulled after stopping, so later PickZone calls return NO_ZONE and zone choice falls back
        /// to the random playlist.
        /// </summary>
        public void StopZonePicker()
        {
            if(_zonePicker != null)
            {
                _zonePicker.Stop();
                _zonePicker = null;
            }
        }

        public int PickZone(bool pIsFirstPath)
        {            
            if(_zonePicker != null)
            {
                return _zonePicker.PickZone(pIsFirstPath);
            }
            return EsUtils.NO_ZONE;
        }
    }
}
