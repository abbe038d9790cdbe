/*
 * Closes KoDictionaryBase over string keys and UdWeaponSettings values as a concrete serializable
 * type.
 */
using System;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdWeaponSettingsDictionary : KoDictionaryBase<string, UdWeaponSettings>{}
}
