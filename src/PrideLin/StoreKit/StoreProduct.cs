/*
 * Describes one store product: name, description, price text, identifier, consumable flag and an
 * optional items table. It can be built from raw values, from an IAP definition or from a Google
 * SKU record. ToString prints every field, one per line, for logs.
 */
namespace PrideLin.StoreKit
{
	using System.Collections;
	using System.Text;
	using UnityEngine;

	public class StoreProduct
	{

		public string name = string.Empty;
		public string description = string.Empty;
		public string price = string.Empty;
		public string iapId = string.Empty;
		/// <summary>
		/// Defaults to true. The SKU and four-string constructors leave it at that, so those
		/// products count as consumable until a definition with the same identifier sets the flag.
		/// </summary>
		public bool consumable = true;
		public Hashtable items;

		public StoreProduct()
		{

		}

		/// <summary>
		/// Leaves items null, so ToString prints the Items header with nothing under it.
		/// </summary>
		public StoreProduct(string price, string desc, string name, string id)
		{
			this.price = price;
			this.description = desc;
			this.name = name;
			this.iapId = id;
		}

		public StoreProduct(Ko_IAPDefinition def)
        {
			this.price = def.DefaultPrice;
			this.description = def.Description;
			this.name = def.Name;
			this.iapId = def.Identifier;
			this.consumable = def.Consumable;
        }

		public StoreProduct (GoogleSkuInfo skuInfo)
		{
			this.price = skuInfo.price;
			this.description = skuInfo.description;
			this.name = skuInfo.title;
			this.iapId = skuInfo.productId;
		}

		public override string ToString ()
		{
			StringBuilder stringBuilder = new StringBuilder ();
			stringBuilder.AppendFormat ("Name: {0}\n", this.name);
			stringBuilder.AppendFormat ("Description: {0}\n", this.description);
			stringBuilder.AppendFormat ("ID: {0}\n", this.iapId);
			stringBuilder.AppendFormat ("Price: {0}\n", this.price);
			stringBuilder.AppendFormat ("Consumable: {0}\n", this.consumable);
			stringBuilder.AppendFormat ("Items:\n");
			// Items are printed only when the table exists, although the "Items:" header is always
			// written.
			if (this.items != null && this.items.Keys != null) {
				foreach (object key in this.items.Keys) {
					stringBuilder.AppendFormat ("{0}: {1}\n", key.ToString(), this.items[key].ToString());
				}
			}
			return stringBuilder.ToString ();
		}
	}
}
