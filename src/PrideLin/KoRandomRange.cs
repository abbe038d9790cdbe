/*
 * Holds a serializable minimum and maximum as doubles and draws random values between them with
 * Unity's Random.Range, narrowing both bounds to float or int for each draw.
 */
using UnityEngine;

using System;

namespace PrideLin
{
    ///////////////////////////////////////////////////////////////////////////////////
    //
    //  KoRandomRange
    //  
    //  This class allow to get a random range of values
    //
    ///////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class KoRandomRange
    {
        [SerializeField]
        private double _minValue;

        [SerializeField]
        private double _maxValue;

        public KoRandomRange()
        {
        }

        public double MinValue
        {
            set { _minValue = value; }
            get { return _minValue; }
        }

        public double MaxValue
        {
            set { _maxValue = value; }
            get { return _maxValue; }
        }

        public double GetRandomDoubleValue()
        {
            return UnityEngine.Random.Range((float)_minValue, (float)_maxValue);
        }

        public int GetRandomIntValue()
        {
            // Unity's int Range leaves out its max, so one is added to make the max reachable: min
            // 2, max 5 gives Range(2, 6), which yields 2 to 5.
            return UnityEngine.Random.Range((int)_minValue, (int)(_maxValue + 1));
        }
        public float GetRandomFloatValue()
        {
            return UnityEngine.Random.Range((float)_minValue, (float)_maxValue);
        }
    }
}
