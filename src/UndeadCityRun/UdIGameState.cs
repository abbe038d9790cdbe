/*
 * Contract for a game state that is entered and later exited.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public interface UdIGameState
    {
        void Enter();
        void Exit();
    }
}
