/*
 * A scene singleton that keeps the player's per-run tallies, score, run cash and score
 * multipliers, and pushes them to the HUD. Gameplay code reports kills, hits, pickups, jumps,
 * ducks and checkpoints through its public methods, and PLAYER_MOVED events add distance. Kills,
 * hits and movement are ignored while _enabled is false, and StartRun sets it false while
 * resetting the run. In-run score is scaled by CreateTotalScoreMultiplier divided by 100.
 * FinalScore rescales the raw Human-mode score by that multiplier plus the multiplier earned by
 * killing humans, and SendLeaderboardScore submits it with the run counters through a PlayFab
 * cloud script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quavarel.Managers;
using Quavarel.Utils;
using PrideLin;
using PrideLin.Social;
using KoNewtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using VacuumShaders.CurvedWorld;

namespace UndeadCityRun
{
    public class UdScoreManager : KoSingletonComponent<UdScoreManager>, KoEventListener
    {
        [SerializeField]
        private float _textOffsetY = 2.0f;

        private int _zombieKilled;
        private int _zombieKilledThisRun;
        private int _zombieKilledThisRunWithMurderVan;
        private int _humanKilledThisRun;
        private float _totalDistanceTraveled;
        private float _totalTimeTraveled;
        private int _checkpointsReached;
        private int _weaponsCollected;
        private int _powerupsCollected;
        private int _obstaclesDucked;
        private int _obstaclesJumped;
        /// <summary>
        /// Set by StartRun to true only in Human mode. Only then does movement add score.
        /// </summary>
        private bool _scoreDistance;
        private float _humanScore;
        /// <summary>
        /// The sum of score amounts before any multiplier, accumulated only in Human mode.
        /// FinalScore is based on it.
        /// </summary>
        private float _unmodifiedScore;
        private float _totalScore;
        /// <summary>
        /// Tracks score like _totalScore but is cleared by Revive.
        /// </summary>
        private float _scoreSinceDeath;
        /// <summary>
        /// Either 0 or 1, set by BeginDoubleKill and EndDoubleKill. Every (1 + _bonus) factor
        /// doubles while it is 1.
        /// </summary>
        private int _bonus;
        private int _runCash;
        /// <summary>
        /// Counts only run-cash gains that come from kills.
        /// </summary>
        private int _runCashThisRun;
        private int _runFirstAid;
        /// <summary>
        /// Makes RunComplete report once. It is reset only by a Human-mode StartRun.
        /// </summary>
        private bool _reportedEconomyThisRun;
        /// <summary>
        /// Grows by ScoreMultiplierBoost each time the human-kill quota is met. FinalScore adds it
        /// to the total multiplier.
        /// </summary>
        private float _zombieScoreMultiplier;
        /// <summary>
        /// Counts down with each human killed. When it reaches 0, the multiplier boost is triggered
        /// and the quota is refilled.
        /// </summary>
        private int _humansToKill;
        /// <summary>
        /// Grows by NeedHumansIncrease with each boost, so every quota is larger than the one
        /// before. With 10 humans per boost and an increase of 5, the quotas run 10, 15, 20.
        /// </summary>
        private int _extraHumans;
        private bool _enabled;
        /// <summary>
        /// Maps a power-up id to its upgrade level. StartRun replaces it with an empty dictionary.
        /// </summary>
        private Dictionary<string, int> _powerUpUpgradeLevels = new Dictionary<string, int>();

        /// <summary>
        /// The name of the PlayFab cloud script that receives the leaderboard request.
        /// </summary>
        private const string PLAYFAB_SUBMIT_LEADERBOARD_SCRIPT = "SubmitLeaderboardScore";
        /// <summary>
        /// Event names dispatched to listeners when a submission succeeds or fails.
        /// </summary>
        public const string PLAYFAB_SUBMIT_LEADERBOARD_SUCCESSFUL = "PlayFabSubmitLeaderboardSuccessful";
        public const string PLAYFAB_SUBMIT_LEADERBOARD_FAILED = "PlayFabSubmitLeaderboardFailed";

        public int ZombieKilled
        {
            get { return _zombieKilled; }
        }

        public int ZombieThisRunKilled
        {
            get { return _zombieKilledThisRun; }
        }
        
        public int ZombieThisRunKilledWithMurderVan
        {
            get { return _zombieKilledThisRunWithMurderVan; }
        }
        
        public int HumanThisRunKilled
        {
            get { return _humanKilledThisRun; }
        }

        public float TotalDistanceTraveled
        {
            get { return _totalDistanceTraveled; }
        }

        public float TotalTimeTraveled
        {
            get { return _totalTimeTraveled; }
        }

        public int CheckpointsReached
        {
            get { return _checkpointsReached; }
        }

        public int WeaponsCollected
        {
            get { return _weaponsCollected; }
        }

        public int PowerupsCollected
        {
            get { return _powerupsCollected; }
        }

        public int ObstaclesDucked
        {
            get { return _obstaclesDucked; }
        }

        public int ObstaclesJumped
        {
            get { return _obstaclesJumped; }
        }

        /// <summary>
        /// This and the other float-backed score properties floor their value, so 12.9 reads as 12.
        /// </summary>
        public int HumanScore
        {
            get { return Mathf.FloorToInt(_humanScore); }
        }

        public int UnmodifiedScore
        {
            get { return Mathf.FloorToInt(_unmodifiedScore); }
        }

        public int TotalScore
        {
            get { return Mathf.FloorToInt(_totalScore); }
        }

        public int ScoreSinceDeath
        {
            get { return Mathf.FloorToInt(_scoreSinceDeath); }
        }

        public int Bonus
        {
            get { return _bonus; }
        }

        public int RunCash
        {
            get { return _runCash; }
        }

        public int RunCashThisRun
        {
            get { return _runCashThisRun; }
        }

        public int RunFirstAid
        {
            get { return _runFirstAid; }
            set { _runFirstAid = value; }
        }

        public int ZombieScoreMultiplier
        {
            get { return Mathf.FloorToInt(_zombieScoreMultiplier); }
        }

        public int HumansToKill
        {
            get { return _humansToKill; }
        }

        public int ExtraHumans
        {
            get { return _extraHumans; }
        }

        /// <summary>
        /// True from a submission until either PlayFab callback runs. It is never set when the
        /// player is not logged in.
        /// </summary>
        public bool IsSendingLeaderboardScore { get; protected set; }

        /// <summary>
        /// Submits only while logged in to PlayFab, but the NEW_SCORE event below is dispatched in
        /// every case.
        /// </summary>
        public void SendLeaderboardScore()
        {
            if (KoSingletonManager<UdPlayFabManager>.Get.IsLoggedIn)
            {
                var request = new LeaderboardSubmitRequest();
                // The submitted score is FinalScore, which includes the human-kill multiplier,
                // rather than TotalScore.
                request.score = FinalScore();
                request.zombiesKilled = ZombieThisRunKilled;
                request.zombiesKilledWithMurderVan = ZombieThisRunKilledWithMurderVan;
                request.checkpointsReached = CheckpointsReached;
                request.weaponsCollected = WeaponsCollected;
                request.powerupsCollected = PowerupsCollected;
                request.obstaclesDucked = ObstaclesDucked;
                request.obstaclesJumped = ObstaclesJumped;

                IsSendingLeaderboardScore = true;

                KoSingletonManager<UdPlayFabManager>.Get.RunCloudScript(
                    PLAYFAB_SUBMIT_LEADERBOARD_SCRIPT,
                    request,
                    new KoPlayFabManager<UdPlayFabManager>.CloudScriptResultDelegate(OnSendLeaderboardScoreSuccessful),
                    new KoPlayFabManager<UdPlayFabManager>.CloudScriptErrorDelegate(OnSendLeaderboardScoreFailed));
            }

            // Dispatch score update for displaying final score in pregame menu
            KoEvents.DispatchEvent("NEW_SCORE");
        }

        /// <summary>
        /// The flag is cleared first so it resets even if parsing fails. Any exception inside the
        /// try, including from the dispatch calls, ends in the catch and a failure event.
        /// </summary>
        private void OnSendLeaderboardScoreSuccessful(ExecuteCloudScriptResult result)
        {
            try
            {
                IsSendingLeaderboardScore = false;

                var leaderboardSubmitResult = JsonConvert.DeserializeObject<LeaderboardSubmitResult>(result.FunctionResult.ToString());

                if (leaderboardSubmitResult.successful)
                {
                    KoLogger.Log("Successfully submitted leaderboard score");

                    // Event Dispatch
                    KoEvents.DispatchEvent(PLAYFAB_SUBMIT_LEADERBOARD_SUCCESSFUL, leaderboardSubmitResult);
                }
                else
                {
                    KoLogger.Log(string.Format("Failed to submitted leaderboard score. Reason: {0}", leaderboardSubmitResult.error));

                    // Event Dispatch
                    KoEvents.DispatchEvent(PLAYFAB_SUBMIT_LEADERBOARD_FAILED, leaderboardSubmitResult.error, leaderboardSubmitResult, null);
                }
            }
            catch
            {
                KoLogger.Log(string.Format("Failed to submitted leaderboard score. Reason: Unable to deserialize result"));
                KoEvents.DispatchEvent(PLAYFAB_SUBMIT_LEADERBOARD_FAILED, "Unable to deserialize result", null, null);
            }
        }

        private void OnSendLeaderboardScoreFailed(PlayFabError error)
        {
            IsSendingLeaderboardScore = false;
            KoLogger.Log(string.Format("Failed to submitted leaderboard score. Reason: {0}, {1}", error.Error, error.ErrorMessage));

            // Event Dispatch
            KoEvents.DispatchEvent(PLAYFAB_SUBMIT_LEADERBOARD_FAILED, error.ErrorMessage, null, error);
        }

        /// <summary>
        /// Works from the difference to the current run cash. A positive difference is added to the
        /// player's coins right away, but only kill-sourced gains count toward _runCashThisRun and
        /// raise RUN_CASH_CHANGED. For example, going from 30 to 45 through a kill adds 15 coins. A
        /// lower value, such as 0 from StartRun, removes no coins. The HUD is updated in every
        /// case.
        /// </summary>
        public void setRunCash(int value, E_RuncashSource source)
        {
            int change = value - _runCash;

            if (change > 0)
            {
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem("coins", change, false);
                if (source == E_RuncashSource.Kill)
                {
                    _runCashThisRun += change;
                    KoEvents.DispatchEvent("RUN_CASH_CHANGED", change, _runCashThisRun);
                }
            }

            _runCash = value;

            KoSingletonComponent<UdHudManager>.Instance.UpdateRunCash(_runCash);

        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        protected override void Start()
        {
            base.Start();
            // Listeners are registered here and all removed together in OnDestroy through
            // KoEvents.RemoveListener(this).
            KoEvents.RegisterEventListener("PLAYER_MOVED", this, OnPlayerMoved);
            KoEvents.RegisterEventListener("loginComplete", this, OnFBLogin);
            KoEvents.RegisterEventListener("CLIP_OBSTACLE", this, OnStumble);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KoEvents.RemoveListener(this);
        }

        public void StashCash()
        {
        }

        public void KillHuman()
        {
            bool multiplierIncreased = false;

            if (!_enabled) return;

            // Counts the human as a kill through KillZombie, with no floating text. That call acts
            // only outside Zombie mode, so in Zombie mode the kill earns no coins and only the
            // quota below changes.
            KillZombie("Human", Vector3.zero, false);
            _humansToKill--;
            _humanKilledThisRun++;

            if (_humansToKill <= 0)
            {
                // The value sent is computed before the boost is added. With a boost of 1 and a
                // current multiplier of 2, it sends 2 and the multiplier becomes 3.
                KoEvents.DispatchEvent("SCORE_MULTIPLIER_INCREASE", Mathf.FloorToInt(_zombieScoreMultiplier / KoSingletonPrefab<UdGameManager>.Instance.Settings.PlayerSettings.ScoreMultiplierBoost));
                _extraHumans += KoSingletonPrefab<UdGameManager>.Instance.Settings.PlayerSettings.NeedHumansIncrease;
                _zombieScoreMultiplier += KoSingletonPrefab<UdGameManager>.Instance.Settings.PlayerSettings.ScoreMultiplierBoost;
                // The new quota is the base count plus every increase earned so far.
                _humansToKill = KoSingletonPrefab<UdGameManager>.Instance.Settings.PlayerSettings.HumansPerScoreMultiplierBoost + _extraHumans;

                multiplierIncreased = true;
            }

            UpdateHUD(true,multiplierIncreased);
        }

        /// <summary>
        /// Acts only when the game mode is not Zombie. A double kill counts as 2 kills in every
        /// tally.
        /// </summary>
        public void KillZombie(string zombieName, Vector3 pPosition, bool pShowText = true)
        {
            if (!_enabled) return;
            if (KoSingletonPrefab<UdGameManager>.Instance.GameMode != E_GameMode.Zombie)
            {
                int multiplier = 1 + _bonus;
                _zombieKilled += multiplier;
                _zombieKilledThisRun += multiplier;

                if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
                {
                    _zombieKilledThisRunWithMurderVan += multiplier;
                }

                int bonusCoins = 0;
                // Enemies with no settings entry give no bonus coins.
                if (KoSingletonPrefab<UdGameManager>.Instance.Settings.ZombieEnemiesSettings.ContainsKey(zombieName))
                    bonusCoins = Convert.ToInt32(KoSingletonPrefab<UdGameManager>.Instance.Settings.ZombieEnemiesSettings[zombieName].BonusCoins);


                // Adds the base coin value, the enemy's bonus coins and the zombie_coins run
                // bonus, then multiplies by (1 + _bonus) and the player's credit multiplier. For
                // example, (2 + 1 + 0) × 2 × 3 = 18 for a double kill.
                int toAdd = (KoSingletonPrefab<UdGameManager>.Instance.CoinsValue + bonusCoins + Convert.ToInt32(KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("zombie_coins"))) * (1 + _bonus) * KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier;
                setRunCash(RunCash + toAdd, E_RuncashSource.Kill);

                if (pShowText)
                {
                    // Both ends of the floating text are mapped through the curved-world
                    // controller's TransformPoint before they go to the HUD.
                    var textFrom = CurvedWorld_Controller.get.TransformPoint(pPosition);
                    var textTo = CurvedWorld_Controller.get.TransformPoint(pPosition + Vector3.up * _textOffsetY);
                    KoSingletonComponent<UdHudManager>.Instance.ShowFloatingText(toAdd.ToString(), textFrom, textTo);
                }
            }
        }

        /// <summary>
        /// Adds the player's base multiplier, the character bonus when the character's bonus type
        /// is score-multiplier addition, and the score_multiplier run bonus. The result is in
        /// percent, so 100 + 20 + 0 gives 120.
        /// </summary>
        public float CreateTotalScoreMultiplier()
        {
            float playerBaseScoreMultiplier = KoSingletonPrefab<UdPlayerData>.Instance.ScoreMultiplier;
            float characterBonus = 0.0f;
            if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.SCORE_MULTIPLIER_ADDITION)
            {
                characterBonus += KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount;
            }

            return playerBaseScoreMultiplier + characterBonus + KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("score_multiplier");
        }

        private void IncrementScore(float pAmount)
        {
            float totalScoreMultiplier = CreateTotalScoreMultiplier();

            // Dividing by 100 applies the percent multiplier. An amount of 10 at 150 adds 15.
            _totalScore += pAmount * totalScoreMultiplier / 100.0f;
            _scoreSinceDeath += pAmount * totalScoreMultiplier / 100.0f;

            // Only Human mode feeds the raw score, so scoring in other modes does not change
            // FinalScore.
            if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Human)
            {
                _humanScore = _totalScore;
                _unmodifiedScore += pAmount;
            }
        }

        public int FinalScore()
        {
            var totalScoreMultiplier = CreateTotalScoreMultiplier();

            // Uses the current multipliers rather than the ones in effect when each point was
            // scored. A raw score of 1000 with a total of 120 and a human-kill multiplier of 5
            // gives 1000 × 125 / 100 = 1250.
            return Mathf.FloorToInt((_unmodifiedScore * (totalScoreMultiplier + _zombieScoreMultiplier) / 100f));
        }

        public void HitZombie(int pAmount)
        {
            if (!_enabled) return;

            // The zombie_score run bonus is a factor here, not an addend, so it scales the whole
            // hit score.
            IncrementScore(((pAmount * KoSingletonPrefab<UdGameManager>.Instance.Settings.ZombieSettings.ScorePerHit *
                            KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("zombie_score"))) * (1 + _bonus));

            UpdateHUD(true);
        }

        public void BeginDoubleKill()
        {
            _bonus = 1;
        }

        public void EndDoubleKill()
        {
            _bonus = 0;
        }

        public void WeaponPickup()
        {
            _weaponsCollected++;
        }

        public void PowerupPickup()
        {
            _powerupsCollected++;
        }

        public void Duck()
        {
            _obstaclesDucked++;
        }

        public void Jump()
        {
            _obstaclesJumped++;
        }

        public void ReachCheckpoint()
        {
            _checkpointsReached++;
        }

        public void Revive()
        {
            _scoreSinceDeath = 0.0f;
        }

        /// <summary>
        /// Returns CoinsValue × kills × credit multiplier and zeroes the kill count, so a second
        /// call returns 0 until more kills are made. For example, 2 × 10 × 3 = 60.
        /// </summary>
        public int ConvertToCoins()
        {
            UdGameManager gmSingleton = KoSingletonPrefab<UdGameManager>.Instance;
            int baseCoins = gmSingleton.CoinsValue;
            int baseMoney = baseCoins * _zombieKilled;
            _zombieKilled = 0;

            return baseMoney * KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier;
        }

        /// <summary>
        /// Updates the hud
        /// </summary>
        /// <param name="pAnimated">Should the update be animanted</param>
        private void UpdateHUD(bool pAnimated, bool updateMultiplier = false)
        {
            // In Zombie mode the HUD score slot shows the humans still needed rather than points.
            // The multiplier display changes only when a boost was just earned.
            if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
            {
                KoSingletonComponent<UdHudManager>.Instance.UpdateScore(_humansToKill, pAnimated);

                if (updateMultiplier)
                {
                    var desiredValue = Mathf.RoundToInt(CreateTotalScoreMultiplier());
                    KoSingletonComponent<UdHudManager>.Instance.UpdateScoreMultiplier(desiredValue, Mathf.FloorToInt(_zombieScoreMultiplier), pAnimated);
                }
            }
            else
            {
                KoSingletonComponent<UdHudManager>.Instance.UpdateScore(Mathf.FloorToInt(_totalScore), pAnimated); 
            }
        }

        /// <summary>
        /// Called between runs. Run cash, raw and human score, zombie kills this run, first aid and
        /// the economy flag reset only in Human mode, so they carry over into a Zombie-mode run
        /// that follows.
        /// </summary>
        public void StartRun()
        {
            _zombieKilled = 0;
            _zombieKilledThisRunWithMurderVan = 0;
            _totalDistanceTraveled = 0.0f;
            _totalTimeTraveled = 0.0f;
            _checkpointsReached = 0;
            _weaponsCollected = 0;
            _powerupsCollected = 0;
            _obstaclesDucked = 0;
            _obstaclesJumped = 0;
            _powerUpUpgradeLevels = new Dictionary<string, int>();
            _scoreDistance = KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Human;
            _totalScore = 0.0f;
            _scoreSinceDeath = 0.0f;
            // Scoring stays off until Enabled is set to true.
            _enabled = false;

            if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Human)
            {
                // Because the target is lower or equal, no coins are added. This only clears the
                // HUD and the stored value.
                setRunCash(0, E_RuncashSource.Clear);
                _humanScore = 0.0f;
                _unmodifiedScore = 0.0f;
                _zombieKilledThisRun = 0;
                _runCashThisRun = 0;
                _runFirstAid = 0;
                _reportedEconomyThisRun = false;
            }

            _humansToKill = KoSingletonPrefab<UdGameManager>.Instance.Settings.PlayerSettings.HumansPerScoreMultiplierBoost;
            _humanKilledThisRun = 0;
            _zombieScoreMultiplier = 0;
            _extraHumans = 0;

            UpdateHUD(false);
        }

        public void RunComplete()
        {
            // The economy event is sent once per run, however often this is called.
            if (!_reportedEconomyThisRun)
            {
                KoEvents.DispatchEvent("In_Game_Economy", "Run Cash", "coins and first aid kit", RunCash, RunFirstAid, "Run Completed");
                _reportedEconomyThisRun = true;
            }
        }

        /// <summary>
        /// Get the current powerup upgrade level
        /// </summary>
        /// <param name="pPowerUp">Id of powerup</param>
        /// <returns>Current level of powerup</returns>
        public int GetItemUpgradeLevel(string pPowerUp)
        {
            // A power-up that is not yet known is added with level 0, so reading a level also
            // creates its entry.
            int retValue = 0;
            if (_powerUpUpgradeLevels.ContainsKey(pPowerUp))
            {
                retValue = _powerUpUpgradeLevels[pPowerUp];
            }
            else
            {
                _powerUpUpgradeLevels.Add(pPowerUp, 0);
            }
            return retValue;
        }

        /// <summary>
        /// Sets the upgrade level for a powerup
        /// </summary>
        /// <param name="pPowerUp">Id of powerup</param>
        /// <param name="pLevel">New level</param>
        public void SetItemUpgradeLevel(string pPowerUp, int pLevel)
        {
            // Adds the power-up or overwrites its level.
            if (_powerUpUpgradeLevels.ContainsKey(pPowerUp))
            {
                _powerUpUpgradeLevels[pPowerUp] = pLevel;
            }
            else
            {
                _powerUpUpgradeLevels.Add(pPowerUp, pLevel);
            }
        }

        private void OnPlayerMoved(EventParamsInfo epi)
        {
            if (!_enabled) return;
            // Index 1 holds the distance and index 2 the time of this move.
            float distance = epi.GetObjectAtIndex<float>(1);
            float time = epi.GetObjectAtIndex<float>(2);

            _totalDistanceTraveled += distance;
            _totalTimeTraveled += time;

            // Distance and time are always accumulated while enabled, but they add score only in
            // Human mode. For example, 5 m at a ScorePerMeter of 10 gives 50 before the
            // multiplier.
            if (_scoreDistance)
            {
                IncrementScore(distance * KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.ScorePerMeter);
                UpdateHUD(false);
            }
        }

        private void OnFBLogin(EventParamsInfo epi)
        {
            StartCoroutine(SynchronizeScore());
        }

        private IEnumerator SynchronizeScore()
        {
            // Checks once per frame, with no time limit, until the Facebook manager, its user and
            // the user's score are all available.
            while (KoFacebookManager.Get == null || 
                    KoFacebookManager.Get.GetUser() == null || 
                    KoFacebookManager.Get.GetUser().IsScoreLoaded() == false)
            {
                yield return new WaitForEndOfFrame();
            }
            int fbHighScore = KoFacebookManager.Get.GetUser().score;
            int localHighScore = (int)KoSingletonPrefab<UdPlayerData>.Instance.getStatVal("HighScore");

            // The higher score wins. A higher local score is sent to Facebook, a higher Facebook
            // score replaces the local HighScore, and equal scores change nothing.
            if (fbHighScore < localHighScore)
            {
                KoFacebookManager.Get.SendScore(localHighScore, null);
            }
            else if (fbHighScore > localHighScore)
            {
                KoSingletonPrefab<UdPlayerData>.Instance.setStatVal("HighScore", fbHighScore);
            }
        }

        public void ChangeScoreMultiplier(int pAmount)
        {
            // Changes the player's stored base multiplier, which every later score calculation
            // uses. The HUD then shows the floored total with 0 for the human-kill part.
            KoSingletonPrefab<UdPlayerData>.Instance.ScoreMultiplier += pAmount;

            float totalScoreMultiplier = CreateTotalScoreMultiplier();
            KoSingletonComponent<UdHudManager>.Instance.UpdateScoreMultiplier(Mathf.FloorToInt(totalScoreMultiplier), 0,false);
        }

        private void OnStumble(EventParamsInfo epi)
        {
        }
    }
}
