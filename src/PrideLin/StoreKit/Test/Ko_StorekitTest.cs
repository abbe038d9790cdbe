/*
 * Manual test screen for Ko_StoreManager, drawn with immediate-mode GUI. Until initialization
 * completes it shows only an init button. After that, the left column lists the products and
 * offers test purchase and restore buttons, and the right column shows the last picked product
 * with a buy button. Purchase results reach the success and failure handlers subscribed in Start,
 * which only log them.
 */
using PrideLin;
using UnityEngine;

namespace PrideLin.StoreKit.Test
{
	public class Ko_StorekitTest : MonoBehaviour
	{
		[SerializeField]
		private Ko_StoreManager storeManager;

		private string currentProduct = string.Empty;

		private void Start()
		{
			if (storeManager != null)
			{
				// Results are logged only if storeManager was assigned in the inspector before
				// Start.
				storeManager.purchaseSuccessListener += Success;
				storeManager.purchaseFailureListener += Failure;
			}
		}

		private void Success(string info, string transactionID = "", string receipt = "", string signature = "", bool restore = false)
		{
			Debug.Log(info + " purchased");
		}

		private void Failure(string info, Ko_StoreManager.ErrorCode errorCode, string errorMessage = "")
		{
			Debug.Log(info + " failed, with code: " + errorCode);
		}

		private void OnGUI()
		{
			if (storeManager != null)
			{
				if (!storeManager.InitCompleted)
				{
					if (GUILayout.Button("INIT STORE", GUILayout.Width(200f), GUILayout.Height(200f)))
					{
						Debug.Log("INITING STORE!");
						// Init is called with null, and the button disappears once InitCompleted
						// turns true.
						storeManager.Init(null);
					}
				}
				else
				{
					GUILayout.BeginHorizontal();
					GUILayout.BeginVertical();
					for (int i = 0; i < storeManager.Products.Length; i++)
					{
						if (GUILayout.Button(storeManager.Products[i].name, GUILayout.Width(Screen.width / 2), GUILayout.Height(100f)))
						{
							// Only the chosen product's iapId is stored; the right column looks
							// the product up again on every OnGUI pass.
							currentProduct = storeManager.Products[i].iapId;
						}
					}
					GUILayout.FlexibleSpace();
					if (GUILayout.Button("TEST PURCHASE SUCCESS", GUILayout.Width(Screen.width / 2), GUILayout.Height(200f)))
					{
						// These fixed ids are Google Play's static test product ids, which answer
						// with a purchase success or a cancellation.
						storeManager.PurchaseProduct("android.test.purchased");
					}
					if (GUILayout.Button("TEST PURCHASE FAILURE", GUILayout.Width(Screen.width / 2), GUILayout.Height(200f)))
					{
						storeManager.PurchaseProduct("android.test.canceled");
					}
					if (GUILayout.Button("RESTORE PURCHASES", GUILayout.Width(Screen.width / 2), GUILayout.Height(200f)))
					{
						storeManager.RestorePurchases();
					}
					GUILayout.EndVertical();

					GUILayout.BeginVertical();
					StoreProduct product = storeManager.GetProduct(currentProduct);
					// currentProduct starts empty, so the label and BUY button appear only once
					// GetProduct returns a product.
					if (product != null)
					{
						GUILayout.Label(product.ToString());
						if (GUILayout.Button("BUY", GUILayout.Width(Screen.width / 2), GUILayout.Height(200f)))
						{
							storeManager.PurchaseProduct(currentProduct);
						}
					}
					GUILayout.EndVertical();
					GUILayout.EndHorizontal();
				}
			}
		}
	}
}
