/*
 * Describes a platform grid by cell size and cell count, holds its track and variation objects,
 * and derives lane width, length and border from that grid.
 */
namespace EndlessEngine
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Pattern is a collection of meshes that can be used by a platform, to generate variations of the same platform
    /// </summary>
    public class EsPattern : MonoBehaviour
    {
        public static readonly Vector2 DEFAULT_CELL_SIZE = new Vector2(1.0f, 1.0f);
        /// <summary>
        /// Three cells across and a hundred along; with the default 1-unit cells this covers 3 by
        /// 100 units.
        /// </summary>
        public static readonly Vector2 DEFAULT_CELL_COUNT = new Vector2(3.0f, 100.0f);

        public Vector2 CellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; }
        }

        public Vector2 CellCount
        {
            get { return _cellCount; }
            set { _cellCount = value; }
        }

        public EsTrack Track
        {
            get { return _track; }
            set { _track = value; }
        }

        public List<GameObject> Variations
        {
            // Returned by reference with no setter, so callers edit the serialized list in place.
            get { return _variations; }
        }

        public float LaneWith
        {
            get { return _cellSize.x * _cellCount.x; }
        }

        public float LaneLength
        {
            get { return _cellSize.y * _cellCount.y; }
        }

        /// <summary>
        /// Distance from the grid centre to the centre of the outermost column. Three columns of
        /// width 1 give (1.5 - 0.5) * 1 = 1, and five columns give 2.
        /// </summary>
        public float Border
        {
            get { return ((_cellCount.x / 2.0f) - .5f) * _cellSize.x; }
        }

        [SerializeField]
        private EsTrack _track;
        [SerializeField]
        private Vector2 _cellSize = DEFAULT_CELL_SIZE;
        [SerializeField]
        private Vector2 _cellCount = DEFAULT_CELL_COUNT;
        [SerializeField]
        private List<GameObject> _variations = new List<GameObject>();
    }
}
