/*
 * Loads a prefab by name from an asset bundle and places an instance of it under a chosen parent,
 * with optional mirroring and a callback. InstantiateArt stores the callback, the mirror flag and
 * the override position in fields, then hands itself to EsArtSpawner, which asks the asset loader
 * to call OnAssetLoaded with the prefab. OnAssetLoaded reads those fields, so they hold the
 * settings of the latest InstantiateArt call. Flip and CopyValues act only on the parent transform
 * and the bundle source.
 */
using UnityEngine;
using System;
using PrideLin;

namespace EndlessEngine
{
	public class EsArt : MonoBehaviour, EsIFlippable, KoINestedComponent
	{
		[SerializeField] private Transform _parent;
		[SerializeField] private E_ArtSource _source;
		[SerializeField] private bool _rotateIfFlip = true;

		private bool _invertOnZ;
		private Transform _overridePos;
	
		private Action<GameObject> _callBack;

		public Transform Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// Instantiates the art.
		/// </summary>
		/// <param name="pEnvironment">P environment.</param>
		/// <param name="pTheme">P theme.</param>
		/// <param name="pArtType">P art type.</param>
		/// <param name="pAction">P action.</param>
		public void InstantiateArt(string pEnvironment, string pTheme, E_ArtType pArtType, Action<GameObject> pAction, bool invertOnZ = false, Transform overridePos = null)
		{
			// Loads the art named after this object.
			InstantiateArt(gameObject.name, pEnvironment, pTheme, pArtType, pAction, invertOnZ, overridePos);
		}

		public void InstantiateArt(string pArtName, string pEnvironment, string pTheme, E_ArtType pArtType, Action<GameObject> pAction, bool invertOnZ = false, Transform overridePos = null)
		{
			_callBack = pAction;
			_invertOnZ = invertOnZ;
			_overridePos = overridePos;
			EsArtSpawner.InstantiateArt(this, pEnvironment, pTheme, pArtName, pArtType, _source);
		}

		public void OnAssetLoaded(GameObject pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle)
		{
			// Shaders are set up only for a prefab the loader reports as newly loaded; a reused
			// asset skips this step.
			if (pIsNewAsset)
				KoAssetBundleLoader.LoadShaders(pAsset);


			GameObject go = Instantiate(pAsset);
			// Without an assigned parent, the instance goes under this object itself.
			Transform parent = _parent == null ? transform : _parent;
			
			go.transform.SetParent(parent);
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			
			if (_invertOnZ)
			{
				// Negating both x and z equals a 180-degree turn about the local y axis: a scale
				// of (1, 1, 1) becomes (-1, 1, -1).
				Vector3 localScale = go.transform.localScale;
				localScale.z *= -1;
				localScale.x *= -1;
				go.transform.localScale = localScale;
				
				// The override position is applied in world space, and only when inverting.
				if(_overridePos != null)
				{	go.transform.position = _overridePos.position; }
			}
			
			if (_callBack != null)
			{
				_callBack(go);
			}
		}

		public void CopyValues (KoINestedComponent pOriginal)
		{
			// pOriginal must be an EsArt; otherwise the cast yields null and the next line throws.
			EsArt original = pOriginal as EsArt;
			_source = original._source;
			
			// The source is copied even when either parent is missing; only the transform copy is
			// skipped.
			if (_parent == null || original._parent == null)
				return;
			
			_parent.localPosition = original._parent.localPosition;
			_parent.localRotation = original._parent.localRotation;
			_parent.localScale = original._parent.localScale;
		}

		public void Flip ()
		{
			if(!_rotateIfFlip || _parent == null)
				return;

			// Mirrors the parent across its local YZ plane: a parent at x = 2 turned 30 degrees
			// about y ends at x = -2, turned -30 degrees.
			Vector3 localEulerAngles = _parent.localEulerAngles;
			localEulerAngles.y *= -1;
			_parent.localEulerAngles = localEulerAngles;
			
			Vector3 localPosition = _parent.localPosition;
			localPosition.x *= -1;
			_parent.localPosition = localPosition;
		}
	}
}
