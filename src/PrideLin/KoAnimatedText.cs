/*
 * Pulses a UI Text's font size. After an optional activation delay the size jumps to _maxSize and
 * holds for _delay seconds, then shrinks back over _duration seconds to the size read in Init.
 * UpdateText sets the string and, by default, runs this sequence through a KoCoroutine owned by
 * the component. Subclasses hook BeginAnimation and EndAnimation around the sequence. Init runs in
 * Awake, and UpdateText reruns it if it is called before Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
	public class KoAnimatedText : MonoBehaviour
	{
		[SerializeField]
		protected float _delay			= 1;
		[SerializeField]
		protected float _duration		= 1;
		[SerializeField]
		protected float _activationDelay;
		[SerializeField]
		protected int _maxSize			= 100;
		[SerializeField]
		protected bool _animatedOnEnable;
		protected int _normalSize;
		protected Text _text;
		protected KoCoroutine _animationCoroutine;
		
		protected virtual void Awake()
		{
			Init();
		}
		
		protected virtual void OnEnable()
		{
			if(!_animatedOnEnable) return;
			Animate();
		}
		
		protected virtual void Init()
		{
			_text                 = GetComponent<Text>();
			_normalSize    		  = _text.fontSize;
			_animationCoroutine   = new KoCoroutine(this);
		}
		
		public virtual void UpdateText(string pText, bool pAnimate = true)
		{
			if(_text == null)
			{
				Init();
			}
				
			_text.text = pText;
			
			if(pAnimate)
			{
				Animate();
			}
		}
		
		protected virtual void Animate()
		{
			_animationCoroutine.Start(AnimateText());
		}

		protected virtual void BeginAnimation()
		{

		}

		protected virtual void EndAnimation()
		{

		}
		
		protected IEnumerator AnimateText() 
		{
			BeginAnimation();
			
			float time = _activationDelay;
			
			while(time > 0)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			
			_text.fontSize        = _maxSize;
			time 				  = _delay;
			
			while(time > 0)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			
			time = _duration;
			
			while(time > 0)
			{
				// time counts down, so time / _duration falls from 1 to 0 and the size eases from
				// _maxSize to _normalSize; with 100 and 20 at half time the size is 60.
				_text.fontSize = (int)Mathf.Lerp(_normalSize, _maxSize, time / _duration);
				time -= Time.deltaTime;
				yield return null;
			}
			
			_text.fontSize = _normalSize;
			EndAnimation();
		}
		
	}
}
