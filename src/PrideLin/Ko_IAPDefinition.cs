/*
 * Serializable description of one in-app purchase product: its name, description, store
 * identifier, consumable flag, payload and default price. Each property wraps a private
 * [SerializeField] field, so Unity stores the values in the inspector while code uses the
 * properties. All strings start empty rather than null.
 */
using UnityEngine;
using System;

namespace PrideLin
{
	[Serializable]
	public class Ko_IAPDefinition
	{
		[SerializeField]
		private string _name = string.Empty;

		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}

		[SerializeField]
		private string _description = string.Empty;

		public string Description {
			get {
				return _description;
			}
			set {
				_description = value;
			}
		}

		[SerializeField]
		private string _identifier = string.Empty;

		public string Identifier {
			get {
				return _identifier;
			}
			set {
				_identifier = value;
			}
		}

		[SerializeField]
		private bool _consumable = false;

		public bool Consumable {
			get {
				return _consumable;
			}
			set {
				_consumable = value;
			}
		}
		
		[SerializeField]
		private string _payload = string.Empty;

		public string Payload {
			get {
				return _payload;
			}
			set {
				_payload = value;
			}
		}
		
		[SerializeField]
		private string _defaultPrice = string.Empty;

		/// <summary>
		/// The price is kept as text, exactly as entered, and nothing here parses it.
		/// </summary>
		public string DefaultPrice {
			get {
				return _defaultPrice;
			}
			set {
				_defaultPrice = value;
			}
		}

		public override string ToString ()
		{
			// This builds a single line with all six values, which suits logging.
			return string.Format ("[Ko_IAPDefinition: Name={0}, Description={1}, Identifier={2}, Consumable={3}, Payload={4}, DefaultPrice={5}]", Name, Description, Identifier, Consumable, Payload, DefaultPrice);
		}
		
	}
}
