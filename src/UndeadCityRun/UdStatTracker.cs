using PrideLin;
using Quavarel;
using UnityEngine;


namespace UndeadCityRun {
	public class UdStatTracker : KoSingletonPrefab<UdStatTracker>, KoEventListener {
        public const string STAT_CHANGED = "STAT_CHANGED_";

        private bool initialized;
        public bool Initialized { get { return initialized; } }

		void Start () {
			KoEvents.RegisterEventListener("INVENTORY_CHANGE", this, OnCoinCollected);
			KoEvents.RegisterEventListener("RUN_CASH_CHANGED", this, OnRunCashCollected);
			KoEvents.RegisterEventListener("PLAYER_KILLED", this, OnPlayerDeath);
			KoEvents.RegisterEventListener("PLAYER_REVIVED", this, OnPlayerRevive);
			KoEvents.RegisterEventListener("NEW_SCORE", this, OnNewScore);
			KoEvents.RegisterEventListener("ENEMY_DAMAGED", this, OnEnemyDamaged);
			KoEvents.RegisterEventListener("PLAYER_MOVED", this, OnPlayerMoved);
			KoEvents.RegisterEventListener("GENERAL_MISSION_COMPLETED", this, OnMissionCompleted);
			KoEvents.RegisterEventListener("GENERAL_MISSION_SET_COMPLETED", this, OnMissionSetCompleted);
			KoEvents.RegisterEventListener("ACHIEVEMENT_CLAIMABLE", this, OnAchievementCompleted);
			KoEvents.RegisterEventListener("CHECKPOINT_REACHED", this, OnCheckpointReached);
			KoEvents.RegisterEventListener("WEAPON_AQUIRED", this, OnWeaponPickup);
			KoEvents.RegisterEventListener("POWERUP_AQUIRED", this, OnPowerupPickup);
			KoEvents.RegisterEventListener("SPECIAL_WEAPON_AQUIRED", this, OnPowerupPickup);
			KoEvents.RegisterEventListener("DUCK_OBSTACLE", this, OnDuck);
			KoEvents.RegisterEventListener("JUMP_OBSTACLE", this, OnJump);
			KoEvents.RegisterEventListener("CLIP_OBSTACLE", this, OnStumble);
			KoEvents.RegisterEventListener("ZOMBIFIED", this, OnZombified);
            KoEvents.RegisterEventListener("HUMAN_EATEN", this, OnHumanEaten);
            KoEvents.RegisterEventListener("CONSECUTIVE_DAYS_LOGGED_IN", this, OnDaysLoggedIn);
            KoEvents.RegisterEventListener("BONUS_WHEEL_SPUN", this, OnBonusWheelSpun);

            // Tells other code that the listeners are in place, so events raised before this point
            // are not counted.
            initialized = true;
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // Removes every registration this object made, so a destroyed tracker gets no further
            // events.
            KoEvents.RemoveListener(this);
        }

        private void IncrementStat(string stat, float amount = 1f, string statParameter = "") {
			KoSingletonPrefab<UdPlayerData>.Instance.incrementStat(stat,amount);

			KoEvents.DispatchEvent(STAT_CHANGED + stat + statParameter, stat, amount, statParameter);
		}

		private void IncrementStatIfPlayer(GameObject gameObject, string stat, float amount = 1f, string statParameter = "") {
			if (gameObject.CompareTag("Player")) {
				KoSingletonPrefab<UdPlayerData>.Instance.incrementStat(stat,amount);

				KoEvents.DispatchEvent(STAT_CHANGED + stat + statParameter, stat, amount, statParameter);
			}
		}

        // Set the stat, and calculate the amount that changed
        private void SetStat(string stat, float newAmount, string statParameter="") {
            float curAmount = KoSingletonPrefab<UdPlayerData>.Instance.getStatVal(stat);

            KoSingletonPrefab<UdPlayerData>.Instance.setStatVal(stat, newAmount);

            float changeAmount = newAmount - curAmount;

            KoEvents.DispatchEvent(STAT_CHANGED + stat + statParameter, stat, changeAmount, statParameter);
        }

