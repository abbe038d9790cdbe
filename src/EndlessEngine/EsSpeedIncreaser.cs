/*
 * Feeds either kind of increaser into the spline mover's Speed. Each public constructor replaces
 * the increaser's UpdateValue listener.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsSpeedIncreaser
	{
		private EsSplineMover _splineMover;
		private EsSpeedIncreaser( EsSplineMover pSplineMover )
		{
			_splineMover = pSplineMover;
		}

		public EsSpeedIncreaser( EsSplineMover pSplineMover, EsCurveIncreaser pCurveIncreaser ) : this( pSplineMover )
		{
			pCurveIncreaser.UpdateValue = OnSpeedUdpated;
		}

		public EsSpeedIncreaser( EsSplineMover pSplineMover, EsStepIncreaser pStepIncreaser ) : this( pSplineMover )
		{
			pStepIncreaser.UpdateValue = OnDifficultyUpdated;
		}

		private void OnSpeedUdpated( float pSpeed )
		{
			_splineMover.Speed = pSpeed;
		}

		/// <summary>
		/// Uses the value that crossed the step threshold as the speed and ignores the step index.
		/// </summary>
		private void OnDifficultyUpdated( int pDifficulty, float pSpeed )
		{
			_splineMover.Speed = pSpeed;
		}
	}
}
