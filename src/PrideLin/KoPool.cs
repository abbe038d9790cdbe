/*
 * Object pool that keeps copies of one prefab as inactive children of its own transform. Copies
 * are made by CreatePool, called from Awake when a prefab is assigned in the inspector or from
 * Init when the pool is set up in code. Spawn and SpawnMultiple hand them out, reusing inactive
 * children and instantiating more only when growing is allowed. Each copy's KoPooledObject points
 * back at this transform, so ReturnToPool can reparent and deactivate it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrideLin
{
	public class KoPool : MonoBehaviour
	{
		[SerializeField] protected GameObject _objectToPool;
		[SerializeField] protected int _startCount = 1;
		[SerializeField] protected bool _grow = true;

		public GameObject ObjectToPool { get { return _objectToPool; } }

		protected virtual void OnDestroy() { Clear(); }

		/// <summary>
		/// Init always calls CreatePool, so calling it on a pool that Awake already filled adds
		/// another pStartCount objects.
		/// </summary>
		public void Init(GameObject pObjectToPool, int pStartCount, bool pGrow)
		{
			_objectToPool = pObjectToPool;
			_startCount = pStartCount;
			_grow = pGrow;

			CreatePool();
		}

		/// <summary>
		/// Without a prefab, Awake leaves the pool empty so Init can set it up later.
		/// </summary>
		protected virtual void Awake()
		{
			if(_objectToPool == null)
			{
				return;
			}

			CreatePool();
		}

		protected virtual void CreatePool()
		{
			for(int i = 0; i < _startCount; ++i)
			{
				CreateObject();
			}
		}

		/// <summary>
		/// The prefab must carry a KoPooledObject component; each new copy starts inactive at the
		/// pool's origin.
		/// </summary>
		protected virtual GameObject CreateObject()
		{
			GameObject newObject = Instantiate(_objectToPool);
			newObject.transform.SetParent(transform);
			newObject.transform.localPosition = Vector3.zero;
			newObject.GetComponent<KoPooledObject>().Pool = transform;
			newObject.SetActive(false);

	        KoAssetBundleLoader.LoadShaders(newObject);

			return newObject;
		}

		/// <summary>
		/// Takes the first inactive child. A child spawned without a parent stays under the pool
		/// but active, so later scans skip it. Returns null when nothing is free and _grow is
		/// false.
		/// </summary>
		public GameObject Spawn(Transform pParent = null, bool pResetTransform = false)
		{
			bool isParentSet = pParent != null;
			foreach(Transform child in transform)
			{
				GameObject currObj = child.gameObject;
				if(!currObj.activeInHierarchy)
				{
					currObj.SetActive(true);

					if(isParentSet)
					{
						child.SetParentAndResetTransform(pParent, pResetTransform);
					}
					return currObj;
				}
			}

			if(_grow)
			{
				GameObject newObject = CreateObject();
				newObject.SetActive(true);

				if(isParentSet)
				{
					newObject.transform.SetParentAndResetTransform(pParent, pResetTransform);
				}
				return newObject;
			}

			return null;
		}

		public T Spawn<T>(Transform pParent = null, bool pResetTransform = false)
		{
			GameObject go = Spawn(pParent, pResetTransform);

			return go == null ? default(T) : go.GetComponent<T>();
		}

		public List<GameObject> SpawnMultiple(int pNumberOfInstances, Transform pParent = null, bool pResetTransform = false)
		{
			bool isParentSet = pParent != null;
			List<GameObject> goList = new List<GameObject>();
			int length = 0;
			// Walks the children from the end, because moving a child to pParent removes it from
			// this list; going backwards keeps the indices still to visit valid. Example: with 3
			// free children and 2 requested, it returns 2 and leaves one.
			for(int i = transform.childCount - 1; i >= 0; --i)
			{
				Transform child = transform.GetChild(i);
				GameObject currObj = child.gameObject;
				if(!currObj.activeInHierarchy)
				{
					currObj.SetActive(true);

					if(isParentSet)
					{
						child.SetParentAndResetTransform(pParent, pResetTransform);
					}
					goList.Add(currObj);

					length++;
					if(length == pNumberOfInstances)
					{
						return goList;
					}
				}
			}

			// Without growing, the result can be shorter than requested. With growing, for example
			// 1 free child and 3 requested, one child is reused and two are created.
			if(!_grow)
			{
				return goList;
			}

			while(length < pNumberOfInstances)
			{
				GameObject newObject = CreateObject();
				newObject.SetActive(true);

				if(isParentSet)
				{
					newObject.transform.SetParentAndResetTransform(pParent, pResetTransform);
				}

				goList.Add(newObject);

				length++;
			}

			return goList;
		}

		public List<T> SpawnMultiple<T>(int pNumberOfInstances, Transform pParent = null, bool pResetTransform = false)
		{
			bool isParentSet = pParent != null;
			List<T> goList = new List<T>();
			int length = 0;
			for(int i = transform.childCount - 1; i >= 0; --i)
			{
				Transform child = transform.GetChild(i);
				GameObject currObj = child.gameObject;
				if(!currObj.activeInHierarchy)
				{
					currObj.SetActive(true);

					if(isParentSet)
					{
						child.SetParentAndResetTransform(pParent, pResetTransform);
					}
					// GetComponent returns null when the object lacks T, so this list can hold
					// nulls.
					goList.Add(currObj.GetComponent<T>());

					length++;
					if(length == pNumberOfInstances)
					{
						return goList;
					}
				}
			}

			if(!_grow)
			{
				return goList;
			}

			while(length < pNumberOfInstances)
			{
				GameObject newObject = CreateObject();
				newObject.SetActive(true);

				if(isParentSet)
				{
					newObject.transform.SetParentAndResetTransform(pParent, pResetTransform);
				}

				goList.Add(newObject.GetComponent<T>());

				length++;
			}

			return goList;
		}

		/// <summary>
		/// Only deactivates objects still parented under the pool; objects moved to another parent
		/// are not reached.
		/// </summary>
		public void CallBack()
		{
			foreach(Transform child in transform)
			{
				GameObject currObj = child.gameObject;
				currObj.SetActive(false);
			}
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, so childCount stays the same while this
		/// loop runs.
		/// </summary>
		public void Clear()
		{
			for(int i = 0; i < transform.childCount; ++i)
			{
				GameObject go = transform.GetChild(i).gameObject;
				Destroy(go);
			}
		}
	}
}
