/*
 * Editor-style row for one redeem code record. Typing a code fills in its hash, Apply copies the
 * hash, item and quantity fields into the record, and the owning portal adds or removes rows.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class RedeemCodeEntry : Quavarel.KoBaseMonoBehaviour
{
	[SerializeField]
	protected InputField codeInput;
	[SerializeField]
	protected InputField hashInput;
	[SerializeField]
	protected InputField itemInput;
	[SerializeField]
	protected InputField quantityInput;

	public UdRedeemCodeData data;
	public RedeemCodePortal portal;

	public void Refresh()
	{
		if(data != null)
		{
			hashInput.text = data.hash.ToString();
			itemInput.text = data.item;
			quantityInput.text = data.quantity.ToString();
		}
	}

	public void Apply()
	{
		if(data == null)
		{
			data = new UdRedeemCodeData();
		}

		// uint.Parse and int.Parse throw on empty or non-numeric text, leaving any fields assigned
		// before the failing one already changed.
		data.hash = uint.Parse(hashInput.text);
		data.item = itemInput.text;
		data.quantity = int.Parse(quantityInput.text);
	}

	public void AddToList()
	{
		portal.AddCodeToList(data);
		// The added row keeps this record; the next code typed here makes a new one.
		data = null;
	}

	public void RemoveFromList()
	{
		portal.RemoveFromList(this);
	}

	public void OnCodeChanged()
	{
		if(!String.IsNullOrEmpty(codeInput.text))
		{
			// The code is upper-cased before hashing, so "abc" and "ABC" give the same hash; the
			// code text itself is never stored in data, only its hash.
			uint hash = PrideLin.Hash.StringToUInt(codeInput.text.ToUpper());

			hashInput.text = hash.ToString();

			if(data != null)
			{
				data.hash = hash;
			}
		}
	}
}
