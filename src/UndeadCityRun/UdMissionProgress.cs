using UnityEngine;
using System.Linq;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
    ///<summary>
    ///Contains info progress of single player. Not serializable since data is stored in persistent data
    ///</summary>
    public class UdMissionProgress
    {
        public EsMission mission;   //target mission
        public float currentValue;  //current
        public UdMissionProgress()
        {
            mission = new EsMission();
            currentValue = 0f;
        }

        /// <summary>
        /// Returns first non-completed stage of mission
        /// </summary>
        /// <returns></returns>
        public int currentStage
        {
            get
            {
                int stageNum = 0;
                // Stops one short of the last stage, so the result never goes past the final stage
                // index even when all targets are met.
                for (int i = 0; i < mission.stages.Count() - 1; i++)
                {
                    if (currentValue < AdjustedTargetValue(i))
                        break;
                    stageNum++;
                }
                return stageNum;
            }
        }

        /// <summary>
        /// Returns value from 0 to 1 of target stage progress                      NOTE: there is a strong chance, that 0 will mean 1. But it can't be deriven from progress, recalc it.
        /// </summary>
        /// <param name="stage"></param> if not set - use current stage
        /// <returns></returns>
        public float completion(int? stage = null)
        {
            int stageToUse = stage.HasValue ? stage.Value : currentStage;
            float completion = 0;
            // A zero target reports 0 completion instead of dividing by zero.
            if (mission.stages[stageToUse].targetValue != 0)
            {
                // e.g. 30 of a 40 target gives 0.75; overshooting is clamped to 1.
                completion = Mathf.Clamp01(currentValue / AdjustedTargetValue(stageToUse));
            }
            return completion;
        }

        /// <summary>
        /// Returns the target value to track for the given stage
        /// </summary>
        public float AdjustedTargetValue(int stage)
        {
            float newValue = 1;
            switch (mission.stat)
            {
                case "CoinsWealth":
                    break;
            }

            // The multiplier is 1 for every stat, so this is the stage target rounded down.
            return Mathf.Floor(mission.stages[stage].targetValue * newValue);
        }

        /// <summary>
        /// Calculate the adjusted target value for challenges with progress
        /// </summary>
        public float AdjustedTargetValueForChallengesWithProgress(int stage)
        {
            float newValue = 1;

            // Gives the amount still needed, e.g. target 100 with 35 done gives 65; it goes
            // negative once the target is passed.
            return Mathf.Floor((mission.stages[stage].targetValue * newValue) - currentValue);
        }
    }
}
