namespace EndlessEngine
{
	/// <summary>
	/// Treadmill archetypes can be created using theme art assets, environment art assets, or shared
	/// art assets.
	/// 
	/// Theme - Art assets stored in a Theme folder
	/// Environment - Helmet checkpoint - Art assets stored in a Location folder
	/// Shared - Art that is not specific to a Theme or Location
	/// </summary>
	public enum E_ArtSource
	{
		/// <summary>
		/// Theme is 0, so an unset field of this type reads as Theme.
		/// </summary>
		Theme = 0,
		Environment = 1,
		Shared = 2
	}
}
