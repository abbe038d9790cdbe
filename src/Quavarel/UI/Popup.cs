/*
 * Two small popups built on UIPopupBase, each set up from the positional args array passed to
 * OnInitialize. The wait popup takes a title and an optional close callback; the yes/no popup
 * takes a title and description and reports the choice as a single bool in returnValues.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Quavarel.UI
{
	public class PopupSimpleWait : UIPopupBase
	{
		[SerializeField]
		private UnityEngine.UI.Text title;
		[SerializeField]
		private UnityEngine.UI.Button closeButton;

		private Action<PopupSimpleWait> closeAction;

		public override void OnInitialize(object[] args)
		{
			base.OnInitialize (args);

			// Runs after base initialization, so these nulls replace whatever the base assigned.
			inAnimation = outAnimation = null;

			if (args != null && args.Length >= 1)
			{
				title.text = (string)args[0];
			}

			if (args != null && args.Length >= 2)
			{
				closeAction = (Action<PopupSimpleWait>)args[1];
			}

			if (closeButton != null)
			{
				// Without a callback the close button is hidden, so the wait popup offers no close
				// control of its own.
				closeButton.gameObject.SetActive(closeAction != null);
			}
		}

		public void OnClickClose()
		{
			if (closeAction != null)
			{
				closeAction(this);
			}

			AnimateAndClose();
		}
	}

	public class PopupSimpleYesNo : UIPopupBase
	{
		[SerializeField]
		private UnityEngine.UI.Text title;
		[SerializeField]
		private UnityEngine.UI.Text desc;

		public override void OnInitialize(object[] args)
		{
			base.OnInitialize (args);

			// Both texts are set only when at least two args are given; with one arg neither
			// changes.
			if (args != null && args.Length >= 2)
			{
				title.text = (string)args[0];
				desc.text = (string)args[1];
			}
		}

		public void CloseYes()
		{
			returnValues = new List<object>(new object[]{ true });
			AnimateAndClose();
		}

		public void CloseNo()
		{
			returnValues = new List<object>(new object[]{ false });
			AnimateAndClose();
		}
	}
}
