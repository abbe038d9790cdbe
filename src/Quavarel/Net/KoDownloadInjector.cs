/*
 * Injects a data downloader into the loader and the asset loader.
 **/
using Quavarel.Managers;
using PrideLin;

namespace Quavarel.Net
{
  public class KoDownloadInjector : KoBaseMonoBehaviour
  {
    /// <summary>
    /// defines the priority of downloader to be injected into the manager
    /// </summary>
    [UnityEngine.SerializeField]
    protected int downloaderPriority;
    /// <summary>
    /// Downloader implementation to inject into managers
    /// </summary>
    [UnityEngine.SerializeField]
    protected KoDataDownloader downloader;

    protected override void Start()
    {
      base.Start();
      if (this.downloader != null)
      {
        // The version is set before registration so the loader and asset loader never see the
        // downloader's default version.
        this.downloader.VersionString = "0.1.2";
        
        // Each manager is injected only if it exists at Start; one that appears later is not given
        // this downloader.
        if (KoLoader.Exists)
        {
          KoLoader.Get.Register(this.downloader, downloaderPriority);
          KoLogger.Log(string.Format("[KoDownloadInjector] Injected {0} into KoLoader", downloader.GetType().Name));
        }

        if (KoAssetLoader.Instance != null)
        {
          KoAssetLoader.Instance.downloader = this.downloader;
          KoLogger.Log(string.Format("[KoDownloadInjector] Injected {0} into KoAssetLoader", downloader.GetType().Name));
        }
      }
    }
  }

}
