using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>
	/// Instances of this class represent the results of method calls that happen asynchronously.
	/// Every asynchronous call will return a corresponding instance of this class to indicate the
	/// state of the call.
	/// </summary>
	public interface Result
	{
		/// <summary>
		/// Returns the Status of this Result.
		/// </summary>
		Status getStatus();
	}
}
