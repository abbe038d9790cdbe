using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PrideLin
{
	/// <summary>
	/// Implementation of a Dictionary compatible with serialization (Unity Inspector).
	/// </summary>
	[System.Serializable]
	public class KoDictionaryBase<K, V> : IEnumerable<KeyValuePair<K, V>>
	{
		/// <summary>
		/// Arrays to store Dictionary during inspector serialization.
		/// </summary>
		[SerializeField]
		List<K> _keys = new List<K>();

		/// <summary>
		/// Arrays to store Dictionary during inspector serialization.
		/// </summary>
		[SerializeField]
		List<V> _values = new List<V>();

		#region Dictionary interface implementation
		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}
		
		/// <summary>
		/// This field is not serialised, so entries survive inspector serialisation only through
		/// Save and Load.
		/// </summary>
		private Dictionary<K, V> _dictionary = new Dictionary<K, V>();
		
		/// <summary>
		/// Get an element from the dictionary.
		/// </summary>
		/// <param name="pKey">Key.</param>
		public V this[K pKey]
		{
			get { return _dictionary[pKey]; }
			set { _dictionary[pKey] = value; }
		}

		/// <summary>
		/// Gets the count of elements in the dictionary.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return _dictionary.Count; }
		}

		public KoDictionaryBase(){}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		public KoDictionaryBase(Dictionary<K, V> pDictionary)
		{
			// Copies the entries into a new dictionary, so later changes to pDictionary don't show
			// here; _keys and _values stay empty until Save.
			_dictionary = new Dictionary<K, V>(pDictionary);
		}
		#endregion

		#region Save and Load method for serialization
		/// <summary>
		/// Save the current state of the Dictionary, inside 2 lists. Some type aren't serializable (Vector3, Color, Transform...), so we need to good old way: arrays.
		/// </summary>
		public void Save()
		{
			// New lists each time, so lists handed out earlier are not changed.
			_keys = new List<K>();
			_values = new List<V>();
			foreach(KeyValuePair<K,V> lKeyValue in _dictionary)
			{
				_keys.Add(lKeyValue.Key);
				_values.Add(lKeyValue.Value);
			}
		}

		/// <summary>
		/// Load the Dictionary from 2 lists.
		/// </summary>
		public void Load()
		{
			// Needs _values to be at least as long as _keys, and Add throws on a duplicate key,
			// for example one entered twice in the inspector.
			_dictionary = new Dictionary<K, V>();
			for(int i = 0; i< _keys.Count; ++i)
			{
				_dictionary.Add(_keys[i], _values[i]);
			}
		}
		#endregion

		#region Dictionary wrapper interface
		/// <summary>
		/// Adds a key and value into the dictionary.
		/// </summary>
		/// <param name="pKey">Key.</param>
		/// <param name="pValue">Value.</param>
		public void Add(K pKey, V pValue){
			// Throws on an existing key; use the indexer to overwrite.
			_dictionary.Add (pKey, pValue);
		}
		
		/// <summary>
		/// Remove a key and its value.
		/// </summary>
		/// <param name="pKey">Key.</param>
		public void Remove(K pKey){
			_dictionary.Remove (pKey);
		}
		
		/// <summary>
		/// Indicates if the dictionary has this key.
		/// </summary>
		/// <returns><c>true</c>, if key was contained, <c>false</c> otherwise.</returns>
		/// <param name="pKey">Key.</param>
		public bool ContainsKey(K pKey){
			return _dictionary.ContainsKey (pKey);
		}
		
		/// <summary>
		/// Indicates if the dictionary has this value.
		/// </summary>
		/// <returns><c>true</c>, if value was contained, <c>false</c> otherwise.</returns>
		/// <param name="pValue">Value.</param>
		public bool ContainsValue(V pValue){
			return _dictionary.ContainsValue (pValue);
		}

		/// <summary>
		/// Return a collection of keys.
		/// </summary>
		public Dictionary<K,V>.KeyCollection Keys()
		{
			return _dictionary.Keys;
		}
		
		/// <summary>
		/// Return a collection of values.
		/// </summary>
		public Dictionary<K,V>.ValueCollection Values()
		{
			return _dictionary.Values;
		}
		
		/// <summary>
		/// Remove all the elements in the Dictionary.
		/// </summary>
		public void Clear()
		{
			_dictionary.Clear();
		}
		
		/// <summary>
		/// Returns an enumerator for traversal each item of the Dictionary.
		/// </summary>
		public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}        
		#endregion
	}
}
