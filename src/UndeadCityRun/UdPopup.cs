/*
 * Closing unregisters this popup from the HUD manager, then destroys its object.
 */
using UnityEngine;

using PrideLin;

namespace UndeadCityRun
{
	public class UdPopup : Quavarel.KoBaseMonoBehaviour
	{
		public void Close()
		{
			KoSingletonComponent<UdHudManager>.Instance.UngregisterObject(gameObject);

			Destroy(gameObject);
		}
	}
}
