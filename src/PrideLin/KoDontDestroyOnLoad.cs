using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Keeps its GameObject alive when a new scene is loaded.
	/// </summary>
	public class KoDontDestroyOnLoad : MonoBehaviour
	{
		void Awake()
		{
			// Needs a root object; Unity keeps only root GameObjects this way.
			DontDestroyOnLoad(gameObject);
		}
	}
}
