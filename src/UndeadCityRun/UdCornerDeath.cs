/*
 * Any collision entering this object sets the game manager's IsDeadOnCorner flag.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdCornerDeath : MonoBehaviour
	{
        void OnCollisionEnter()
        {
            KoSingletonPrefab<UdGameManager>.Instance.IsDeadOnCorner = true;
        }
    }
}
