/*
 * Generic keyed registry reached through KoSingleton. Register overwrites an existing key,
 * Unregister ignores a missing key, and the indexer returns default(TEntity) for a missing key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrideLin
{
	public class KoEntityManager<TSingleton, TKey, TEntity> : KoSingleton<TSingleton>
	{
		protected Dictionary<TKey, TEntity> _entities = new Dictionary<TKey, TEntity>();

		public int Count { get { return _entities.Count; } }

		public void Register(TKey pKey, TEntity pValue)
		{
			_entities[pKey] = pValue;
		}

		public void Unregister(TKey pKey)
		{
			_entities.Remove(pKey);
		}

		public TEntity this[TKey pKey]
		{
			get { return _entities.ContainsKey(pKey) ? _entities[pKey] : default(TEntity); }
		}
	}
}
