/*
 * Tags an obstacle with the sound type held in its public field.
 */
namespace UndeadCityRun
{
	using UnityEngine;

	public class UdObstacleAudio : MonoBehaviour  
	{
		public E_ObstacleSound obstacleSound;
	}
}
