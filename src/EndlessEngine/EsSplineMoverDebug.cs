/*
 * Starts its object's EsSplineMover on a chosen spline outside the level flow: it sets the spline,
 * moves the object to the first node and enables movement, without registering input.
 */
using UnityEngine;

namespace EndlessEngine
{
    public class EsSplineMoverDebug : MonoBehaviour
    {
        [SerializeField]
        EsSpline _startSpline;

        EsSplineMover _splineMover;

        void Start()
        {
            _splineMover = GetComponent<EsSplineMover>();
            _splineMover.CurrentSpline = _startSpline;
            _splineMover.transform.position = _startSpline.Nodes[0].transform.position;
            _splineMover.enabled = true;
        }
    }
}
