/*
 * Wires a serialized Button so that each click asks the Ko_StoreManager singleton to restore
 * purchases; the listener is added in Start.
 */
using PrideLin;
using PrideLin.StoreKit;
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
	public class KoRestorePurchasesButton : MonoBehaviour
	{
		[SerializeField] private Button button;
		
		// Use this for initialization
		void Start ()
		{
			button.onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			KoSingletonComponent<Ko_StoreManager>.Instance.RestorePurchases();
		}
	}
}
