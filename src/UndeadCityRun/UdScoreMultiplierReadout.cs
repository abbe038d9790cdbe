/*
 * Shows ScoreMultiplierToAdd from the gameplay settings as "+N%" on each enable, e.g. 25 becomes
 * "+25%".
 */
using PrideLin;
using UnityEngine;
using UnityEngine.UI;

namespace UndeadCityRun
{
public class UdScoreMultiplierReadout : MonoBehaviour
{
	#region Fields

	private Text _text = null;

    #endregion

    #region Unity methods

	void Awake()
	{
        _text = GetComponent<Text>();
    }

	void OnEnable()
	{
		_text.text = string.Format("+{0}%", KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.ScoreMultiplierToAdd);
	}

    #endregion
}
}
