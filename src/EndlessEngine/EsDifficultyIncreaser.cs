/*
 * Hooks a step increaser so that each step it reports raises the level manager's difficulty by
 * one, up to the Difficulty setter's cap.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsDifficultyIncreaser
	{
		public EsDifficultyIncreaser( EsStepIncreaser pStepIncreaser )
		{
			pStepIncreaser.UpdateValue = OnDifficultyUpdated;
		}

		private void OnDifficultyUpdated( int pDifficulty, float pSpeed )
		{
			KoSingletonComponent<EsLevelManager>.Instance.Difficulty++;
		}
	}
}
