namespace EndlessEngine
{
	/// <summary>
	/// Script hooks call a method on the class PickConditions called GetMostSuitableScript
	/// which will return the most appropriate zones script for the current context. There
	/// is more than one way to pick the most suitable script, so E_PickMethod can be used
	/// as a parameter to specify the desired method. If the parameter is omitted then the method
	/// will default to "LocalRandom", the Local Random approach to selecting the zone script.
	/// 
	/// LocalRandom selects the most suitable artwork from the subset of artwork which is currently
	/// unused by a given <see cref="EsTurnstile">turnstile</see> within the treadmill which is 
	/// populated with artwork created in the TreadmillArtFinder, e.g. <see cref="TheLevel">TheLevel</see>.
	/// <para></para>
	/// GlobalRandom selects the most suitable artwork from the subset of artwork which is currently
	/// unused by all turnstiles within the treadmill.  This method is used in the Start scene when
	/// hills are used instead of obstacles since the player no long moves on a conveyor belt or
	/// treadmill.
	/// </summary>
	public enum E_PickMethod
	{
		/// <summary>
		/// LocalRandom is 0. That matches both the documented default for an omitted parameter and
		/// the value of an unset field.
		/// </summary>
		LocalRandom = 0,
		/// <summary>
		/// Art unused by all turnstiles is a subset of any one turnstile's unused art, so this pool
		/// can be empty when LocalRandom's is not.
		/// </summary>
		GlobalRandom = 1
	}
}