		/// <summary>
		/// Static so that callers outside the tracker can record bests. Equal or lower values
		/// change nothing and send no event.
		/// </summary>
		public static void SetStatIfHigher(string stat, float newAmount, string statParameter="") {
            float curAmount = KoSingletonPrefab<UdPlayerData>.Instance.getStatVal(stat);

			// if new stat is bigger, set it
            if (newAmount > curAmount) {
                KoSingletonPrefab<UdPlayerData>.Instance.setStatVal(stat, newAmount);

                float changeAmount = newAmount - curAmount;

                KoEvents.DispatchEvent(STAT_CHANGED + stat + statParameter, stat, changeAmount, statParameter);
            }
		}

		private void OnCoinCollected(EventParamsInfo epi){
			string cType = epi.GetObjectAtIndex<string>(0);	//Coin type
			int cVal = epi.GetObjectAtIndex<int>(1);	//how much was it worth
			// Only amounts above zero are split into bought and earned; amounts below zero count
			// as spending or use.
			bool bought = epi.GetObjectAtIndex<bool>(2);	//was it bought or found + only for credits spending is possible

            if (cType == "coins") {
				if (cVal > 0) {
					IncrementStat("CoinsWealth", cVal);

					if (bought) {
                        IncrementStat("CoinsBought", cVal);
                    } else {
                        IncrementStat("CoinsEarned", cVal);
                    }
				} else if (cVal < 0) {
                    // Spending arrives as a negative change and is stored as a positive amount.
                    IncrementStat("CoinsSpent", (-1 * cVal));
                }
			}else if (cType == "first aid kit") {
				if (cVal > 0) {
					if (bought) {
                        IncrementStat("MedkitsBought", cVal);
                    } else {
                        IncrementStat("MedkitsEarned", cVal);
                    }
				} else if (cVal < 0) {
                    IncrementStat("MedkitsUsed", (-1 * cVal));
                }
            }
		}

		private void OnRunCashCollected(EventParamsInfo epi) {
			int amount = epi.GetObjectAtIndex<int>(0);	//Get amount added
			int total = epi.GetObjectAtIndex<int>(1);	//Get new total

			// Increment stat by newly acquired amount (will be negative when spent)
			if (amount > 0) {
                IncrementStat("RunCashCollected", amount);
			}

			// Update max Run Cash collected if the new total is higher
			SetStatIfHigher("MaxRunCashCollected", total);
		}

		private void OnPlayerMoved(EventParamsInfo epi) {
			// Index 0 of the event data is not used here.
			float distance = epi.GetObjectAtIndex<float>(1); //Get distance moved
			float time = epi.GetObjectAtIndex<float>(2); //Get time moved

			IncrementStat("DistanceTraveled", distance);

			// Update max distance traveled as they cross the event horizon
			SetStatIfHigher("MaxDistanceTraveled", KoSingletonComponent<UdScoreManager>.Instance.TotalDistanceTraveled);
			
			// Add to distance traveled in Zombie mode
			if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie) {
				IncrementStat("DistanceTraveledZombie", distance);
			}

            // Add to distance traveled in murder van
			if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan) {
				IncrementStat("DistanceTraveledMurderVan", distance);
			}
				
			// Add to playtime
			IncrementStat("TimePlayed", time);

