/*
 * Registers for the "DestroyCobbleObjects" event in Awake and destroys its own game object when
 * the event fires. OnDestroy removes the registration.
 */
using UnityEngine;

using Quavarel;
using PrideLin;

public class DestroyOnCobble : KoBaseMonoBehaviour, KoEventListener {

    protected override void Awake()
    {
        base.Awake();
        KoEvents.RegisterEventListener("DestroyCobbleObjects", this, OnCobble);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        KoEvents.RemoveListener(this);
    }

    protected void OnCobble(EventParamsInfo epi)
    {
        // Unity's bool check skips a game object that is already destroyed.
        if (gameObject)
            Destroy(gameObject);
    }
}
