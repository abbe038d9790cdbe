/*
 * Builds one UdStatTab row per entry in the static stats database each time the panel is enabled,
 * and destroys all of them on disable. Rows are therefore rebuilt with fresh values on every open
 * instead of piling up.
 */
using UnityEngine;
using UnityEngine.UI;
using EndlessEngine;
using Quavarel.Managers;
using System.Collections.Generic;

namespace UndeadCityRun
{
	public class UdStatsPanel : MonoBehaviour
	{
		public const string TAB = "_Tab";

		[SerializeField]
		private GameObject statTab = null;

		private List<GameObject> statsTabs = new List<GameObject>();

		void OnEnable()
		{
			if(KoSingletonManager<EsStaticData>.Instance != null)
			{
				for(int i = 0; i < KoSingletonManager<EsStaticData>.Instance.StatsDB.Count; i++)
				{
					string thisStat = KoSingletonManager<EsStaticData>.Instance.StatsDB.Stat(i);
					
					GameObject os = Instantiate(statTab);
					// Rows are named "<stat>_Tab".
					os.name = thisStat + TAB;
					os.transform.SetParent(this.transform);

					RectTransform osTransform = os.GetComponent<RectTransform>();
					// SetParent keeps world position by default, so local position and scale are
					// reset to place the row cleanly under this panel.
					osTransform.localPosition = new Vector3(0,0,0);
					osTransform.localScale = new Vector3(1,1,1);

					UdStatTab uiTab = os.GetComponent<UdStatTab>();
					uiTab.initializeTab(thisStat);
					
					statsTabs.Add(os);
					
				}
			}
		}
		void OnDisable()
		{
			for(int i = 0; i < statsTabs.Count; i++)
			{
				Destroy(statsTabs[i]);
			}
			statsTabs.Clear();
		}
	}
}
