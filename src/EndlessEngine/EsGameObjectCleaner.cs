/*
 * Strips an object down in one call. With no kept types, Clean destroys the whole GameObject;
 * otherwise it immediately destroys every component except Transform, this cleaner and any type
 * whose exact runtime type is listed, then destroys the cleaner itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PrideLin;

namespace EndlessEngine
{
	public class EsGameObjectCleaner : MonoBehaviour, EsICleaner
	{
		[SerializeField]
		List<KoType> _typesToKeep = new List<KoType>();

		public List<KoType> TypesToKeep
		{
			get
			{
				return _typesToKeep;
			}
			set
			{
				_typesToKeep = value;
			}
		}

		public void Clean()
		{
			if (_typesToKeep.Count == 0)
			{
				DestroyImmediate(gameObject);
				return;
			}

			Component[] components = GetComponents<Component>();
			
			foreach (Component iComponent in components)
			{
				Type type = iComponent.GetType();
				if (type == typeof(Transform) || type == typeof(EsGameObjectCleaner) || _typesToKeep.Exists(t => t.Type == type))
					continue;

				DestroyImmediate(iComponent);
			}

			DestroyImmediate(this);
		}
	}
}
