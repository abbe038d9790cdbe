/*
 * Closes KoDictionaryBase over string keys and UdWeaponTierSettings values as a concrete
 * serializable type.
 */
using System;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdWeaponTierSettingsDictionary : KoDictionaryBase<string, UdWeaponTierSettings>{}
}
