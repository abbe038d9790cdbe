/*
 * Finds a System.Type inside a list of KoType wrappers, or a KoType inside a list of Type,
 * matching by the wrapped Type property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrideLin{

	/// <summary>
	/// Static extention class for List of Type.
	/// </summary>
	public static class KoListTypeExtension {

		public static bool Contains(this List<Type> tpTypes, KoType pType)
		{
			return tpTypes.IndexOf(pType) != -1;
		}

		public static int IndexOf(this List<Type> tpTypes, KoType pType)
		{
			Type lType = pType.Type;
			// Returns the first matching index, or -1 when nothing matches or the list is empty;
			// Contains relies on that -1.
			for(int i=0; i<tpTypes.Count; i++)
			{
				if(lType == tpTypes[i])
					return i;
			}
			
			return -1;
		}

		public static bool Contains(this List<KoType> tpTypes, Type pType)
		{
			return tpTypes.IndexOf(pType) != -1;
		}

		public static int IndexOf(this List<KoType> tpTypes, Type pType)
		{
			for(int i=0; i<tpTypes.Count; i++)
			{
				if(pType == tpTypes[i].Type)
					return i;
			}
			
			return -1;
		}
	}
}
