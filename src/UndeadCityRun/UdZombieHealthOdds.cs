/*
 * Picks a zombie health from four weights, where weight index i yields health i + 1. UpdateList
 * pads the list with zeros or trims it to exactly four entries. Pick sums the weights, draws r
 * from 1 to the total, and returns the first index whose running sum reaches r, plus one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UndeadCityRun
{
    [System.Serializable]
    public class UdZombieHealthOdds
    {
        [SerializeField]
        private List<int> _healthOdds = new List<int>();

        public List<int> HealthOdds => _healthOdds;

        public void UpdateList()
        {
            int remain = 4 - _healthOdds.Count;
            if (remain > 0)
            {
                for (int i = 0; i < remain; i++)
                {
                    _healthOdds.Add(0);
                }
            }
            else if (remain < 0)
            {
                _healthOdds.RemoveRange(4, -remain);
            }
        }

        /// <summary>
        /// Pick a random odd and return its index plus one
        /// </summary>
        public int Pick()
        {
            int total = 0;
            for (int i = 0; i < _healthOdds.Count; i++)
            {
                total += _healthOdds[i];
            }

            // Example: weights 5, 3, 2, 0 give r from 1 to 10. Values 1–5 return 1, 6–8 return 2,
            // and 9–10 return 3.
            int r = Random.Range(0, total) + 1;

            total = 0;
            for (int i = 0; i < _healthOdds.Count; i++)
            {
                total += _healthOdds[i];
                if (r <= total)
                {
                    return i + 1;
                }
            }

            // Reached when every weight is zero: Random.Range(0, 0) returns 0, so r is 1 and no
            // running sum reaches it.
            return -1;
        }
    }
}
