/*
 * Tracks achievements as staged missions and reports recorded stages to the platform social
 * service. A static instance set in Awake can survive scene loads. Once player data is
 * initialized, it records at most one pending stage per achievement, keeps the unfinished
 * achievements as active missions, and listens to their stats. Stat updates go through
 * UpdateMissionProgressForStat into CheckCompletion, which records a stage, raises
 * ACHIEVEMENT_CLAIMABLE and retires a finished achievement. UpdateReporting polls every frame and,
 * while the user is signed in, reports each stage awaiting report.
 */
namespace UndeadCityRun
{
	using System.Collections;
	using System.Collections.Generic;
	using EndlessEngine;
	using PrideLin;
	using Quavarel.Managers;
	using UnityEngine.SocialPlatforms;
	using UnityEngine;
	
	public class UdAchievementManager : UdMissionManager
	{
		public const string ACHIEVEMENT_CLAIMABLE = "ACHIEVEMENT_CLAIMABLE";

		/// <summary>
		/// Set whenever CheckCompletion records a stage. UpdateReporting clears it at the end of
		/// every pass, and it rebuilds its report list only when this flag or a new sign-in is
		/// seen.
		/// </summary>
		private bool achievementStatusChanged;

		
		private static UdAchievementManager _instance = null;
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static UdAchievementManager Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// When this is off, every instance that wakes overwrites the static instance and is not
		/// kept across scene loads. When it is on, the first instance wins and is kept, and any
		/// later instance only logs an error.
		/// </summary>
		[SerializeField]
		private bool _isSingle = true;

		protected virtual void OnDestroy()
		{
			// Clears the static reference only when it points to this instance.
			if (_instance == this)
			{
				_instance = null;
			}
		}

		protected virtual void Awake()
		{
			if ( !_isSingle || _instance == null)
			{
				_instance = GetComponent<UdAchievementManager>();

				if (_isSingle)
				{
					DontDestroyOnLoad(gameObject);
				}
				
			}
			else
			{
				Debug.LogError("Instance of type : " + typeof(UdAchievementManager).ToString() + "already exist");
			}
		}

		protected override void Start()
		{
			base.Start();

			StartCoroutine(WaitForPlayerDataLoaded());
		}

		private IEnumerator WaitForPlayerDataLoaded()
		{
			// GetActiveMissions reads stats and completion records from player data, so it has to
			// wait until that data reports Initialized. The check is repeated once per frame.
			while(!KoSingletonPrefab<UdPlayerData>.Instance.Initialized)
			{
				yield return new WaitForEndOfFrame();
			}
			
			activeMissions = GetActiveMissions();
			for(int i = 0; i < activeMissions.Count; i++)
			{
				// One listener per active mission, keyed by stat and parameter. CheckCompletion
				// removes the listener when its achievement is fully complete.
				AddStatListener(activeMissions[i].mission.stat, activeMissions[i].mission.statParam);
			}	

			// Reporting starts only after the active list exists. It then loops every frame until
			// the coroutine stops.
			StartCoroutine(UpdateReporting());
		}

		protected override List<UdMissionProgress> GetActiveMissions()
		{   
			List<UdMissionProgress> tempList = new List<UdMissionProgress>();

			for(int j = 0; j < KoSingletonManager<EsStaticData>.Instance.AchievementDB.Count; j++)
			{
				bool tempShouldComplete = false;
				int stageToComplete = 0;
				UdMissionProgress tempMission = new UdMissionProgress();
				tempMission.mission = KoSingletonManager<EsStaticData>.Instance.AchievementDB.Mission(j);

				tempMission.currentValue = KoSingletonPrefab<UdPlayerData>.Instance.getStatVal(tempMission.mission.stat);

				// A lower stage that was reached but not recorded wins over the current one. For
				// example, with currentStage 2 and stage 1 unrecorded, stage 1 is recorded in this
				// pass and stage 2 is not.
				if(tempMission.currentStage > 0 && !KoSingletonPrefab<UdPlayerData>.Instance.isMissionCompleted(tempMission.mission.missionId, tempMission.currentStage - 1))
				{
					tempShouldComplete = true;
					stageToComplete = tempMission.currentStage - 1;
				}
				else if (tempMission.completion() >= 1 && !KoSingletonPrefab<UdPlayerData>.Instance.isMissionCompleted(tempMission.mission.missionId, tempMission.currentStage))
				{
					tempShouldComplete = true;
					stageToComplete = tempMission.currentStage;
				}

				if(tempShouldComplete)
				{
                    KoSingletonPrefab<UdPlayerData>.Instance.misionCompleted(tempMission.mission.missionId, stageToComplete);
                    KoEvents.DispatchEvent(ACHIEVEMENT_CLAIMABLE, tempMission.mission.missionId, stageToComplete);
                    Debug.Log("!!!! Achievment unlocked: " + tempMission.mission.missionId + " - " + stageToComplete);
				}

				// Achievements already fully complete are recorded above but left out of the list,
				// so no stat listener is added for them.
				if (tempMission.completion() < 1)
				{
					tempList.Add(tempMission);
				}
			}

			return tempList;
		}
		
