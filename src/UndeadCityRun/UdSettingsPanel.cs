/*
 * Declares a MonoBehaviour with no members, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using PrideLin;

namespace UndeadCityRun
{
	public class UdSettingsPanel : MonoBehaviour
	{
	}
}
