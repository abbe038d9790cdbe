/*
 * Game state for the murder van section. Entering from pause only re-enables the spline mover and
 * input. Any other entry runs a timed intro on the HUD manager: it freezes movement, steps the
 * cameras through three intro views to the van view, then resumes on the secondary path.
 * Path.TileDestroyCount is 2 in this state, and Exit sets it back to 1.
 */
using UnityEngine;
using System.Collections;

using Quavarel;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun {
    public class UdMurderVanGameState : UdIGameState {
        /// <summary>
        /// Static, so it can be read without an instance. It is true from the first line of the
        /// intro coroutine until its last.
        /// </summary>
        public static bool cameraTransition = false;
        public void Enter() {
            //Clear some memory for the particle systems
             Resources.UnloadUnusedAssets();
            if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Paused) {
                KoSingletonComponent<EsLevelManager>.Instance.SplineMover.enabled = true;
                KoSingleton<EsInputManager>.Instance.Enabled = true;
            } else {
                KoSingletonComponent<UdHudManager>.Get.StartCoroutine(CameraVan());
            }
            KoSingletonComponent<EsLevelManager>.Instance.Path.TileDestroyCount = 2;
        }

        /// <summary>
        /// The camera steps wait 0.3 + 1.2 + 0.7 + 0.5 + 0.2 + 0.2 = 3.1 seconds before control
        /// returns. The first-time tilt hint adds 1 + 3 = 4 more seconds.
        /// </summary>
        private IEnumerator CameraVan() {
            cameraTransition = true;
            KoEvents.DispatchEvent("BEGIN_MURDER_VAN_SOUND");
            KoSingletonComponent<UdHudManager>.Instance.ShowPauseButton(false);
            // The flash runs as a separate coroutine, so it overlaps the camera waits instead of
            // delaying them.
            KoSingletonComponent<UdHudManager>.Get.StartCoroutine(KoSingletonComponent<UdHudManager>.Get.DoFastFlash(50f, 0.4f, 5f));
            KoSingletonComponent<EsLevelManager>.Instance.SplineMover.enabled = false;
            KoSingleton<EsInputManager>.Instance.Enabled = false;


            yield return new WaitForSeconds(.3f);
            KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.MurderVanIntro1, true);
            yield return new WaitForSeconds(1.2f);
            KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.MurderVanIntro2, true);
            yield return new WaitForSeconds(.7f);
            KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.MurderVanIntro3, true);
            yield return new WaitForSeconds(.5f);
            KoSingletonComponent<UdHudManager>.Get.StartCoroutine(KoSingletonComponent<UdHudManager>.Get.DoFastFlash(11f, 0.4f, 5f));
            yield return new WaitForSeconds(.2f);
            KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.MurderVan, true);
            yield return new WaitForSeconds(.2f);


            UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
            gameManager.ShowMurderVanParticles(true);


            KoSingletonComponent<EsLevelManager>.Instance.SplineMover.enabled = true;
            KoSingleton<EsInputManager>.Instance.Enabled = true;
            KoSingletonComponent<EsLevelManager>.Instance.SplineMover.SnapToSpline(0);
            KoSingletonComponent<EsLevelManager>.Get.StartSecondaryPath();
            KoSingletonComponent<UdHudManager>.Instance.ShowPauseButton(true);


            // The tilt hint shows for three seconds. Because the tutorial flag is stored as True
            // at the end of this block, later intros skip it.
            if (KoSingletonPrefab<UdPlayerData>.Instance.HasDoneMurderVanTutorial != (int)E_Boolean.True) {

                yield return new WaitForSeconds(1f);
                KoSingletonComponent<UdHudManager>.Instance.ShowMurderVanTiltIcon(true);
                KoSingletonComponent<UdHudManager>.Instance.AnimateMurderVanTiltIcon(true);
                yield return new WaitForSeconds(3);
                KoSingletonComponent<UdHudManager>.Instance.ShowMurderVanTiltIcon(false);
                KoSingletonComponent<UdHudManager>.Instance.AnimateMurderVanTiltIcon(false);
                KoSingletonPrefab<UdPlayerData>.Instance.HasDoneMurderVanTutorial = (int)E_Boolean.True;
            }


            // Cleared only after the optional tutorial waits, so the flag covers the whole intro.
            cameraTransition = false;
        }

        public void Exit() {
            KoSingletonComponent<EsLevelManager>.Instance.Path.TileDestroyCount = 1;
        }

    }
}
