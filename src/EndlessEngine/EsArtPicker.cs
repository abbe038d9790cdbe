/*
 * Spawns one randomly chosen variation under this object at zero local position and rotation, then
 * reports it through OnArtCreated. Awake builds a random source for this instance and a static one
 * shared by every picker with the same GameObject name, so InstantiateArt must run after Awake.
 * The pick method chooses which of the two sources supplies the index.
 */
using UnityEngine;
using PrideLin;
using System.Collections.Generic;

namespace EndlessEngine
{
	public class EsArtPicker : MonoBehaviour, EsIArtCreator
	{
		/// <summary>
		/// Keyed by GameObject name and shared by all instances.
		/// </summary>
		private static Dictionary<string, KoPlaylistedRandomNumber> _globalRandoms = new Dictionary<string, KoPlaylistedRandomNumber>();
		[SerializeField] private List<GameObject> _artVariations;

		[SerializeField]
		protected E_PickMethod _pickMethod = E_PickMethod.GlobalRandom;

		private KoPlaylistedRandomNumber _localRandom;
		public int ArtCount { get { return 1; } }
		public System.Action<GameObject> OnArtCreated {get;set;}

		private void Awake()
		{
			string artName = gameObject.name;
			int count = _artVariations.Count;

			if (!_globalRandoms.ContainsKey(artName))
			{
				_globalRandoms.Add(artName, new KoPlaylistedRandomNumber(0, count - 1));
			}
			else
			{
				// A picker whose variation count differs replaces the shared source for every
				// picker of that name, which keeps indices within its own list; with 3 variations
				// the range is 0 to 2.
				if (_globalRandoms[artName].Count != count)
				{
					_globalRandoms[artName] = new KoPlaylistedRandomNumber(0, count - 1);
				}
			}
			
			_localRandom = new KoPlaylistedRandomNumber(0, _artVariations.Count - 1);
		}
		
		public void InstantiateArt()
		{
			KoPlaylistedRandomNumber randomArt = null;
			
			switch (_pickMethod)
			{
			case (E_PickMethod.GlobalRandom) : 
				randomArt = _globalRandoms[gameObject.name];
				break;
				
			case (E_PickMethod.LocalRandom) : 
				randomArt = _localRandom;
				break;
			}
			
			int index = randomArt.Next();
			GameObject o = Instantiate(_artVariations[index]);
			Transform t = o.transform;
			t.SetParent(transform);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;

			if(OnArtCreated != null)
				OnArtCreated(o);
		}
	}
}