		protected override void UpdateMissionProgressForStat(string statId, string statParameter, float statValue)
		{
			for(int i = 0; i < activeMissions.Count; i++)
			{
				// Both the stat id and the parameter must match. The new value is read again from
				// player data, and the statValue argument is not used.
				if(activeMissions[i].mission.stat == statId && activeMissions[i].mission.statParam == statParameter)
				{
					activeMissions[i].currentValue = KoSingletonPrefab<UdPlayerData>.Instance.getStatVal(statId);
					CheckCompletion(activeMissions[i]);
				}
			}
		}
		
		protected void CheckCompletion(UdMissionProgress achievement)
		{
			bool shouldComplete = false;
			int stageToComplete = 0;

			if(achievement.currentStage > 0 && !KoSingletonPrefab<UdPlayerData>.Instance.isMissionCompleted(achievement.mission.missionId, achievement.currentStage - 1))
			{
				shouldComplete = true;
				// The lowest unrecorded stage first, so a jump over several stages records each one in turn.
				stageToComplete = KoSingletonPrefab<UdPlayerData>.Instance.nextStage(achievement.mission.missionId, false);
			}
			else if (achievement.completion() >= 1)
			{
				shouldComplete = true;
				stageToComplete = achievement.currentStage;
			}

			if(shouldComplete)
			{
                    KoSingletonPrefab<UdPlayerData>.Instance.misionCompleted(achievement.mission.missionId, stageToComplete);
                    KoEvents.DispatchEvent(ACHIEVEMENT_CLAIMABLE, achievement.mission.missionId, stageToComplete);

                    // Only full completion retires the achievement. After a partial stage it stays
                    // active and keeps its listener so it can track the next stage.
                    if(achievement.completion() >= 1)
                    {
                        activeMissions.Remove(achievement);
                        RemoveStatListener(achievement.mission.stat, achievement.mission.statParam);
                    }

                    // Tells UpdateReporting to rescan for stages waiting to be reported.
                    achievementStatusChanged = true;
                    SaveIfNotInGameplay();
			}
		}
				
		private IEnumerator UpdateReporting()
		{
			List<UdStageReport> achievementsToReport = new List<UdStageReport>();
			bool wasAuthenticated = false;
			bool isAuthenticated;

			while (true)
			{
				isAuthenticated = Social.localUser.authenticated;

				// A new scan starts only when no earlier report is still waiting for its callback,
				// so a stage is not sent again while its first report is pending.
				if (isAuthenticated && achievementsToReport.Count == 0)
				{
					if (!wasAuthenticated ||  achievementStatusChanged)
					{
						for (int i = 0; i < KoSingletonManager<EsStaticData>.Instance.AchievementDB.Count; ++i)
						{
							EsMission achievement = KoSingletonManager<EsStaticData>.Instance.AchievementDB.Mission(i);
							// A negative stage means nothing is waiting to be reported for this
							// achievement.
							int stage = KoSingletonPrefab<UdPlayerData>.Instance.stageToReport(achievement.missionId);

							if (stage >= 0)
							{
								UdStageReport achievementToReport = new UdStageReport();
								achievementToReport.missionId = achievement.missionId;
								achievementToReport.socialMissionId = achievement.stages[stage].missionIdGoogle;
								achievementToReport.stage = stage;

								achievementsToReport.Add(achievementToReport);
							}
						}

						// Loops over a copy because the callbacks remove entries from
						// achievementsToReport, possibly while this loop is still running.
						UdStageReport[] reports = achievementsToReport.ToArray();

						for (int j = 0 ; j < reports.Length ; ++ j)
						{					 
							UdStageReport report = reports[j];
							// Every recorded stage is reported as fully complete, and partial
							// progress is never sent.
							float percentComplete = 100;
								
							Social.ReportProgress(report.socialMissionId, percentComplete, delegate(bool success) 
							{ 
								if (success)
								{
									KoSingletonPrefab<UdPlayerData>.Instance.stageReported(report.missionId, report.stage);
								}
								
								// The entry is removed whether or not the report succeeded, so the
								// list can empty and scanning can resume. Only a success marks the
								// stage as reported.
								achievementsToReport.Remove(report);
							});
						}
						
					}
				}					 
				wasAuthenticated = isAuthenticated;
				// Cleared on every pass, including passes that skip the scan because reports are
				// still pending.
				achievementStatusChanged = false;

				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// One pending report: the achievement id, the platform id of the stage taken from
	/// stages[stage].missionIdGoogle, and the stage index.
	/// </summary>
	public class UdStageReport
	{		
		public string missionId;
		public string socialMissionId;
		public int stage;

		public UdStageReport()
		{
			this.missionId = string.Empty;
			this.socialMissionId = string.Empty;
			this.stage = 0;
		}	
	}
	
}
