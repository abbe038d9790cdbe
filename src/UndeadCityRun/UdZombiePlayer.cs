/*
 * Eats humans the zombie player touches. For a collider on the Human layer, and only while the
 * player character is alive, it calls BeEaten on the collider's meat. It then scores one kill and
 * dispatches one HUMAN_EATEN per unit of the meat's Count before telling the character it ate.
 */
using EndlessEngine;
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdZombiePlayer : MonoBehaviour {  
        void OnTriggerEnter(Collider pCollider)
        {
            if(pCollider.gameObject.layer == LayerMask.NameToLayer("Human"))
            {
                UdPlayerCharacter playerCharacter = KoSingletonPrefab<UdGameManager>.Instance.Character;
                if (playerCharacter.IsDead)
                {
                    return;
                }

                UdIEtableMeat meat = pCollider.GetComponent<UdIEtableMeat>();
                meat.BeEaten();

                UdScoreManager scoreManager = KoSingletonComponent<UdScoreManager>.Instance;
                for(int i=0; i< meat.Count; ++i)
                {
                    scoreManager.KillHuman();
                    KoEvents.DispatchEvent("HUMAN_EATEN", pCollider.gameObject, this.gameObject);
                }
                
                KoSingletonPrefab<UdGameManager>.Instance.Character.EatHuman(0);
            }
        }
    }
}
