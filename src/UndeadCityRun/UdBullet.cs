using UnityEngine;

namespace UndeadCityRun
{
    public class UdBullet : UdMovingBullet
    {
        [SerializeField]
        private bool _pierceFlesh;

        void OnTriggerEnter(Collider pCollider)
        {
            // Without piercing, the bullet returns to the pool on anything except trigger
            // colliders on the Obstacle layer.
            var obstacle = pCollider.gameObject.layer == LayerMask.NameToLayer("Obstacle");
            if (!_pierceFlesh && (!obstacle || !pCollider.isTrigger))
            {
                ReturnToPool();
            }

            if (!obstacle)
            {
                // we are using target as a direction hit correction, if we hit a non vulnerable collider we remove the target
                _target = null;
            }
        }
    }
}
