/*
 * Extends the base HUD tutorial with two gun prompts, _pullOutGun and _pullBackGun. Each
 * overridden step runs the base behaviour first and then hides both prompts. DoubleTap is the
 * exception: it shows one prompt and turns on the HUD manager's gun panel. _hasPulledGun, cleared
 * only in StartTutorial, picks which prompt a double tap shows.
 */
using UnityEngine;

namespace UndeadCityRun
{
	public class UdHudTutorial : UdHudTutorialBase
	{
		[SerializeField]
		private GameObject _pullOutGun;
		[SerializeField]
		private GameObject _pullBackGun;

		private bool _hasPulledGun;

		#region IUdHudTutorialNode implementation
		public override void StartTutorial (UnityEngine.CanvasGroup pPauseButton)
		{
			base.StartTutorial (pPauseButton);
			_hasPulledGun = false;
			_pullOutGun.SetActive(false);
			_pullBackGun.SetActive(false);
		}
		#endregion

		#region IUdHudTutorialNodeSwipeable implementation
		public override void SwipeLeft ()
		{
			base.SwipeLeft ();
			_pullOutGun.SetActive(false);
			_pullBackGun.SetActive(false);
		}
		public override void SwipeRight ()
		{
			base.SwipeRight ();
			_pullOutGun.SetActive(false);
			_pullBackGun.SetActive(false);
		}
		public override void Jump ()
		{
			base.Jump ();
			_pullOutGun.SetActive(false);
			_pullBackGun.SetActive(false);
		}
		public override void Duck ()
		{
			base.Duck ();
			_pullOutGun.SetActive(false);
			_pullBackGun.SetActive(false);
		}
		/// <summary>
		/// On the first double tap after StartTutorial the flag is false, so pull-out shows and
		/// pull-back hides. The flag then becomes true, so every later tap shows pull-back instead.
		/// Reactivate hides both prompts but leaves the flag as it is.
		/// </summary>
		public override void DoubleTap ()
		{
			base.DoubleTap ();
			_pullOutGun.SetActive(!_hasPulledGun);
			_pullBackGun.SetActive(_hasPulledGun);
			PrideLin.KoSingletonComponent<UdHudManager>.Instance.GunPanel.SetActive(true);
			_hasPulledGun = true;
		}
		#endregion

		#region IUdHudTutorialNodeText implementation
		public override void EndTutorial ()
		{
			base.EndTutorial ();
			_pullOutGun.SetActive(false);
			_pullBackGun.SetActive(false);
		}
		#endregion
		protected override void Reactivate ()
		{
			base.Reactivate ();
			_pullOutGun.SetActive(false);
			_pullBackGun.SetActive(false);
		}
	}
}
