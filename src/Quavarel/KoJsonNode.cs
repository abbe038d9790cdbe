/*
 * Wraps a parsed JSON token so it can be walked by child position or property name. The indexers
 * return new nodes around child tokens, while Key and Value read a property's name and leaf value.
 */
using UnityEngine;
using System.Collections;
using KoNewtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Quavarel
{
	public class KoJsonNode
	{
		#region private members
		protected JToken jsonToken;

		protected KoJsonNode(JToken token)
		{
			jsonToken = token;
		}

		public KoJsonNode(string json)
		{
			jsonToken = JObject.Parse(json);
		}

		#endregion

		public JObject JsonObject { get { return jsonToken as JObject; } }
		public JProperty JsonProperty { get { return jsonToken as JProperty; } }

		public int Count
		{
			get
			{			
				// For a property, First is its value, so a property holding {"x":1,"y":2} counts 2
				// and a leaf such as 5 counts 0. For an object, First is its first property, and
				// that property's value is what gets counted.
				JObject jsonObject = jsonToken.First as JObject;
				JProperty jsonProperty = jsonToken.First as JProperty;
				
				if(jsonObject == null && jsonProperty != null){
					jsonObject = jsonProperty.First as JObject;
				}

				if(jsonObject != null)
				{
					return jsonObject.Count;
				}

				return 0;
			}
		}

		//Access to item according to its position
		public KoJsonNode this[int index]
		{
			get
			{
				KoJsonNode node = null;

				IEnumerator<JToken> tokenEnumerator = null;
				if(JsonObject != null)
				{
					// The node must wrap an object or a property; otherwise the enumerator stays
					// null.
					tokenEnumerator = JsonObject.Children().GetEnumerator();
				}
				else if(JsonProperty != null)
				{
					tokenEnumerator = JsonProperty.First.Children().GetEnumerator();
				}
					
				// Counts index down while walking; an index past the end or below zero leaves node
				// null.
				while(tokenEnumerator.MoveNext() && index >= 0)
				{
					if (index-- == 0)
					{
						node = new KoJsonNode(tokenEnumerator.Current);
					}
				}

				return node;
			}
		}

		public KoJsonNode this[string key]
		{
			get
			{		
				KoJsonNode node = null;

				IEnumerator<JToken> tokenEnumerator = null;
				if(JsonObject != null)
				{
					tokenEnumerator = JsonObject.Children().GetEnumerator();
				}
				else if(JsonProperty != null)
				{
					tokenEnumerator = JsonProperty.First.Children().GetEnumerator();
				}

				while(tokenEnumerator.MoveNext())
				{
					JProperty jprop = tokenEnumerator.Current as JProperty; 
					if(jprop != null && jprop.Name == key)
					{
						node = new KoJsonNode(tokenEnumerator.Current);
						break;
					}
				}

				return node;
			}
		}

		public string Key
		{
			get
			{
				if(JsonProperty!=null){
					return JsonProperty.Name;
				}

				return null;
			}
		}

		public string Value{
			get {
				return AsObject<string>();
			}
		}

		public T AsObject<T>()
		{
			T val = default (T);
			// Only leaves convert. A property holding a non-empty object, or a failed conversion,
			// gives default(T), so Value is null in those cases.
			if (JsonProperty!=null && Count==0){
				try
				{
					val = JsonProperty.Value.ToObject<T>();
				} 
				catch {
					val = default (T);
				}
			}

			return val;
		}
	}
}
