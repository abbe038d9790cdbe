/*
 * Lays out the Content children of a horizontal ScrollRect in one evenly spaced row. It snaps the
 * scroll to the nearest item after a drag, or to a chosen index, and each frame reports every
 * item's closeness to the centre through OnUpdateEffects so KoCarouselEffect components can style
 * the items. A drag start runs UpdateEffects every frame. Drag end waits in WaitInertia until the
 * scroll settles, then GetPosition rounds to an index and UpdatePosition lerps there before
 * SelectItem swaps the selection. SetNewIndex runs the same animated move for clicks and
 * Next/Previous. An attached KoScrollbar is shown while moving and hidden on selection.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace PrideLin
{
	public class KoCarousel : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
	{
		public GameObject Content;
		public GameObject Item;
		public int StartIndex;
		public float DragStabilisationSpeed = 10;
		public float ClickStabilisationSpeed = 50;
		/// <summary>
		/// This is the per-frame change in normalized position below which WaitInertia treats the
		/// inertial scroll as finished.
		/// </summary>
		public float Epsilon = 0.02f;
		public float Spacing = 50f;

		private ScrollRect _scrollRect;
		private int _childCount;
		private float _to;
		private int _currentIndex;
		/// <summary>
		/// Only SetNewIndex changes this, and StabilisationSpeed reads it only for click moves.
		/// </summary>
		private int _indexDifference = 1;
		private RectTransform _currentItem;
		private bool _fromClick;
		private RectTransform[] _items;
		private KoScrollbar _scrollBar;

		public Action<RectTransform, RectTransform> OnSelectItem;
		public Action<RectTransform, float, int> OnUpdateEffects;
		public Action<RectTransform[]> OnEndUpdateEffects;

		public float StabilisationSpeed
		{
			get
			{
				// Click speed grows with the jump distance, so every click move takes the same
				// time: with 5 items and speed 50, one step lasts 100 × 0.25 / 50 = 0.5 s and two
				// steps last 100 × 0.5 / 100 = 0.5 s.
				return _fromClick ? ClickStabilisationSpeed * _indexDifference : DragStabilisationSpeed;
			}
		}

		public int CurrentIndex
		{
			get
			{
				return _currentIndex;
			}
		}

		private void Start()
		{
			_scrollRect = GetComponent<ScrollRect>();

			var itemWidth = Item.GetComponent<RectTransform>().rect.width;
			// The padding is half the viewport width left beside one item, so the first and last
			// items can sit centred: a viewport of 800 with items of 200 gives 300.
			var padding = (int)((_scrollRect.GetComponent<RectTransform>().rect.width - itemWidth) / 2.0f);
			_childCount = Content.transform.childCount;

			var rContent = Content.GetComponent<RectTransform>();
			var sizeDelta = rContent.sizeDelta;
			// With 3 items of 200, padding 300 and spacing 50, the width is 600 + 600 + 100 =
			// 1300.
			sizeDelta.x = _childCount * itemWidth + padding * 2 + Spacing * (_childCount - 1);
			rContent.sizeDelta = sizeDelta;
			
			var content = Content.transform;
			_items = new RectTransform[content.childCount];
			
			var x = itemWidth / 2 + padding;
			for (int i = 0; i < content.childCount; i++)
			{
				var rItem = content.GetChild(i).transform as RectTransform;
				var anchoredPosition = rItem.anchoredPosition;
				// Item i is centred at itemWidth/2 + padding + i × (itemWidth + Spacing); the
				// example above gives 400, 650 and 900.
				anchoredPosition.x = x + Spacing * i + itemWidth * i;
				rItem.anchoredPosition = anchoredPosition;
				_items[i] = rItem;
			}

			_currentIndex = StartIndex;
			// Index i maps to the normalized position i/(n-1), so the first item is at 0 and the
			// last at 1.
			_scrollRect.horizontalNormalizedPosition = _currentIndex / (_childCount - 1f);
			UpdateEffects();
			_currentItem = Content.transform.GetChild(StartIndex).GetComponent<RectTransform>();
			_currentItem.gameObject.SelectItem();
			if(OnSelectItem != null)
			{
				OnSelectItem(null, _currentItem);
			}

			var scrollBar = _scrollRect.horizontalScrollbar;
			if(scrollBar != null)
			{
				_scrollBar = scrollBar.GetComponent<KoScrollbar>();
			}

		}


		public void OnBeginDrag(PointerEventData eventData)
		{
			StopAllCoroutines();
			// The coroutine is started by name so that WaitInertia can stop it by name;
			// StopCoroutine(string) only stops coroutines started with a string.
			StartCoroutine("UpdateEffectsCoroutine");

			if(_scrollBar != null)
			{
				_scrollBar.Show();
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			StartCoroutine(WaitInertia());
		}
		
		private IEnumerator UpdatePosition()
		{
			var from = _scrollRect.horizontalNormalizedPosition;
			// The duration is proportional to the distance left: a distance of 0.25 at drag speed
			// 10 takes 2.5 s of unscaled time.
			var totalTime = 100 * Mathf.Abs(_to - from) / StabilisationSpeed;

			float time = totalTime;
			while(time > 0)
			{
				time -= Time.unscaledDeltaTime;
				_scrollRect.horizontalNormalizedPosition = Mathf.Lerp(from, _to, 1 - time / totalTime);
				UpdateEffects();
				yield return null;
			}
			// After the loop, the position is set exactly to the target, because the final lerp
			// step may land slightly off it.
			_scrollRect.horizontalNormalizedPosition = _to;
			UpdateEffects();
			SelectItem();
			yield return null;
		}

		IEnumerator WaitInertia()
		{
			var previousPosition = _scrollRect.horizontalNormalizedPosition;
			yield return new WaitForEndOfFrame();
			var currentPosition = _scrollRect.horizontalNormalizedPosition;
			// The position is sampled once per frame, and the loop waits until a frame moves less
			// than Epsilon.
			while (Math.Abs(previousPosition - currentPosition) > Epsilon)
			{
				previousPosition = currentPosition;
				yield return new WaitForEndOfFrame();
				currentPosition = _scrollRect.horizontalNormalizedPosition;
			}
			_scrollRect.inertia = false;
			// If the position is outside 0..1 (elastic overscroll), the animated snap is skipped
			// and the index is clamped instead.
			if (GetPosition())
			{
				_fromClick = false;
				StopCoroutine("UpdateEffectsCoroutine");
				StartCoroutine(UpdatePosition());
			}
			else
			{
				// Position 1.2 with 5 items rounds to (int)(4.8 + 0.5) = 5, which is clamped to 4;
				// position -0.2 truncates to 0.
				_currentIndex = Mathf.Clamp(_currentIndex, 0, _childCount - 1);
				StopCoroutine("UpdateEffectsCoroutine");
				UpdateEffects();
				SelectItem();
			}
			_scrollRect.inertia = true;
		}


		private void UpdateEffects()
		{
			var position = _scrollRect.horizontalNormalizedPosition;
			position = Mathf.Clamp(position, 0f, 1f);
			// x is the position in item units, and offset is 1 for the centred item, 0 one item
			// away and negative beyond: at position 0.375 with 5 items, x = 1.5, so items 1 and 2
			// get 0.5 and item 0 gets -0.5.
			var x = (_childCount - 1) * position;
			for(int i = 0; i < _childCount; i++)
			{
				var offset = 1f - Mathf.Abs(x - i);
				if(OnUpdateEffects != null)
				{
					OnUpdateEffects(_items[i], offset, i);
				}
			}
			
			if(OnEndUpdateEffects != null)
			{
				OnEndUpdateEffects(_items);
			}
		}

		private IEnumerator UpdateEffectsCoroutine()
		{
			while(true)
			{
				UpdateEffects();
				yield return null;
			}
		}

		private bool GetPosition()
		{
			var position = _scrollRect.horizontalNormalizedPosition;
			// This rounds half up to the nearest item: position 0.6 with 5 items gives (int)(2.9)
			// = 2, and _to becomes 0.5.
			_currentIndex = (int)(position * (_childCount - 1) + 0.5f);
			_to = _currentIndex / (_childCount - 1f);;
			return position >= 0 && position <= 1;
		}
		
		public void SetNewIndex(int pIndex)
		{
			if(pIndex != _currentIndex)
			{
				_indexDifference = Mathf.Abs(pIndex - _currentIndex);
				_fromClick = true;
				// Any drag effects loop or snap still running is cancelled before the new target
				// is set.
				StopAllCoroutines();
				_currentIndex = pIndex;
				_to = _currentIndex / (_childCount - 1f);;
				StartCoroutine("UpdatePosition");

				if(_scrollBar != null)
				{
					_scrollBar.Show();
				}
			}

		}

		private void SelectItem()
		{
			_currentItem.gameObject.DeselectItem();
			var newItem = _items[_currentIndex];
			newItem.gameObject.SelectItem();
			if(OnSelectItem != null)
			{
				// Handlers receive the previous item first and then the new one; _currentItem is
				// updated only afterwards.
				OnSelectItem(_currentItem, newItem);
			}
			_currentItem = newItem;

			if(_scrollBar != null)
			{
				_scrollBar.Hide();
			}
		}

		public void Next()
		{
			// Next and Previous do nothing at the ends of the row.
			if(_currentIndex < _childCount - 1)
			{
				SetNewIndex(_currentIndex + 1);
			}
		}

		public void Previous()
		{
			if(_currentIndex > 0)
			{
				SetNewIndex(_currentIndex - 1);
			}
		}

	}
}
