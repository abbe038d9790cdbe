/*
 * Run-ending causes; None is zero, so it is the enum's default.
 */
namespace EndlessEngine
{
	public enum E_DeathType
	{
		None = 0,
		Obstacle = 1,
		MovingObstacle = 2,
		Duck = 3,
		Fall = 4,
		Zombie = 5,
        ZombieStarve = 6
	}
}
