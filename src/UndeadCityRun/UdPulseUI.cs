/*
 * Repeatedly pulses a RectTransform's size until ResetPulse stops it. Each cycle waits _frequency
 * seconds, then grows from the starting size to _percentageGrow percent of it, holds, and shrinks
 * back, doing this _numberOfPulses times. The starting size is captured once, the first time Init
 * runs. At the default of 100 percent the target equals the start, so nothing visibly changes.
 */
using UnityEngine;
using System.Collections;

using PrideLin;

namespace UndeadCityRun
{
    public class UdPulseUI : MonoBehaviour
    {
        #region Properties
        [SerializeField]
        private bool _autoStart =true;
        [SerializeField]
        private float _percentageGrow = 100;
        [SerializeField]
        private float _growDuration = 1.0f;
        [SerializeField]
        private float _waitDuration = 1.0f;
        [SerializeField]
        private float _shrinkDuration = 1.0f;
        [SerializeField]
        private int _numberOfPulses = 1;
        [SerializeField]
        private float _frequency = 1.0f;

        private RectTransform _rectTransform;
        private Vector2 _from = Vector2.zero;
        private Vector2 _to = Vector2.zero;

        private KoCoroutine _pulseCoroutine;
        #endregion

        #region Init
        /// <summary>
        /// Runs lazily from whichever of Start, ResetPulse or StartPulse comes first, so public
        /// calls before Start work, and the base size is the sizeDelta at that moment.
        /// </summary>
        private void Init()
        {
            _pulseCoroutine = new KoCoroutine(this);
            _rectTransform = GetComponent<RectTransform>();
            _from = _rectTransform.sizeDelta;
            // For example, a (100, 40) base at 150 percent gives a (150, 60) target.
            _to = _from * (_percentageGrow / 100);
        }
        #endregion

        #region Start
        private void Start()
        {
            if (_pulseCoroutine == null)
                Init();

            if (_autoStart)
                StartPulse();
        }
        #endregion

        public void ResetPulse()
        {
            if (_pulseCoroutine == null)
            {
                Init();
            }

            // Stops mid-pulse and snaps back to the base size, so StartPulse can then begin a
            // fresh cycle.
            _pulseCoroutine.Stop();
            _rectTransform.sizeDelta = _from;
        }

        public void StartPulse()
        {
            if (_pulseCoroutine == null)
            {
                Init();
            }

            // A call while a pulse is running is ignored rather than starting a second one.
            if (_pulseCoroutine.IsRunning)
                return;

            _pulseCoroutine.Start(Pulse(), true);
        }

        private IEnumerator Pulse()
        {
            while (true)
            {
                // The target is recomputed each cycle, so an edited _percentageGrow applies from
                // the next cycle.
                _to = _from * (_percentageGrow / 100);

                yield return new WaitForSeconds(_frequency);

                for (int i = 0; i < _numberOfPulses; i++)
                {
                    float time = _growDuration;

                    #region Grow
                    while (time > 0.0f)
                    {
                        // time divided by _growDuration goes from 1 to 0, moving the size from
                        // _from to _to; halfway through, the 100 to 150 example width is 125.
                        _rectTransform.sizeDelta = Vector2.Lerp(_to, _from, time / _growDuration);
                        time -= Time.deltaTime;
                        yield return null;
                    }
                    // Snaps to the exact target, because the last frame inside the loop used a
                    // ratio above 0.
                    _rectTransform.sizeDelta = _to;
                    #endregion

                    #region Wait
                    time = _waitDuration;
                    while (time > 0.0f)
                    {
                        time -= Time.deltaTime;
                        yield return null;
                    }
                    #endregion

                    #region Shrink
                    time = _shrinkDuration;
                    while (time > 0.0f)
                    {
                        // The reverse of the grow step: the size moves from _to back to _from,
                        // then snaps to _from below.
                        _rectTransform.sizeDelta = Vector2.Lerp(_from, _to, time / _shrinkDuration);
                        time -= Time.deltaTime;
                        yield return null;
                    }
                    _rectTransform.sizeDelta = _from;
                    #endregion
                }
            }
        }

    }
}
