/*
 * Shows a combined loading percentage and progress bar. It merges the loader singleton's progress
 * with a count of listed asset bundles that are already loaded. Start launches a coroutine that
 * rebuilds the combined figure every frame and writes it to the text and slider when they are set.
 * The loop stops once progress reaches 100% with at least one step, and the slider is then eased
 * the rest of the way to full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

using Quavarel;
using Quavarel.Managers;

using EndlessEngine;

using PrideLin;

public class UdLoadingProgress : KoBaseMonoBehaviour
{
    [SerializeField]
    protected Text loadingProgressText;
    [SerializeField]
    protected Slider loadingProgressSlider;

    [SerializeField]
    protected List<string> assetBundlesToCheck = new List<string>();

    public KoProgress LoaderProgress { get { return KoSingletonManager<KoLoader>.Get.LoaderProgress; } }
    /// <summary>
    /// A new object is built on each read and is left empty outside AssetBundle load mode. With
    /// four bundles listed and three loaded, it yields step 3 of 4.
    /// </summary>
    public KoProgress AssetBundleProgress
    {
        get {
            KoProgress progress = new KoProgress();

            if(KoSingletonPrefab<KoAssetLoader>.Instance.LoadType == E_LoadType.AssetBundle)
            {
                progress.totalSteps = assetBundlesToCheck.Count;
                progress.currentStepProgress = 1;

                for(int i = 0; i < assetBundlesToCheck.Count; i ++)
                {
                    if(KoSingletonPrefab<KoAssetBundleLoader>.Instance.IsAssetBundleLoaded(assetBundlesToCheck[i]))
                    {
                        progress.currentStepIndex ++;
                    }
                }
            }

            return progress;
        }
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(UpdateLoaderProgress());
    }

    protected IEnumerator UpdateLoaderProgress()
    {
        while(true)
        {
            KoProgress totalProgress = new KoProgress();
            // Each of these lines reads both progress properties again. Steps are summed across
            // both sources, so loader step 2 of 5 plus bundles 3 of 4 gives 5 of 9, while step
            // progress is multiplied.
            totalProgress.totalSteps = LoaderProgress.totalSteps + AssetBundleProgress.totalSteps;
            totalProgress.currentStepIndex = LoaderProgress.currentStepIndex + AssetBundleProgress.currentStepIndex;
            totalProgress.currentStepProgress = LoaderProgress.currentStepProgress * AssetBundleProgress.currentStepProgress;

            if(loadingProgressText != null)
            {
                // N0 drops decimals with rounding, so 0.456 shows as "46%".
                loadingProgressText.text = string.Format("{0}%", (totalProgress.Progress * 100f).ToString("N0"));
            }

            if(loadingProgressSlider != null)
            {
                // The slider moves a tenth of the way toward the target each frame, so 0.5 heading
                // for 1 becomes 0.55; this smooths sudden jumps.
                loadingProgressSlider.value = Mathf.Lerp(loadingProgressSlider.value, totalProgress.Progress, 0.1f);
            }

            // Because of the step-count check, a reading with no steps never ends the loop,
            // however complete it reports.
            if (totalProgress.Progress >= 1f && totalProgress.totalSteps > 0)
            {
                break;
            }

            yield return null;
        }

        if (loadingProgressSlider != null)
        {
            while (loadingProgressSlider.value < 1)
            {
                loadingProgressSlider.value = Mathf.Lerp(loadingProgressSlider.value, 1f, 0.1f);
                yield return null;
            }
        }
    }
}
