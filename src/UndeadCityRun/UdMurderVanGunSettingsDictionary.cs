/*
 * Has the same key and value types as UdGunSettingsDictionary but is its own type, so UdSettings
 * keeps the van's guns in a separate field.
 */
using System;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdMurderVanGunSettingsDictionary : KoDictionaryBase<string, UdGunSettings>{}
}
