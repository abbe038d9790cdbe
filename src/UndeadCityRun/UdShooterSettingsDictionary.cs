/*
 * Closes KoDictionaryBase over string keys and UdShooterSettings values as a concrete serializable
 * type.
 */
using System;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdShooterSettingsDictionary : KoDictionaryBase<string, UdShooterSettings>{}
}
