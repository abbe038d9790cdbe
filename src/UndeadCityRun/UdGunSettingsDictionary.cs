/*
 * Closes KoDictionaryBase over string keys and UdGunSettings values as a concrete serializable
 * type.
 */
using System;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdGunSettingsDictionary : KoDictionaryBase<string, UdGunSettings>{}
}
