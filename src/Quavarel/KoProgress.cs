/*
 * Turns step counters into one overall progress fraction between 0 and 1.
 */
using UnityEngine;

namespace Quavarel
{
  public struct KoProgress
  {
    public int currentStepIndex;
    public int totalSteps;
    public float currentStepProgress;
    public float Progress
    {
      get {
        float stepsProgress = 0f;
        float furtherProgress = 0f;
        // Zero or negative totalSteps yields 0; step 1 of 4 at 0.5 gives 0.25 + 0.125 = 0.375.
        if (totalSteps > 0)
        {
          stepsProgress = Mathf.Clamp01((float)currentStepIndex / (float)totalSteps);
          furtherProgress = Mathf.Clamp01(currentStepProgress / (float)totalSteps);
        }
        return Mathf.Clamp01(stepsProgress + furtherProgress);
      }
    }
  } // End of struct KoProgress
} // End of Quavarel namespace
