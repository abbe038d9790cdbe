/*
 * Drives the in-run score display. StartRun must come first: it reads the game mode, shows the
 * human or zombie layout and picks the animated text that UpdateScore writes. In human mode the
 * background widens with the score's digit count. In zombie mode the text shows a remaining count
 * over a threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using PrideLin;

namespace UndeadCityRun
{
public class UdScoreUI : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private RectTransform _humanScoreBackground = null;

	[SerializeField]
	private KoAnimatedText _scoreValue = null;

	[SerializeField]
	private Text _scoreMultiplier = null;

	[SerializeField]
	private float _scoreMargin;

	[SerializeField]
	private float _scoreDigitWidth;

    [SerializeField]
    private float _minWidth;

	[SerializeField]
	private GameObject _zombieScore = null;

	[SerializeField]
	private KoAnimatedText _zombieScoreText = null;

    [SerializeField]
    private KoAnimatedText _zombieHumanScoreMultiplier = null;

	[SerializeField]
	private KoAnimatedText _zombieScoreMultiplier = null;
	
	private bool _isHuman = false;
	private KoAnimatedText _textToUpdate = null;
	#endregion

	public void StartRun()
	{
		_isHuman = UdGameManager.Instance.GameMode == E_GameMode.Human;
        _humanScoreBackground.gameObject.SetActive(_isHuman);
        _zombieScore.SetActive(!_isHuman);

        _textToUpdate = _isHuman ? _scoreValue : _zombieScoreText;
	}

	public void UpdateScore(int pScore, bool pAnimate)
	{
		if (_isHuman)
		{
            // Counts decimal digits, e.g. 4521 gives floor(3.655 + 1) = 4.
            int digits = Mathf.FloorToInt(Mathf.Log10(pScore) + 1);
            Vector2 newSize = _humanScoreBackground.sizeDelta;

		    // With margin 20 and digit width 15, 4 digits give 80, unless _minWidth is larger.
		    newSize.x = Mathf.Max(_minWidth,_scoreMargin + digits * _scoreDigitWidth);
	    	_humanScoreBackground.sizeDelta = newSize;

			_textToUpdate.UpdateText(pScore.ToString(), pAnimate);
		}
		else
		{
			// The threshold is the base setting plus ExtraHumans, e.g. 10 + 2 = 12; a score of 5
			// then shows "7/12".
			int scoreMultiplierBoost = UdGameManager.Instance.Settings.PlayerSettings.HumansPerScoreMultiplierBoost + UdScoreManager.Instance.ExtraHumans;
			int remaining = (scoreMultiplierBoost - pScore);

			_textToUpdate.UpdateText(remaining + "/" + scoreMultiplierBoost.ToString(), pAnimate);
		}
	}

	public void UpdateScoreMultiplier( int pValue )
	{
		_scoreMultiplier.text = string.Format("{0}%", pValue.ToString());
	}

	public void UpdateZombieScoreMultiplier( int pValue, int secondValue, bool animate)
	{
        // The human multiplier updates without animation; only the zombie "+N%" bonus animates.
        _zombieHumanScoreMultiplier.UpdateText(string.Format("{0}%", pValue.ToString()), false);
		_zombieScoreMultiplier.UpdateText(string.Format("+{0}%", secondValue), animate);
    }

	public void ShowMultiplier( bool pShow )
	{
		_scoreMultiplier.gameObject.SetActive(pShow);
	}
}
}
