/*
 * Displays one leaderboard row: it fills the rank, name and formatted score, then styles the row
 * by highlight and rank parity. ConfigureWithFriendInfo fills a row from a friend record instead,
 * including the profile picture.
 */
using Quavarel;
using PrideLin.Social;
using UnityEngine;
using PrideLin;

using UnityEngine.UI;

namespace UndeadCityRun
{
    public class UdLeaderboardEntry : MonoBehaviour
    {
        public Image profilePicture;
        public Text positionText;
        public Text nameText;
        public Text scoreText;
        public Image background;

        [SerializeField]
        protected GameObject border;

        [SerializeField]
        protected Color darkColor;
        [SerializeField]
        protected Color normalColor;
        [SerializeField]
        protected Color highlightedColor;

        public void UpdateHighscore(int position, string name, int score, bool isHighlighted)
        {
            // Positions arrive zero-based, so 0 is shown as rank 1.
            position += 1;
            positionText.text = position.ToString();
            nameText.text = name;
            scoreText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(score);

            // p is one above the shown rank. Shown rank 1 gives p 2 and a dark row, and rank 2
            // gives p 3 and the normal colour, so odd ranks are dark.
            int p = position + 1;

            if (isHighlighted == true)
            {
                // A highlighted row only gains the border; its background colour is not changed
                // here.
                border.SetActive(true);
            }
            else
            {
                border.SetActive(false);
                background.color = normalColor;

                if (p % 2 == 0)
                {
                    background.color = darkColor;
                }
            }
        }

        public void ConfigureWithFriendInfo(FBFriend info, int position)
        {
            Texture2D TEMP_Source = info.ProfilePic();
            position += 1;

            if (TEMP_Source != null)
            {
                // The sprite covers the whole texture, with its pivot at the bottom-left corner.
                profilePicture.sprite = UnityEngine.Sprite.Create(TEMP_Source, new Rect(0, 0, TEMP_Source.width, TEMP_Source.height), Vector2.zero);
            }
            else
            {
                Debug.LogError ("profilePic is null");
            }
            nameText.text = info.GetName();
            scoreText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(info.score);
            // Friend rows show the rank with a trailing period.
            positionText.text = position.ToString() + ".";
        }
    }
}
