namespace EndlessEngine
{
	/// <summary>
	/// Treadmill archetypes can be created using track assets or non track assets.
	/// 
	/// Non Track - Positioned manually.
	/// Track - Positioned automatically relative to the track
	/// </summary>
	public enum E_ArtType
	{
		/// <summary>
		/// The summary calls this kind Non Track; in code it is Archetype, which is also the zero
		/// default.
		/// </summary>
		Archetype = 0,
		Track = 1
	}
}
