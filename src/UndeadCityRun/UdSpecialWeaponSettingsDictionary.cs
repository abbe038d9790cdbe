/*
 * Closes KoDictionaryBase over string keys and UdSpecialWeaponSettings values as a concrete
 * serializable type.
 */
using System;
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdSpecialWeaponSettingsDictionary : KoDictionaryBase<string, UdSpecialWeaponSettings>{}
}
