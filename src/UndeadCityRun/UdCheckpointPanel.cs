/*
 * Runs a chain of sub-panels. Show hides them all and starts a coroutine that shows one at a time,
 * advancing only when ContinueCP or Escape sets toShop, and after the last one asks the game
 * manager to go shopping. Awake precomputes two checkpoint speeds from the configured durations.
 * Show tells the game manager which speed to use, depending on whether all active missions are
 * complete. Hide closes every sub-panel and the shop and stops the coroutine.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdCheckpointPanel : UdPanelBase
    {
        [SerializeField]
        private UdPanelBase[] _panels = null;

        [SerializeField]
        private UdPanelBase _shopPanel = null;

        private bool toShop = false;

        private KoCoroutine _displayScreenCoroutine;
        private int _currentScreenIndex;

        [SerializeField]
        protected float _shopDelay = 1f;

        private void Awake()
        {
            _displayScreenCoroutine = new KoCoroutine(this);

            UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
            UdGameplaySettings gameplaySettings = gameManager.Settings.GameplaySettings;
            // With mission duration 4, panel duration 2 and 3 panels, the completed-mission speed
            // spreads CHECKPOINT_LENGTH over 4 + 2 × 2 = 8 seconds and the normal speed over 2 × 3
            // = 6 seconds.
            float duration = gameplaySettings.CheckpointMissionDuration + (gameplaySettings.CheckpointPanelDuration * (_panels.Length - 1));
            gameManager.MissionCompletedCheckpointSpeed = UdConstants.CHECKPOINT_LENGTH / duration;
            gameManager.NormalCheckpointSpeed = UdConstants.CHECKPOINT_LENGTH / (gameplaySettings.CheckpointPanelDuration * _panels.Length);
        }

        public override void Show()
        {
            base.Show();

            toShop = false;
            for (int i = 0; i < _panels.Length; i++)
            {
                _panels[i].gameObject.SetActive(false);
            }

            _currentScreenIndex = 0;

            UdPlayerData platerData = KoSingletonPrefab<UdPlayerData>.Instance;
            int nbCurrentRunMissionCompleted = platerData.CompletedMissions.Count;
            int nbCurrentRunMissionTotal = platerData.ActiveMissions.Count;

            // Counts as completed when active missions are no more than completed ones, which
            // includes having no active missions.
            bool latestMissionCompleted = nbCurrentRunMissionTotal <= nbCurrentRunMissionCompleted;

            UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
            UdGameplaySettings gameplaySettings = gameManager.Settings.GameplaySettings;
            _displayScreenCoroutine.Start(DisplayScreen(gameplaySettings.CheckpointPanelDuration, latestMissionCompleted ? gameplaySettings.CheckpointMissionDuration : gameplaySettings.CheckpointPanelDuration), true);
            gameManager.SetCheckpointSpeed(latestMissionCompleted);
        }

        public void Close()
        {
            KoSingletonPrefab<UdGameManager>.Instance.EndShopping();
        }

        public override void Hide()
        {
            base.Hide();

            foreach (UdPanelBase panel in _panels)
            {
                panel.Hide();
            }

            _shopPanel.Hide();

            if (_displayScreenCoroutine != null)
            {
                _displayScreenCoroutine.Stop();
            }
        }

        private void Update()
        {
            // Escape advances the panels while the shop is hidden and ends shopping once the shop
            // is shown.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (!_shopPanel.isActiveAndEnabled)
                    ContinueCP();
                else
                    Close();
            }

        }

        public void ContinueCP()
        {
            toShop = true;
        }



        #region COROUTINES

        private System.Collections.IEnumerator DisplayScreen(float pPanelDuration, float pMissionDuration)
        {
            UdPanelBase panel = _panels[_currentScreenIndex];
            panel.Show();


            // Waits a frame at a time until ContinueCP sets toShop; the flag is cleared right
            // after, so the next panel waits again.
            while (!toShop)
            {
                yield return null;
            }

            toShop = false;
            Resources.UnloadUnusedAssets();
            panel.Hide();
            _currentScreenIndex++;

            if (_currentScreenIndex < _panels.Length)
            {
                // Restarts itself for the next panel instead of looping inside one coroutine.
                _displayScreenCoroutine.Start(DisplayScreen(pPanelDuration, pMissionDuration), true);
            }
            else
            {

                KoSingletonPrefab<UdGameManager>.Instance.GoShopping();
            }
        }

        public void ShowShop()
        {
            _shopPanel.Show();
        }

        #endregion
    }
}
