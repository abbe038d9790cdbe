/*
 * A list button that reports its stored index to a callback on click and shows or hides a
 * checkmark object; Init must run before OnClick, because functor is unset until then.
 */
using UnityEngine;

using PrideLin;
using UnityEngine.UI;

using UndeadCityRun;
using System;

namespace UndeadCityRun
{
	public class CharacterSelectButton : MonoBehaviour
	{
		Action<int> functor;

		public GameObject checkmark;
		public UnityEngine.UI.Image character;
		int index;


		public void Init(Action<int> callback, int buttonIndex)
		{
			index = buttonIndex;
			functor = callback;
		}

		public void OnClick()
		{
			functor(index);
		}

		public void CleanUp()
		{
			Destroy(gameObject);
		}

		public void ChangeCheckMark (bool state)
		{
			checkmark.SetActive(state);

		}

	}
}
