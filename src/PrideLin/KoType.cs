/*
 * Stores a System.Type by its full name so it can be serialized, and resolves the Type from that
 * name on first read, then caches it.
 */
using System;
using UnityEngine;

namespace PrideLin
{
	
	[Serializable]
	public class KoType
	{
		[SerializeField]
		private string _typeName;
		
		private Type _type;
		
		public KoType ()
		{
		}

		public KoType(Type pType)
		{
			_typeName = pType.FullName;
			_type = pType;
		}
		
		public string TypeName
		{
			get
			{
				return _typeName;
			}
			
			set
			{
				_typeName = value;
			}
		}
		
		public Type Type
		{
			get
			{
				if (_type == null)
				{
					// Searches only the assembly that declares KoType; a failed lookup stays null
					// and is retried on the next read.
					_type = _typeName == null ? null : GetType().Assembly.GetType(_typeName);
				}
				
				return _type;
			}
		}
		
	}
}
