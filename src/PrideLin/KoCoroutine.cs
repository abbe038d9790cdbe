// Stripped down version with no callbacks
using System.Collections;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Runs one routine at a time on the given MonoBehaviour and tracks whether it is running.
    /// </summary>
    public class KoCoroutine
    {
        private MonoBehaviour _caller;
        private bool _isRunning = false;
        private IEnumerator _routine;

        public KoCoroutine(MonoBehaviour pCaller)
        {
            _caller = pCaller;
        }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
        }

        /// <summary>
        /// By default stops the previously started routine first. The returned Coroutine is the
        /// wrapper, which in turn waits on the inner routine.
        /// </summary>
        public Coroutine Start(IEnumerator pRoutine, bool pStop = true)
        {
            if (pStop)
            {
                Stop();
            }

            return _caller.StartCoroutine(Start(_caller, pRoutine));
        }

        public void Stop()
        {
            if (_routine != null)
            {
                _caller.StopCoroutine(_routine);
                _isRunning = false;
            }
        }

        /// <summary>
        /// Sets the flag, runs pRoutine to its end, then clears the flag; _routine is kept so Stop
        /// can target the inner routine.
        /// </summary>
        public IEnumerator Start(MonoBehaviour pCaller, IEnumerator pRoutine)
        {
            _isRunning = true;
            _routine = pRoutine;

            yield return pCaller.StartCoroutine(pRoutine);

            _isRunning = false;
        }
    }
}
