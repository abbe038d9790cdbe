/*
 * On any trigger entry, sends the JUMP_OBSTACLE event and deactivates itself, so it fires once
 * until reactivated.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsJumpTrigger : MonoBehaviour 
	{
		void OnTriggerEnter( Collider pCollider )
		{
			KoEvents.DispatchEvent( "JUMP_OBSTACLE" );
			this.gameObject.SetActive( false );
		}
	}
}
