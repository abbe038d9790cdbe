/*
 * Drives the pack of chasing zombies shown behind the player. Each frame, this object's camera
 * copies the pose of the followed camera, and a mover object tracks that camera at its own height.
 * Gameplay calls show the pack or withdraw it. NearMiss(true) and playerKilled turn on this camera
 * and the container, shake the followed camera, start the run animation and ambient audio, and
 * play the intro clip. NearMiss(false), playerRevive and PullbackZombies end the audio and play
 * the out clip. The two flags those calls set steer the field-of-view blend in Update, and the
 * game mode read there hides the mover in Zombie mode.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;
using UndeadCityRun;

public class ChasingZombiesManager : MonoBehaviour
{
    private const string ZOMBIE_CONTAINER_START = "IntroZombiesChasing";
    private const string ZOMBIE_CONTAINER_END = "OutZombiesChasing";

    private const string MAIN_CAMERA_NAME = "Main Camera";

    private const string ZOMBIE_ATTACK_ANIMATION = "Die";
    private const string ZOMBIE_RUN_ANIMATION = "RunIdle";

    /// <summary>
    /// Assigned in Awake, so a later instance replaces an earlier one.
    /// </summary>
    public static ChasingZombiesManager Instance;

    public Transform cameraToFollow;
    public GameObject zombiesContainer;
    public GameObject zombiesMover;
    public Animator[] zombiesAnimators;

    /// <summary>
    /// Scratch vector that Update fills each frame; its y always comes from the mover's own height,
    /// not the camera's.
    /// </summary>
    private Vector3 cameraPos;

    /// <summary>
    /// Either flag keeps the narrowed field of view in Update; both must be false for the views to
    /// ease back to 60 degrees.
    /// </summary>
    private bool isNearMissEnabled;
    private bool isPlayerKilled;

    private Camera zombiesCamera;
    private Camera mainCamera;
    private UdShakeCamera shakeCamera;

    void Awake ()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // Moving the mover under this object's parent detaches it from this transform, so Update
        // can place the mover at ground height while this camera copies the followed camera's full
        // pose.
        zombiesMover.transform.parent = this.transform.parent;
        zombiesCamera = GetComponent<Camera>();

        FindComponents();
    
        // The container stays hidden until NearMiss(true) or playerKilled shows it.
        zombiesContainer.SetActive(false);
    }

    /// <summary>
    /// Finds the followed camera by scene name when none was assigned, then caches its Camera and
    /// UdShakeCamera. NearMiss and playerKilled call it again while cameraToFollow is still null,
    /// so a camera that appears later is picked up. Anything not found stays null, and the code
    /// that uses mainCamera and shakeCamera checks for that.
    /// </summary>
    void FindComponents()
    {
        //if we didnt set the camera in the inspector then find it automaticly
        if (cameraToFollow == null)
        {
            GameObject GO = GameObject.Find(MAIN_CAMERA_NAME);
            if (GO != null) cameraToFollow = GO.transform;
        }
    
        if (mainCamera == null && cameraToFollow != null)
        {
            mainCamera = cameraToFollow.GetComponent<Camera>();
        }

        if (cameraToFollow != null)
        {
            shakeCamera = cameraToFollow.gameObject.GetComponent<UdShakeCamera>();
        }
    }

    void Update()
    {
        if (cameraToFollow != null)
        {
            //set mover transform to the position and rotation of the camera
            cameraPos.x = cameraToFollow.position.x;
            // Only x and z come from the followed camera, so the pack stays on its own ground
            // plane whatever the camera's height is.
            cameraPos.y = zombiesMover.transform.position.y;
            cameraPos.z = cameraToFollow.position.z;
            zombiesMover.transform.position = cameraPos;
            zombiesMover.transform.rotation = cameraToFollow.rotation;
        
            //set the zombies camera transform to be the same as the main camera transform
            transform.position = cameraToFollow.position;
            transform.rotation = cameraToFollow.rotation;
        }
        else
        {
            // With no followed camera there is no pose to mirror, so this camera is switched off
            // instead of rendering from a stale position.
            if (zombiesCamera.enabled)
            {
                zombiesCamera.enabled = false;
            }
        }
    
        //set fov of the camera depending on situation
        if (isNearMissEnabled || isPlayerKilled)
        {
            if(mainCamera != null)
            {
                // Lerp with t = deltaTime * 2 closes a fraction of the remaining gap each frame:
                // at 60 fps t is about 0.033, so going from 60 toward 70 the view gains about 0.33
                // degrees on the first frame and then eases in ever more slowly.
                mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, 70, Time.deltaTime*2);
            }

            zombiesCamera.fieldOfView = Mathf.Lerp(zombiesCamera.fieldOfView, 40, Time.deltaTime*2);
        }
        else
        {
			// Outside both situations, both cameras ease back to 60 degrees.
			if(mainCamera != null)
			{
            	mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, 60, Time.deltaTime*2);
			}
            zombiesCamera.fieldOfView = Mathf.Lerp(zombiesCamera.fieldOfView, 60, Time.deltaTime*2);
        }
    
        // The mover is hidden in Zombie mode and shown in any other mode; the activeSelf checks
        // avoid calling SetActive every frame when nothing changes.
        if(KoSingletonPrefab<UdGameManager>.Instance != null)
        {
            if(KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
            {
                if(zombiesMover.gameObject.activeSelf)
                {
                    zombiesMover.gameObject.SetActive(false);
                }
            }
            else
            {
                if(!zombiesMover.gameObject.activeSelf)
                {
                    zombiesMover.gameObject.SetActive(true);
                }
            }
        }
    }

    //To show nearmiss effect
    public void NearMiss(bool active, bool doCameraShake = true)
    {
        // Only the true branch turns on the camera and the container. The false branch plays the
        // out clip and ends the audio but leaves this camera on, which DisableZombiesCamera turns
        // off separately. doCameraShake lets a caller skip the shake.
        isNearMissEnabled = active;
    
        if (active)
        {
            zombiesCamera.enabled = active;
            zombiesContainer.SetActive(active);

            // Retries the lookup so that a camera created after Start can still be shaken and
            // followed.
            if (cameraToFollow == null)
            {
                FindComponents();
            }
        
            // Camera Shake
            if (shakeCamera != null && doCameraShake)
            {
                shakeCamera.enabled = true;
                shakeCamera.BeginShake(0.2f, 0.05f, 0.15f);
            }
        
            //loop through their animators
            for (int i = 0; i < zombiesAnimators.Length; i++)
            {
                zombiesAnimators[i].Play(ZOMBIE_RUN_ANIMATION);
            }

            // Ambient zombie audio starts only outside Zombie mode, while the end event below is
            // sent in every mode.
            if(KoSingletonPrefab<UdGameManager>.Instance.GameMode != E_GameMode.Zombie)
            {
                KoEvents.DispatchEvent("ENVIRONMENTAL_AUDIO", KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject, 
                    UdAudioManager.Sound.ZombieAmbient, true, 
                    0f, false, 1f, false, 
                    1f, false, 100f,
                    true, 0f, 0.8f, string.Empty);
            }
        
            zombiesContainer.GetComponent<Animator>().Play(ZOMBIE_CONTAINER_START);
        }
        else
        {
            KoEvents.DispatchEvent("END_ENVIRONMENTAL_AUDIO", KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject, UdAudioManager.Sound.ZombieAmbient, true, 0.8f, 0f);
            zombiesContainer.GetComponent<Animator>().Play(ZOMBIE_CONTAINER_END);
        }

    }

    /// <summary>
    /// Same sequence as NearMiss(true), except that it sets isPlayerKilled and always shakes.
    /// playerRevive is the matching call that clears the flag and withdraws the pack.
    /// </summary>
    public void playerKilled()
    {
        isPlayerKilled = true;
        zombiesCamera.enabled = true;
        zombiesContainer.SetActive(true);

        if (cameraToFollow == null)
        {
            FindComponents();
        }
    
        // Camera Shake
        if (shakeCamera != null)
        {
            shakeCamera.enabled = true;
            shakeCamera.BeginShake(0.2f, 0.05f , 0.15f);
        }
    
        //loop through their animators
        for (int i = 0; i < zombiesAnimators.Length; i++)
        {
            zombiesAnimators[i].Play(ZOMBIE_RUN_ANIMATION);
        }

        if(KoSingletonPrefab<UdGameManager>.Instance.GameMode != E_GameMode.Zombie)
        {
            KoEvents.DispatchEvent("ENVIRONMENTAL_AUDIO", KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject, UdAudioManager.Sound.ZombieAmbient, 
                true, 0f, false, 1f, 
                false, 1f, false, 100f,
                true, 0f, 0.8f, string.Empty);
        }
    
        zombiesContainer.GetComponent<Animator>().Play(ZOMBIE_CONTAINER_START);
    }

    public void playerRevive()
    {
        isPlayerKilled = false;

        KoEvents.DispatchEvent("END_ENVIRONMENTAL_AUDIO", KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject, UdAudioManager.Sound.ZombieAmbient, true, 0.8f, 0f);
        zombiesContainer.GetComponent<Animator>().Play(ZOMBIE_CONTAINER_END);
    }

    public void DisableZombiesCamera()
    {
        zombiesCamera.enabled = false;
    }


    /// <summary>
    /// Withdraws the pack like playerRevive but changes neither flag, so the field of view stays
    /// narrowed while either flag is still set.
    /// </summary>
    public void PullbackZombies()
    {
        Debug.LogWarning("pulling back zombies because we are close to checkpoint");

        KoEvents.DispatchEvent("END_ENVIRONMENTAL_AUDIO", KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject, UdAudioManager.Sound.ZombieAmbient, true, 0.8f, 0f);
        zombiesContainer.GetComponent<Animator>().Play(ZOMBIE_CONTAINER_END);
    }

    /// <summary>
    /// Sets the trigger named by ZOMBIE_ATTACK_ANIMATION on every zombie animator; it changes no
    /// flags, camera or audio.
    /// </summary>
    public void ChasingZombiesAttack()
    {
        for (var i = 0; i < zombiesAnimators.Length; i++)
        {
            zombiesAnimators[i].SetTrigger(ZOMBIE_ATTACK_ANIMATION);
        }
    }
}
