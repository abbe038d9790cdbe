/*
 * Extends the font-size pulse of KoAnimatedText with a colour swap: UpdateText can tint the label
 * with a serialized alternate colour, and EndAnimation restores the main colour.
 */
using UnityEngine;

namespace PrideLin
{
	public class KoAnimatedColoredText : KoAnimatedText
	{
		[SerializeField]
		private Color _alternateColor   = Color.white;
		private Color _mainColor        = Color.white;
		
		protected override void Init()
		{
			base.Init();
			// Captured after base.Init has set _text, so later tints can always return to this
			// colour.
			_mainColor = _text.color;
		}
		
		public void UpdateText(string pText, bool pAnimate, bool pUseAlternateColor)
		{
			if(_text == null)
			{
				Init();
			}
				
			if(_text != null)
			{
				_text.color = pUseAlternateColor?_alternateColor:_mainColor;
				UpdateText(pText, pAnimate);
			}
		}
		
		protected override void EndAnimation ()
		{
			base.EndAnimation();
			_text.color = _mainColor;
		}
	}
}
