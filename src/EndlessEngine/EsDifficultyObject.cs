/*
 * Stores one flag per difficulty level, copies the flags from another instance, and renders the
 * set flags as a string of indices.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsDifficultyObject : MonoBehaviour, KoINestedComponent
	{
		[SerializeField] private bool[] _difficultyLevels = new bool[]{};

		public bool[] DifficultyLevels
		{
			get { return _difficultyLevels; }
			set { _difficultyLevels = value; }
		}

		public void CopyValues (KoINestedComponent pOriginal)
		{
			EsDifficultyObject original = pOriginal as EsDifficultyObject;
			// A new array, so later edits to either object's flags leave the other alone;
			// pOriginal must be an EsDifficultyObject.
			_difficultyLevels = new bool[original._difficultyLevels.Length];
			
			for(int i = 0; i < _difficultyLevels.Length; i++)
			{
				_difficultyLevels[i] = original._difficultyLevels[i];
			}
		}

		public string GetDifficulty()
		{
			string difficulty = string.Empty;
			// Appends the index of each true flag: { true, false, true } gives 02, and an array
			// with no true flags gives an empty string.
			for (int i = 0; i < _difficultyLevels.Length; i++)
			{
				if (_difficultyLevels[i])
					difficulty += i.ToString();
			}
			
			return difficulty;
		}
	}
}
