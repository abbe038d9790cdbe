/*
 * ScriptableObject asset holding an editable list of in-app purchase definitions, plus a
 * serializable dictionary type keyed by int for the same definitions. The list setter replaces the
 * whole list reference.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using PrideLin;

namespace PrideLin
{
	public class Ko_IAPSettings : ScriptableObject
	{

		[SerializeField]
		private List<Ko_IAPDefinition> _iapDefinitions = new List<Ko_IAPDefinition>();

		public List<Ko_IAPDefinition> IAPDefinitions {
			get {
				return _iapDefinitions;
			}
			set {
				_iapDefinitions = value;
			}
		}

		public void Save()
		{

		}

		public void Load()
		{

		}

	}

	[Serializable]
	public class Ko_IAPSettingsDictionary : KoDictionaryBase<int, Ko_IAPDefinition>
	{

	}
}
