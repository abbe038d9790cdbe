/*
 * Runs a bonus wheel with 8 slots spaced 45 degrees apart. Awake groups the slot indices by their
 * rarity label. OnEnable fills the slot icons from UdRunBonusManager and resets the arrow and
 * buttons. Spin makes a weighted choice of rarity, picks a slot within it, and starts SpinCO,
 * which turns the arrow onto that slot. SpinCO then grants the slot's bonus, updates the text and
 * swaps the spin button for the claim button. Slot positions rely on the arrow starting from the
 * rotation saved in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using PrideLin;
using Quavarel.Managers;
using System;

using EndlessEngine;

namespace UndeadCityRun
{
    public class UdBonusWheel : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve spinMotion;
        [SerializeField]
        private float timePerRotation = .75f;
        [SerializeField]
        private int minRotation = 5;
        [SerializeField]
        private int maxRotation = 8;
        [SerializeField]
        private float bounceTime = .2f;
        [SerializeField]
        private Text text;
        [SerializeField]
        private Button claimButton;
        [SerializeField]
        private Button spinButton;
        [SerializeField]
        private RectTransform ArrowPivot;

        [SerializeField]
        private List<Image> bonusIcons = new List<Image>();
        [SerializeField]
        private List<Text> bonusIconText = new List<Text>();

        /// <summary>
        /// One rarity label per wheel slot, in slot order; the label for slot i decides which
        /// weighted pool slot i joins.
        /// </summary>
        [SerializeField]
        private List<string> rarities = new List<string>();

        /// <summary>
        /// Bonus keys per slot as returned by the run bonus manager; SpinCO reads the winning one
        /// by slot index.
        /// </summary>
        private List<string> bonuses = new List<string>();

        private List<int> commonBonuses = new List<int>();
        private List<int> uncommonBonuses = new List<int>();
        private List<int> rareBonuses = new List<int>();


        /// <summary>
        /// Arrow rotation at load time. OnEnable restores it so that pos*45 in SpinCO measures from
        /// the same zero every time.
        /// </summary>
        private Quaternion initialQuaternion;

        void Awake()
        {
            initialQuaternion = ArrowPivot.localRotation;

            // Labels other than "Common", "Uncommon" and "Rare" leave their slot in no pool, so
            // that slot can never be chosen.
            for (int i = 0; i < rarities.Count; i++)
            {
                switch (rarities[i])
                {
                    case "Common":
                        commonBonuses.Add(i);
                        break;
                    case "Uncommon":
                        uncommonBonuses.Add(i);
                        break;
                    case "Rare":
                        rareBonuses.Add(i);
                        break;
                    default:
                        break;
                }
            }
        }

        void OnEnable()
        {
            bonuses = KoSingletonComponent<UdRunBonusManager>.Instance.GetRandomBonuses(rarities);
            for (int i = 0; i < bonuses.Count; i++)
            {
                EsPowerup bonus = KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[bonuses[i]];
                string filePath = "Art/Atlas/MainAtlas";
                // The icon atlas is MainAtlas unless the bonus names the Character or Background
                // atlas.
                if (bonus.iconAtlas == "Character")
                {
                    filePath = "Art/Atlas/CharacterRenderAtlas";
                }
                else if (bonus.iconAtlas == "Background")
                {
                    filePath = "Art/Atlas/BackgroundAtlas";
                }

                Sprite icon = KoAssetLoader.LoadSpriteFromAtlas(filePath, bonus.iconId);
                bonusIcons[i].sprite = icon;
                // An empty color string falls back to white, which hexToColor turns into opaque
                // white.
                if (!String.IsNullOrEmpty(bonus.iconColor))
                {                    
                    bonusIcons[i].color = hexToColor(bonus.iconColor);
                }
                else
                {
                    //Default icon color to white
                    bonusIcons[i].color = hexToColor("FFFFFF");
                }
                bonusIconText[i].text = bonus.iconText;
            }

            claimButton.gameObject.SetActive(false);
            spinButton.gameObject.SetActive(true);
            spinButton.interactable = true;
            ArrowPivot.localRotation = initialQuaternion;

            text.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_wheel_title");
        }

        public void Spin()
        {
            spinButton.interactable = false;

            KoEvents.DispatchEvent("BONUS_WHEEL_SPUN");

            // The three rarity weights are read from static data on every spin, so changing those
            // values affects the next spin without a reload.
            int commonWeight = System.Convert.ToInt32(KoSingletonManager<EsStaticData>.Instance.StaticData["RunBonusCommonWeight"]);
            int uncommonWeight = System.Convert.ToInt32(KoSingletonManager<EsStaticData>.Instance.StaticData["RunBonusUncommonWeight"]);
            int rareWeight = System.Convert.ToInt32(KoSingletonManager<EsStaticData>.Instance.StaticData["RunBonusRareWeight"]);

            int totalWeight = commonWeight + uncommonWeight + rareWeight;

            // The integer Range excludes its upper bound, so randNum runs from 1 to totalWeight
            // inclusive. With weights 60, 30 and 10, values 1–60 pick common, 61–90 uncommon and
            // 91–100 rare.
            int randNum = UnityEngine.Random.Range(1, totalWeight + 1);

            //position correlates the degrees to rotate to get to the right pos
            int bonusPos = 0;
            if (randNum <= commonWeight)
            {
                bonusPos = commonBonuses[UnityEngine.Random.Range(0, commonBonuses.Count)];
            }
            else if (randNum <= (commonWeight + uncommonWeight))
            {
                bonusPos = uncommonBonuses[UnityEngine.Random.Range(0, uncommonBonuses.Count)];
            }
            else
            {
                bonusPos = rareBonuses[UnityEngine.Random.Range(0, rareBonuses.Count)];
            }

            StartCoroutine(SpinCO(bonusPos));
        }

        private IEnumerator SpinCO(int pos)
        {
            // The integer Range excludes maxRotation, so with the defaults of 5 and 8 the arrow
            // makes 5, 6 or 7 full turns.
            int randomSpins = UnityEngine.Random.Range(minRotation, maxRotation);
            // Full turns plus 45 degrees per slot, e.g. 6 turns to slot 3 gives 2160 + 135 = 2295
            // degrees, applied as negative z below.
            float spins = (randomSpins * 360) + (pos * 45);

            Vector3 startingRotation = Vector3.zero;
            Vector3 targetRotation = new Vector3(0, 0, -1 * spins);

            Vector3 lastChange = Vector3.zero;

            // The duration scales with the number of turns, e.g. 0.75 s × 6 = 4.5 s.
            float totalTime = (timePerRotation * randomSpins);
            float timeElapsed = 0;
            while (timeElapsed <= totalTime)
            {
                Vector3 degreeChange = Vector3.Lerp(startingRotation, targetRotation, spinMotion.Evaluate(timeElapsed / totalTime));
                // Rotate is relative, so only the difference from the previous frame's curve value
                // is applied, and the total adds up to targetRotation.
                ArrowPivot.Rotate(degreeChange - lastChange);
                lastChange = degreeChange;

                timeElapsed += Time.deltaTime;
                yield return null;
            }

            //Add the bonus the player won
            string runBonus = bonuses[pos];
            // The chosen bonus is stored on the manager before the events fire, so listeners to
            // the events read the new value.
            KoSingletonComponent<UdRunBonusManager>.Instance.RunBonusPowerup = runBonus;

            KoEvents.DispatchEvent("RUN_BONUS_CHANGED");
            KoEvents.DispatchEvent("RUN_BONUS_AQUIRED");

            float rewardValue = 0;

            // Bonuses without a rewardId use their own value and are not awarded through the
            // reward manager. Others take the first reward item's value (0 if there is none) and
            // are awarded as a "Wheel Spin".
            if (String.IsNullOrEmpty(KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[runBonus].rewardId))
            {
                //Power ups that don't use the reward manager
                rewardValue = KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[runBonus].value;
            }
            else
            {
                EsReward reward = KoSingletonComponent<UdRewardManager>.Instance.GetRewards(KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[runBonus].rewardId, true);
                if (reward != null)
                {
                    if (reward.items.Count > 0)
                    {
                        rewardValue = reward.items[0].value;
                    }
                }


                KoSingletonComponent<UdRewardManager>.Instance.Award(KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[runBonus].rewardId, "Reward", "Wheel Spin");
            }

            // The description is filled with "amount" and "coins", where "coins" is the value
            // times the player's base credit multiplier.
            text.text = KoSingletonPrefab<KoLocalizationManager>.Instance.TranslateWithReplacements(KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[runBonus].descriptionId, new string[] { "amount", rewardValue.ToString(), "coins", (rewardValue * UdPlayerData.Instance.BaseCreditMultiplier).ToString() });

            // The icon bounce loops forever; Unity stops it when Claim deactivates this
            // GameObject.
            StartCoroutine(BounceIconCO(pos));

            Vector3 startingScale = text.rectTransform.localScale;
            Vector3 targetScale = startingScale * 1.2f;

            //Scale and bounce
            timeElapsed = 0;
            // The text grows to 1.2× over bounceTime and then shrinks back, and only after that
            // does the claim button replace the spin button.
            while (timeElapsed <= bounceTime)
            {
                text.rectTransform.localScale = Vector3.Lerp(startingScale, targetScale, timeElapsed / bounceTime);
                timeElapsed += Time.deltaTime;
                yield return null;
            }

            timeElapsed = 0;
            while (timeElapsed <= bounceTime)
            {
                text.rectTransform.localScale = Vector3.Lerp(targetScale, startingScale, timeElapsed / bounceTime);
                timeElapsed += Time.deltaTime;
                yield return null;
            }

            claimButton.gameObject.SetActive(true);
            spinButton.gameObject.SetActive(false);
        }

        private IEnumerator BounceIconCO(int pos)
        {
            float timeElapsed = 0;
            Vector3 startingScale = bonusIcons[pos].rectTransform.localScale;
            Vector3 targetScale = startingScale * 1.2f;

            while (true)
            {
                //Scale and bounce
                timeElapsed = 0;
                while (timeElapsed <= bounceTime)
                {
                    bonusIcons[pos].rectTransform.localScale = Vector3.Lerp(startingScale, targetScale, timeElapsed / bounceTime);
                    timeElapsed += Time.deltaTime;
                    yield return null;
                }

                timeElapsed = 0;
                while (timeElapsed <= bounceTime)
                {
                    bonusIcons[pos].rectTransform.localScale = Vector3.Lerp(targetScale, startingScale, timeElapsed / bounceTime);
                    timeElapsed += Time.deltaTime;
                    yield return null;
                }
            }
        }

        public void Claim()
        {
            //Turn this off after getting the reward
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes the RGB channels as two uppercase hex digits each and drops alpha, e.g.
        /// (255,136,0) becomes "FF8800".
        /// </summary>
        public static string colorToHex(Color32 color)
        {
            string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
            return hex;
        }

        /// <summary>
        /// Strips a "0x" or "#" prefix and parses RRGGBB, plus AA when 8 digits remain; otherwise
        /// alpha is 255. For example, "FF8800" gives opaque (255,136,0).
        /// </summary>
        public static Color hexToColor(string hex)
        {
            hex = hex.Replace("0x", "");
            hex = hex.Replace("#", "");
            byte a = 255;
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return new Color32(r, g, b, a);
        }
    }
}
