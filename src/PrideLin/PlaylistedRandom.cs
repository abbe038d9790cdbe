/*
 * Draws items at random with no repeats until a round has used every item, then refills from the
 * full list. _fullList keeps every item and _playList keeps what is still undrawn; Next removes
 * each pick and calls Reset once the playlist is empty. Reset keeps the previous pick out of the
 * first draw of the new round, so with two or more items none comes twice in a row across rounds.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace PrideLin
{
    public class KoPlaylistedRandomEnum<E> : KoPlaylistedRandomList<E>
    {
        public KoPlaylistedRandomEnum()
        {
            Array enumValues = Enum.GetValues(typeof (E));

            foreach (E value in enumValues)
            {
                _fullList.Add(value);
            }

            // The base constructor runs first and leaves the playlist empty, so it is rebuilt here
            // from the filled full list.
            _playList = new List<E>(_fullList);
        }
    }

    public class KoPlaylistedRandomList<T>
    {
        protected T _lastPicked = default(T);
        protected List<T> _fullList = new List<T>();
        protected List<T> _playList = new List<T>();

        public KoPlaylistedRandomList()
        {
            _fullList = new List<T>();
            _playList = new List<T>();
        }

        public KoPlaylistedRandomList(List<T> pOriginalList)
        {
            _fullList = new List<T>(pOriginalList);
            _playList = new List<T>(_fullList);
        }

        public int Count
        {
            get { return _fullList.Count; }
        }

        /// <summary>
        /// isReset is true only when Reset calls this; it stops an empty playlist from calling
        /// Reset again, so an empty full list returns default instead of recursing.
        /// </summary>
        public T Next(bool isReset = false)
        {
            if (_playList.Count == 0 && !isReset)
            {
                return Reset();
            }

            if (_playList.Count != 0)
            {
                int lIndex = Random.Range(0, _playList.Count);
                _lastPicked = _playList[lIndex];
                _playList.RemoveAt(lIndex);
            }
            else
            {
                _lastPicked = default(T);
            }

            return _lastPicked;
        }

        public T Next(List<T> pSubList)
        {
            if (_playList.Count == 0)
            {
                return _fullList.Count == 0 ? default(T) : Reset(pSubList);
            }

            // The pick comes from pSubList, not from the playlist; it is removed from the playlist
            // only if still there, so an item already drawn this round can come again.
            int lIndex = Random.Range(0, pSubList.Count);
            _lastPicked = pSubList[lIndex];
            int lRealIndex = _playList.IndexOf(_lastPicked);

            if (lRealIndex != -1)
            {
                _playList.RemoveAt(lRealIndex);
            }

            return _lastPicked;
        }

        /// <summary>
        /// Example: full list A, B, C, and the last round ended on C. The playlist becomes A, B,
        /// and one of them is drawn; C is then added back, so it can still come later in this
        /// round.
        /// </summary>
        protected T Reset()
        {
            _playList = new List<T>(_fullList);

            var lPlayListHasMoreThanOneElement = (_playList.Count > 1);
            T lLastPicked = _lastPicked;

            if (lPlayListHasMoreThanOneElement)
            {
                _playList.Remove(lLastPicked);
            }

            _lastPicked = Next(true);

            if (lPlayListHasMoreThanOneElement)
            {
                _playList.Add(lLastPicked);
            }

            return _lastPicked;
        }

        protected T Reset(List<T> pSubList)
        {
            _playList = new List<T>(_fullList);

            var lPlayListHasMoreThanOneElement = (_playList.Count > 1);
            T lLastPicked = _lastPicked;

            if (lPlayListHasMoreThanOneElement)
            {
                _playList.Remove(lLastPicked);
            }

            _lastPicked = Next(pSubList);

            if (lPlayListHasMoreThanOneElement)
            {
                _playList.Add(lLastPicked);
            }

            return _lastPicked;
        }

        public bool Contains(T pValue)
        {
            return _playList.Contains(pValue);
        }
    }

    public class KoPlaylistedRandomNumber : KoPlaylistedRandomList<int>
    {
        /// <summary>
        /// Fills pMin to pMax inclusive, so 1 and 3 give 1, 2, 3; a pMin above pMax gives an empty
        /// list.
        /// </summary>
        public KoPlaylistedRandomNumber(int pMin, int pMax)
        {
            for (int i = pMin; i <= pMax; i++)
            {
                _fullList.Add(i);
            }

            _playList = new List<int>(_fullList);
        }
    }
}
