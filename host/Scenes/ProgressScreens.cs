// The progress screens of the "Main Menu" scene: the stats and achievements panels, the bonus wheel popup, and the claim
// button of the checkpoint's missions panel.
using System.Collections.Generic;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class ProgressScreens
    {
        // The wheel's eight slots (45 degrees each) by rarity; the wheel draws a bonus of that rarity for each.
        private static readonly string[] Slots = { "Common", "Common", "Uncommon", "Common", "Rare", "Common", "Uncommon", "Uncommon" };

        // The landing page's buttons open the stats and achievements panels (the game names no opener for them), each
        // panel's close button hides it again; the page's wheel and spin buttons play the ad that opens the wheel popup.
        public static void Menu(GameObject menu, GameObject landing, LandingPage page)
        {
            Panel<UdStatsPanel>(menu, landing, "Stats", "statTab", "UI/StatTab");
            Panel<UdAchievementsPanel>(menu, landing, "Achievements", "achievmentTab", "UI/AchievementTab");
            SceneKit.Set(page, "wheelPopup", Wheel(landing));
            foreach (string button in new[] { "wheelButton", "spinButton" })
            {
                ((Button)SceneKit.Get(page, button)).onClick.AddListener(page.OnClickSpinWheel);
            }
        }

        // A panel listing its tab prefab (it builds the tabs each time it shows), closed until its button opens it. The
        // button registers it with the HUD's back-button stack (the back key hides it), its close button the landing page.
        private static void Panel<T>(GameObject menu, GameObject landing, string name, string tabField, string tabPath) where T : MonoBehaviour
        {
            GameObject panel = SceneKit.Child(menu, name + "Panel", false);
            SceneKit.Set(SceneKit.Add<T>(panel), tabField, Resources.Load<GameObject>(tabPath));
            Button open = SceneKit.ButtonNamed(landing, name + "Button");
            open.onClick.AddListener(() => panel.SetActive(true));
            open.onClick.AddListener(SceneKit.Closer(panel).AssignClose);
            Button close = SceneKit.ButtonNamed(panel, name + "Close");
            close.onClick.AddListener(() => panel.SetActive(false));
            close.onClick.AddListener(landing.GetComponent<UdCloserAssigner>().AssignClose);
        }

        // The wheel popup: a title, the slots' icons and texts, the arrow, the spin button and, once spun, the claim button.
        private static GameObject Wheel(GameObject landing)
        {
            GameObject popup = SceneKit.Child(landing, "WheelPopup", false);
            UdBonusWheel wheel = SceneKit.Add<UdBonusWheel>(popup);
            SceneKit.Set(wheel, "rarities", new List<string>(Slots));
            var icons = new List<Image>();
            var texts = new List<Text>();
            for (int i = 0; i < Slots.Length; i++)
            {
                GameObject slot = SceneKit.Child(popup, "Slot" + i);
                icons.Add(SceneKit.Add<Image>(slot));
                texts.Add(SceneKit.Label(slot, "SlotText"));
            }
            SceneKit.Set(wheel, "bonusIcons", icons);
            SceneKit.Set(wheel, "bonusIconText", texts);
            SceneKit.Set(wheel, "text", SceneKit.Label(popup, "WheelText"));
            SceneKit.Set(wheel, "ArrowPivot", SceneKit.Child(popup, "ArrowPivot").GetComponent<RectTransform>());
            // Eased out as a wheel slows down, ending on the slot.
            SceneKit.Set(wheel, "spinMotion", new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f)));
            Button spin = SceneKit.ButtonNamed(popup, "WheelSpin");
            spin.onClick.AddListener(wheel.Spin);
            SceneKit.Set(wheel, "spinButton", spin);
            Button claim = SceneKit.ButtonNamed(popup, "WheelClaim");
            claim.onClick.AddListener(wheel.Claim);
            SceneKit.Set(wheel, "claimButton", claim);
            return popup;
        }

        // With every mission of the set done the checkpoint's missions panel shows its claim button in place of continue;
        // the claim plays the rewards through and gives continue back. The reward pop is the panel's own, not pooled.
        public static void Claim(UdMissionsPanel missions)
        {
            Button claim = SceneKit.ButtonNamed(missions.gameObject, "MissionsClaim");
            claim.onClick.AddListener(missions.ClaimMissions);
            SceneKit.Set(missions, "_claimButton", claim);
            SceneKit.Set(missions, "showClaimButton", true);
            SceneKit.Wire(missions);
            SceneKit.Set(SceneKit.Get(missions, "_popReward"), "_returnToPool", false);
        }
    }
}
