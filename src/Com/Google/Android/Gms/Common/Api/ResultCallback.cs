/*
 * Callback interface receiving a typed asynchronous result constrained to Result.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api
{
	public interface ResultCallback<R>
        where R : Com.Google.Android.Gms.Common.Api.Result
	{
		void onResult(R arg_Result_1);
	}
}
