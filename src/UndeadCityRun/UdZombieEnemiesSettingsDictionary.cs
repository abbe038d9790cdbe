/*
 * Closes KoDictionaryBase over string keys and UdZombieEnemiesSettings values as a concrete
 * serializable type.
 */
using System;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdZombieEnemiesSettingsDictionary : KoDictionaryBase<string, UdZombieEnemiesSettings>{}
}
