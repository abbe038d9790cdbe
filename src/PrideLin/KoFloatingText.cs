/*
 * Floating label: sets its Text to the given string, then runs the inherited move-and-fade from
 * pFrom to pTo.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
	public class KoFloatingText:KoFloatingUI
	{
		private Text _label;

		protected override void Awake()
		{
			base.Awake ();
			_label 	= GetComponent<Text>();
		}

		public void Show(Vector2 pFrom, Vector2 pTo, string pText)
		{
			if(_label == null)
			{
				_label = GetComponent<Text>();
			}
			_label.text = pText;
			Show(pFrom, pTo);
		}
	}
}
