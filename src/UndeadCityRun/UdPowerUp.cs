/*
 * Base for power-up pickups. A collider pick calls PickPowerUp, which scores the pickup,
 * dispatches "POWERUP_AQUIRED", releases any highlight effect, and then calls ActivatePowerUp. By
 * default that registers the power-up with the manager without passing a duration. End releases
 * the highlight and returns the pickup itself to its pool.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
    public abstract class UdPowerUp : EsPickUp
    {
		/// <summary>
		/// Pooled effect attached by Init. It is returned to its pool and cleared on pickup or End,
		/// whichever comes first.
		/// </summary>
		protected KoPooledObject _hightLight;

        public abstract E_PowerUpType PowerUpType { get; }

        protected override void OnPicked(Collider pCollider)
        {
            PickPowerUp(pCollider.gameObject);
        }

        public void PickPowerUp(GameObject pGameObject)
        {
            KoSingletonComponent<UdScoreManager>.Instance.PowerupPickup();

            KoEvents.DispatchEvent("POWERUP_AQUIRED", this, pGameObject);
            if (_hightLight != null)
            {
                _hightLight.ReturnToPool();
                _hightLight = null;
            }
            ActivatePowerUp();
        }

        /// <summary>
        /// Subclasses override this to compute and pass a duration.
        /// </summary>
        protected virtual void ActivatePowerUp()
        {
            KoSingletonComponent<UdPowerUpManager>.Instance.ActivatePowerUp(PowerUpType, this);
        }

        public abstract void Begin();

        public virtual void End()
        {
            if (_hightLight != null)
            {
                _hightLight.ReturnToPool();
                _hightLight = null;
            }
            ReturnToPool();
        }

        public void Init(KoPooledObject pFxs)
        {
            _hightLight = pFxs;
        }
    }
}