			// Update max playtime as they cross the event horizon
			SetStatIfHigher("MaxTimePlayed", KoSingletonComponent<UdScoreManager>.Instance.TotalTimeTraveled);
		}

		private void OnEnemyDamaged(EventParamsInfo epi) {
			UdZombie damaged = epi.GetObjectAtIndex<UdZombie>(0); //Get zombie that was damaged
			bool fatalHit = epi.GetObjectAtIndex<bool>(3);

			// if fatal shot outside of zombie mode, count it
			if (fatalHit && KoSingletonPrefab<UdGameManager>.Instance.GameMode != E_GameMode.Zombie) {
                // Increment zombies killed
                float zombiesKilled = 1;

                // Increment zombies killed by number of zombies, for double kills
                float doubleKills = KoSingletonComponent<UdScoreManager>.Instance.Bonus;
                // Bonus counts the extra zombies in a double kill; for example, a Bonus of 1
                // records 2 kills.
                zombiesKilled += doubleKills;

                IncrementStat("ZombiesKilled", zombiesKilled);

                // Set max zombies killed in a run
                SetStatIfHigher("MaxZombiesKilled", KoSingletonComponent<UdScoreManager>.Get.ZombieThisRunKilled + zombiesKilled);
				
				//count zombies killed with doubler
				if (KoSingletonComponent<UdScoreManager>.Instance.Bonus > 0) {
					IncrementStat("ZombiesKilledWithDoubleKill", zombiesKilled);
                }

                // Stat Count: Specific Zombie Types
                switch (damaged.ZombieType) {
                    case E_ZombieType.Regular:
                        IncrementStat("RegularZombiesKilled", zombiesKilled);
                        break;
                    case E_ZombieType.Runner:
                        IncrementStat("RunningZombiesKilled", zombiesKilled);
                        break;
                    case E_ZombieType.Tall:
                        IncrementStat("TallZombiesKilled", zombiesKilled);
                        break;
                    case E_ZombieType.Armor:
                        IncrementStat("ArmoredZombiesKilled", zombiesKilled);
                        break;
                    case E_ZombieType.Shooter:
                        IncrementStat("ShooterZombiesKilled", zombiesKilled);
                        break;
                    case E_ZombieType.Fly:
                        IncrementStat("HangingZombiesKilled", zombiesKilled);
                        break;
                    case E_ZombieType.Crawler:
                        IncrementStat("CrawlingZombiesKilled", zombiesKilled);
                        break;
                }

                // Stat Count: Zombie kill types (Guns, Melee)
                switch (damaged.LastDamageType) {

                    // Weapons (Guns, Melee)
                    case E_DamageType.Weapon:
                        UdWeapon usedWeapon = damaged.LastWeaponDamage;

                        // Last hit needs to accurately be specified to count these
                        if (usedWeapon != null) {
                            // Special weapons are checked first, so a special melee weapon counts
                            // only as a special kill.
                            if (usedWeapon.IsSpecial) {
                                IncrementStat("ZombiesKilledWithSpecial", zombiesKilled);
                            }
                            else if (usedWeapon.WeaponType == (int)E_WeaponType.OneHanded) {
                                IncrementStat("ZombiesKilledWithOneHand", zombiesKilled);
                                IncrementStat("ZombiesKilledWithMelee", zombiesKilled);
                            } else if (usedWeapon.WeaponType == (int)E_WeaponType.TwoHanded) {
                                IncrementStat("ZombiesKilledWithTwoHand", zombiesKilled);
                                IncrementStat("ZombiesKilledWithMelee", zombiesKilled);
                            }
                        }
                        break;
						
				    // Bullets (Guns)
                    case E_DamageType.Bullet:
						// Bullet kills while the boombox is active count as boombox kills, not
						// ranged kills.
						if(KoSingletonPrefab<UdGameManager>.Instance.Character.Boombox.gameObject.activeInHierarchy == false) {
							IncrementStat("ZombiesKilledWithRanged", zombiesKilled);
						}
						else {
							IncrementStat("ZombiesKilledWithBoombox", zombiesKilled);
						}
						break;

                    // Shield
                    case E_DamageType.Shield:
                        //vans don't get shielded during murder van chapter
						if(KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.MurderVan) {
							IncrementStat("ZombiesKilledWithShield", zombiesKilled);
						}
                        break;

                    // Running into a van, etc
                    case E_DamageType.Obstacle:
                        break;
                }

                // Zombies killed by the van
                if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan) {
                    SetStatIfHigher("MaxZombiesKilledMurderVan", KoSingletonComponent<UdScoreManager>.Get.ZombieThisRunKilledWithMurderVan + zombiesKilled);
                    IncrementStat("ZombiesKilledMurderVan", zombiesKilled);
                }
			}
		}

		private void OnMissionCompleted(EventParamsInfo epi) {
            IncrementStat("ChallengesCompleted");
		}

		private void OnMissionSetCompleted(EventParamsInfo epi) {
            IncrementStat("ChallengeSetsCompleted");
		}

		private void OnAchievementCompleted(EventParamsInfo epi) {
            IncrementStat("AchievementsCompleted");
		}
			
		private void OnCheckpointReached(EventParamsInfo epi) {
            IncrementStat("CheckPointsReached");

			// Add to profile's total checkpoints reached (only if it's a new high)
			SetStatIfHigher("MaxCheckPointsReached", KoSingletonComponent<UdScoreManager>.Instance.CheckpointsReached);
		}

		private void OnWeaponPickup(EventParamsInfo epi) {
			UdWeapon weapon = epi.GetObjectAtIndex<UdWeapon>(0);

			// if it's not a special weapon, count it toward total
			if (!weapon.IsSpecial) {

    			// Add to total weapons collected
                IncrementStat("WeaponsCollected");

    			// Update profile's total weapons collected if they are greater
                SetStatIfHigher("MaxWeaponsCollected", KoSingletonComponent<UdScoreManager>.Instance.WeaponsCollected);
			}

			// All weapons update the Weapons + Powerups, weapons + powerups max value
            IncrementStat("PowerupsWeaponsCollected");
            // Special weapons skip the weapons-only stats but still count toward the combined
            // weapons and powerups stats.
            SetStatIfHigher("MaxPowerupsWeaponsCollected", KoSingletonComponent<UdScoreManager>.Instance.WeaponsCollected + KoSingletonComponent<UdScoreManager>.Instance.PowerupsCollected);
		}

		private void OnPowerupPickup(EventParamsInfo epi) {
			// Normal and Boombox Powerups
            IncrementStat("PowerupsCollected");
            SetStatIfHigher("MaxPowerupsCollected", KoSingletonComponent<UdScoreManager>.Instance.PowerupsCollected);

			//All powerups update the weapons + powerups stats
            IncrementStat("PowerupsWeaponsCollected");
            SetStatIfHigher("MaxPowerupsWeaponsCollected", KoSingletonComponent<UdScoreManager>.Instance.WeaponsCollected + KoSingletonComponent<UdScoreManager>.Instance.PowerupsCollected);
		}

		private void OnPlayerDeath(EventParamsInfo epi) {
            IncrementStat("TimesKilled");
		}

		private void OnPlayerRevive(EventParamsInfo epi) {
            IncrementStat("TimesRevived");
		}

		private void OnNewScore(EventParamsInfo epi) {
			// Check to see if score is higher than high score
            SetStatIfHigher("HighScore", KoSingletonComponent<UdScoreManager>.Instance.FinalScore());

            // Increment total score
            IncrementStat("TotalScore", KoSingletonComponent<UdScoreManager>.Instance.FinalScore());
		}
			
		private void OnDuck(EventParamsInfo epi) {
            IncrementStat("Duck");

			// Add to obstacles ducked in profile
            KoSingletonComponent<UdScoreManager>.Instance.Duck();

			// if it is higher than previous max, update profile's max ducked (per run)
            SetStatIfHigher("MaxDuck", KoSingletonComponent<UdScoreManager>.Instance.ObstaclesDucked);
		}
			
		private void OnJump (EventParamsInfo epi) {
            IncrementStat("Jump");

			// Add to obstacles jumped in profile
            KoSingletonComponent<UdScoreManager>.Instance.Jump();

			// if it is higher than previous max, update profile's total jumped (per run)
            SetStatIfHigher("MaxJump", KoSingletonComponent<UdScoreManager>.Get.ObstaclesJumped);
		}

		private void OnStumble (EventParamsInfo epi) {
            IncrementStat("TimesStumbled");
		}
			
		private void OnZombified (EventParamsInfo epi) {
			// Increment times zombified
            IncrementStat("TimesZombified");
		}

		private void OnHumanEaten(EventParamsInfo epi) {
			// Increment humans eaten
            IncrementStat("HumansKilled");
				
			// if it is highter than previous max, update profile's max humans killed (per run)
            SetStatIfHigher("MaxHumansKilled", KoSingletonComponent<UdScoreManager>.Instance.HumanThisRunKilled);
		}
			
		// Days logged in a row
		private void OnDaysLoggedIn(EventParamsInfo epi) {
			int cnt = epi.GetObjectAtIndex<int>(0); //Get consecutive days count

            SetStatIfHigher("DaysLoggedInARow", cnt);
		}
			
		// Lucky wheel spins
		private void OnBonusWheelSpun(EventParamsInfo epi) {
            IncrementStat("LuckyWheelSpins");
		}
	}
}
