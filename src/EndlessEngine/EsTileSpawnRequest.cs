/*
 * Bundles the path, tiles parent and environment for one queued spawn; the spawner sets Zone once
 * the path has chosen it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EndlessEngine
{
    public class EsTileSpawnRequest
    {
        EsPath _path;
        EsZone _zone;
        Transform _tilesParent;
        string _environment;        

        public EsTileSpawnRequest(EsPath pPath, Transform pTilesParent, string pEnvionment)
        {
            _path = pPath;
            _tilesParent = pTilesParent;
            _environment = pEnvionment;
        }

        public EsPath Path
        {
            get
            {
                return _path;
            }
        }

        public Transform TilesParent
        {
            get
            {
                return _tilesParent;
            }
        }


        public string Environment
        {
            get
            {
                return _environment;
            }
        }

        public EsZone Zone {
            get
            {
                return _zone;
            }
            set
            {
                _zone = value;
            }
        }
    }
}
