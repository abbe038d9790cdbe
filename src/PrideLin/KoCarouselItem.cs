/*
 * Turns a Button into a carousel selector: a click asks Carousel to scroll to this object's index.
 * That index is the sibling index cached in Awake, or the parent's sibling index when
 * TakeParentIndex is set, for buttons nested inside an item.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
	[RequireComponent(typeof(Button))]
	public sealed class KoCarouselItem : MonoBehaviour
	{
		public KoCarousel Carousel;
		public bool TakeParentIndex = false;

		private int _index;

		private void Awake()
		{
			if(TakeParentIndex)
			{
				_index = transform.parent.GetSiblingIndex();
			}
			else
			{
				_index = transform.GetSiblingIndex();
			}
		}

		private void Start()
		{
			GetComponent<Button>().onClick.AddListener(
				() =>
				{
					Select(Carousel);
				});
		}

		public void Select(KoCarousel pCarousel)
		{
			pCarousel.SetNewIndex(_index);
		}
	}
}
