/*
 * Contract for a zombie behavior state that is entered and exited per zombie, ticked on fixed
 * update, and told of colliders, collisions and becoming invisible.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public interface UdIZombieState
    {
        bool CanBeTargeted { get; }

        void Enter(UdZombie pZombie);
        void Exit(UdZombie pZombie);
        void FixedUpdate(UdZombie pZombie);
        void ResolveCollider(UdZombie pZombie, Collider pCollider, bool pIsObstacle);
        void ResolveCollision(UdZombie pZombie, Collision pCollision);
        void OnBecameInvisible(UdZombie pZombie);
    }
}
