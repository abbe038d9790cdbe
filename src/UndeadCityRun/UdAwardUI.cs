/*
 * Shows the reward for the current reward mode as exactly one of three visuals: a character token
 * icon, an icon with an "xN" amount, or a score icon. The mode comes from UdPlayerData.RewardMode,
 * and the amount is passed in by the caller.
 */
using PrideLin;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace UndeadCityRun
{
    public class UdAwardUI : MonoBehaviour
    {
        [SerializeField]
        private Image _rewardIcon;
        [SerializeField]
        private KoAnimatedText _rewardText;
        [SerializeField]
        private GameObject _tokenObject;
        [SerializeField]
        private Sprite _moneySprite;
        [SerializeField]
        private Sprite _firstAidSprite;

        [SerializeField]
        private Image scoreIcon;
        [SerializeField]
        private Text scoreText;

        /// <summary>
        /// Every branch sets the active state of the text, icon, score icon and token objects, so
        /// switching modes never leaves a stale visual showing. Any mode not listed falls to the
        /// money display.
        /// </summary>
        public void RefreshUI(float pRewardAmount)
        {
            switch (UdPlayerData.Instance.RewardMode)
            {
                case E_RewardMode.CharacterToken:
                    _rewardText.gameObject.SetActive(false);
                    _rewardIcon.gameObject.SetActive(false);
                    scoreIcon.gameObject.SetActive(false);

                    // The token sprite comes from the token manager's settings for the player's
                    // current token character.
                    UdCharacterTokenSettings tokenSettings = KoSingletonComponent<UdTokenManager>.Get.GetToken(UdPlayerData.Instance.CurrentTokenCharacter);
                    _tokenObject.GetComponent<Image>().sprite = tokenSettings.Icon;
                    _tokenObject.SetActive(true);
                    break;
                case E_RewardMode.FirstAidKit:
                    _rewardIcon.sprite = _firstAidSprite;
                    // The amount is prefixed with "x" and uses default float formatting, e.g. 3
                    // becomes "x3" and 2.5 becomes "x2.5".
                    _rewardText.UpdateText("x" + pRewardAmount.ToString(), false);

                    _rewardText.gameObject.SetActive(true);
                    _rewardIcon.gameObject.SetActive(true);
                    scoreIcon.gameObject.SetActive(false);
                    _tokenObject.SetActive(false);
                    break;

                case E_RewardMode.ScorePercentage:
                    _rewardText.gameObject.SetActive(false);
                    _rewardIcon.gameObject.SetActive(false);
                    scoreIcon.gameObject.SetActive(true);
                    _tokenObject.SetActive(false);
                    break;
                default:
                    _rewardIcon.sprite = _moneySprite;
                    _rewardText.UpdateText("x" + pRewardAmount.ToString(), false);

                    _rewardText.gameObject.SetActive(true);
                    _rewardIcon.gameObject.SetActive(true);
                    scoreIcon.gameObject.SetActive(false);
                    _tokenObject.SetActive(false);
                    break;
            }
        }
    }
}
