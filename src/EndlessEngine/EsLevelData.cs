/*
 * Asset holding a level's zone list, start index, starting tile count and environment name, with
 * CopyValues to duplicate one level asset into another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
    public class EsLevelData : ScriptableObject
    {

        [SerializeField]
        private List<EsZone> _zones = new List<EsZone>();
        [SerializeField]
        private int _startIndex;
        [SerializeField]
        private int _startTileCount = 5;
        [SerializeField]
        private string _environment = string.Empty;

        public List<EsZone> Zones
        {
            get { return _zones; }
            // Replaces the list reference itself, so the caller's list is shared, not copied.
            set
            {
                _zones = value;
            }
        }
        public int StartIndex
        {
            get { return _startIndex; }
            set
            {
                _startIndex = value;
            }
        }
        public int StartTileCount
        {
            get { return _startTileCount; }
            set
            {
                _startTileCount = value;
            }
        }

        public string Environment
        {
            get { return _environment; }
            set
            {
                _environment = value;
            }
        }

        /// <summary>
        /// Builds a fresh list holding a new EsZone made from each original zone, so adding or
        /// removing zones on the copy leaves the original list untouched. The other three values
        /// are copied directly.
        /// </summary>
        public void CopyValues(EsLevelData pOriginal)
        {
            _zones = new List<EsZone>();
            foreach (var zone in pOriginal.Zones)
            {
                _zones.Add(new EsZone(zone));
            }

            _startIndex = pOriginal._startIndex;
            _startTileCount = pOriginal._startTileCount;
            _environment = pOriginal._environment;
        }
    }
}
