/*
 * Tracks the live UI entities of each entity type, and spawns, orders, animates and removes them.
 * The Spawn calls build a handle and at once put an instance of the prototype's prefab under the
 * matching root. The WhenReady calls queue a request instead, and Update fulfils it once its
 * per-type count criteria hold. Completed spawns and removals of live entities call Sort, which
 * restacks siblings by layer and spawn time and fades the popup blocker to match whether any popup
 * remains. DespawnHandle removes a handle from its list at once but destroys the instance only
 * after an optional animator finishes, while despawning by ID or category destroys matches at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Quavarel.Extensions;

namespace Quavarel.UI {
    public abstract class UIManager : KoBaseMonoBehaviour, IUIManager {
        /// <summary>
        /// Event name dispatched through KoEvents with the new handle as its only parameter each
        /// time _FinishSpawningHandle completes an instantiation.
        /// </summary>
        public const string UI_ENTITY_SPAWNED = "uiEntitySpawned";

        /// <summary>
        /// Parent of the whole UI; HideEntities and RecoverEntities only toggle its active state
        /// and leave the tracking lists unchanged.
        /// </summary>
        [SerializeField]
        protected GameObject root;
        /// <summary>
        /// Per-type parents: _FinishSpawningHandle reparents each new instance under the root
        /// matching its prototype's entity type, so the sibling order Sort sets is relative to
        /// these roots.
        /// </summary>
        [SerializeField]
        protected GameObject panelRoot;
        [SerializeField]
        protected GameObject popupRoot;
        [SerializeField]
        protected GameObject tabRoot;

        /// <summary>
        /// Optional dimmer shown behind popups; when it is null Sort skips all blocker handling,
        /// and when it is a child of popupRoot Sort places it directly beneath the last sorted
        /// popup.
        /// </summary>
        [Header("Popup Blocker")]
        [SerializeField]
        protected UnityEngine.UI.Image popupBlockerImage;
        [SerializeField]
        protected float popupBlockerFadeTime;
        [SerializeField]
        protected Color popupActiveColor;

        /// <summary>
        /// One list per UIEntityType, created in Awake, holding only handles whose prefab has been
        /// instantiated; queued requests are absent, so counts and the spawned queries ignore them.
        /// </summary>
        protected Dictionary<UIEntityType, List<UIHandle>> entities = new Dictionary<UIEntityType, List<UIHandle>>();
        /// <summary>
        /// Pending SpawnWhenReady requests, re-sorted by their criteria on each add and drained by
        /// Update.
        /// </summary>
        protected List<SpawnRequest> spawnRequests = new List<SpawnRequest>(16);

        /// <summary>
        /// Assigned by FadeBlocker only when a fade finishes.
        /// </summary>
        protected PopupBlockerState popupBlockerState;
        protected Coroutine blockerAnimationRoutine;

        /// <summary>
        /// Number of UpdateAnimator coroutines still stepping; animators stepped by DelayDespawn
        /// are not counted.
        /// </summary>
        protected int animationCount;

        protected enum PopupBlockerState {
            FadedOut,
            FadedIn,
            Animating
        }

        public abstract IUIPrototype GetPrototype(string prototypeID);

        /// <summary>
        /// Gives every enum value an empty list, so that entities[type] and GetSearchList find a
        /// list for any defined type.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            Array arr = Enum.GetValues(typeof(UIEntityType));

            for (int i = 0; i < arr.Length; ++i) {
                entities[(UIEntityType)arr.GetValue(i)] = new List<UIHandle>();
            }
        }

        /// <summary>
        /// Checks each queued request once per frame in sorted order and spawns those whose
        /// criteria now hold. A spawn changes the counts the criteria read, so later requests in
        /// the same pass see the new counts; RemoveAt(i--) makes the loop revisit the index now
        /// holding the next request.
        /// </summary>
        protected void Update() {
            for (int i = 0; i < spawnRequests.Count; ++i) {
                SpawnRequest request = spawnRequests[i];

                if (IsCriteriaMet(request.criteria)) {
                    _FinishSpawningHandle(request.handle, request.args);

                    spawnRequests.RemoveAt(i--);
                }
            }
        }

        public int AnimationCount {
            get {
                return animationCount;
            }
            protected set {
                animationCount = value;
            }
        }

        /// <summary>
        /// Returns true only when all four world corners of the element lie inside the screen
        /// rectangle, taken in the canvas camera's world space or in pixels when the canvas has no
        /// camera; a null element returns false.
        /// </summary>
        public static bool IsUIElementVisible(MaskableGraphic element) {
            if (element != null) {
                Canvas canvas = element.canvas;

                Camera cam = canvas.worldCamera;
                // Example with no camera on a 1920x1080 screen: the rectangle spans 0..1920 by
                // 0..1080, so a corner at (2000, 500) fails, is logged with its index, and ends
                // the check.
                Vector3 inPos = cam != null ? cam.ScreenToWorldPoint(Vector3.zero) : Vector3.zero;
                Vector3 inDim = cam != null ? cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height)) : new Vector3(Screen.width, Screen.height);

                Rect rt = new Rect(inPos, new Vector2(inDim.x - inPos.x, inDim.y - inPos.y));
                RectTransform rectTransform = element.GetComponent<RectTransform>();

                Vector3[] corners = new Vector3[4];

                rectTransform.GetWorldCorners(corners);

                bool result = true;

                for (int i = 0; i < corners.Length && result; ++i) {
                    result = rt.Contains(corners[i]);

                    if (!result) {
                        KoLogger.Log(string.Format("{0}: {1}", i, corners[i]));
                    }
                }

                return result;
            }

            return false;
        }

        public virtual void HideEntities() {
            root.SetActive(false);
        }

        public virtual void RecoverEntities() {
            root.SetActive(true);
        }

        /// <summary>
        /// Looks the handle up by reference in the list for its prototype's entity type; a handle
        /// that is only queued, or already despawned, returns false.
        /// </summary>
        public virtual bool IsHandleSpawned(UIHandle handle) {
            bool result = false;

            if (handle != null) {
                List<UIHandle> list = GetSearchList(handle.prototype.EntityType);

                if (list != null) {
                    for (int i = 0; i < list.Count; ++i) {
                        if (list[i] == handle) {
                            result = true;
                            break;
                        }
                    }
                }
                else {
                    Debug.LogErrorFormat("[UIManager] IsHandleSpawned: Unknown UI entity type \"{0}\"", handle.prototype.EntityType.ToString());
                }
            }
            else {
                Debug.LogError("[UIManager] IsHandleSpawned: The provided handle is null");
            }

            return result;
        }

        /// <summary>
        /// Matches the live entity's prototype ID across every list, so queued requests never
        /// count; the result is whether any entity matched.
        /// </summary>
        public virtual bool IsIDSpawned(string prototypeID) {
            bool result = false;

            if (!string.IsNullOrEmpty(prototypeID)) {
                entities.ForEachValue(
                    delegate(List<UIHandle> entityList) {
                        for (int i = 0; i < entityList.Count; ++i) {
                            UIHandle handle = entityList[i];

                            if (handle.entity.Prototype.ID == prototypeID) {
                                result = true;
                            }
                        }
                    }
                );
            }
            else {
                Debug.LogError("[UIManager] IsIDSpawned: The provided handle is null");
            }

            return result;
        }

        /// <summary>
        /// Same scan as IsIDSpawned, matched on the prototype category instead of its ID.
        /// </summary>
        public virtual bool IsCategorySpawned(string category) {
            bool result = false;

            if (!string.IsNullOrEmpty(category)) {
                entities.ForEachValue(
                    delegate(List<UIHandle> entityList) {
                        for (int i = 0; i < entityList.Count; ++i) {
                            UIHandle handle = entityList[i];

                            if (handle.entity.Prototype.Category == category) {
                                result = true;
                            }
                        }
                    }
                );
            }
            else {
                Debug.LogError("[UIManager] IsCategorySpawned: The provided handle is null");
            }

            return result;
        }

        /// <summary>
        /// Sums the sizes of all per-type lists; pending requests are excluded.
        /// </summary>
        public int GetSpawnedEntityCount() {
            int result = 0;

            entities.ForEachValue(
                delegate(List<UIHandle> list) {
                    result += list.Count;
                }
            );

            return result;
        }

        /// <summary>
        /// Relies on Awake having created the list for this type; IsCriteriaMet reads counts
        /// through this overload.
        /// </summary>
        public int GetSpawnedEntityCount(UIEntityType entityType) {
            return GetSearchList(entityType).Count;
        }

        /// <summary>
        /// Reorders each list and the scene siblings, then restarts the popup blocker fade to match
        /// whether any popup is open.
        /// </summary>
        public virtual void Sort() {
            entities.ForEachValue(
                delegate(List<UIHandle> entityList) {
                    entityList.Sort(
                        delegate(UIHandle lhs, UIHandle rhs) {
                            // Higher layerZ sorts first and ties go to the earlier SpawnedTime.
                            // Each instance is then moved to last sibling in list order, so the
                            // last entry draws on top: with layerZ 5 and 2, the entity at 2 ends
                            // above the one at 5, and of two at equal layerZ the newer ends above.
                            if (lhs.layerZ != rhs.layerZ) {
                                return -lhs.layerZ.CompareTo(rhs.layerZ);
                            }
                            else {
                                return lhs.SpawnedTime.CompareTo(rhs.SpawnedTime);
                            }
                        }
                    );

                    for (int i = 0; i < entityList.Count; ++i) {
                        GameObject obj = entityList[i].instance as GameObject;

                        if (obj != null) {
                            obj.transform.SetAsLastSibling();
                        }
                    }
                }
            );

            // A running fade is stopped before a new one starts from the image's current colour,
            // so only one fade drives the colour at a time.
            if (popupBlockerImage != null) {
                List<UIHandle> popups = entities[UIEntityType.Popup];

                if (blockerAnimationRoutine != null) {
                    StopCoroutine(blockerAnimationRoutine);
                    blockerAnimationRoutine = null;
                }

                // Any open popup fades the blocker to popupActiveColor; none fades it to fully
                // transparent, after which FadeBlocker deactivates it.
                if (popups.Count > 0 ) {
                    blockerAnimationRoutine = StartCoroutine(FadeBlocker(popupActiveColor, popupBlockerFadeTime, PopupBlockerState.FadedIn));
                }
                else if (popups.Count == 0) {
                    blockerAnimationRoutine = StartCoroutine(FadeBlocker(new Color32(0, 0, 0, 0), popupBlockerFadeTime, PopupBlockerState.FadedOut));
                }

                // Moving the blocker last and then the last sorted popup last leaves the blocker
                // between that popup and every other child of popupRoot.
                if (popupBlockerImage.transform.IsChildOf(popupRoot.transform)) {
                    popupBlockerImage.transform.SetAsLastSibling();

                    if (popups.Count > 0) {
                        GameObject obj = popups[popups.Count - 1].instance as GameObject;
                        
                        if (obj != null) {
                            obj.transform.SetAsLastSibling();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every entry must hold: each minimum needs at least that many live entities of its type
        /// and each maximum at most that many, and a null minimum or maximum adds no condition.
        /// Example: minimum {Popup: 1} with maximum {Panel: 0} is met with one popup and no panels,
        /// and fails once a panel is open.
        /// </summary>
        public bool IsCriteriaMet(SpawnCriteria criteria) {
            bool result = true;

            if (criteria.minimunEntitiesSpawned != null) {
                criteria.minimunEntitiesSpawned.ForEach(
                    delegate(UIEntityType type, int min) {
                        result &= GetSpawnedEntityCount(type) >= min;
                    }
                );
            }

            if (criteria.maximimumEntitiesSpawned != null) {
                criteria.maximimumEntitiesSpawned.ForEach(
                    delegate(UIEntityType type, int max) {
                        result &= GetSpawnedEntityCount(type) <= max;
                    }
                );
            }

            return result;
        }

        public virtual UIHandle Spawn(IUIPrototype prototype, params object[] args) {
            return _SpawnEntityType<UIEntityBase>(prototype, args);
        }

        /// <summary>
        /// Resolves the ID through GetPrototype and returns null, without logging here, when no
        /// prototype is found; the other string overloads below follow the same rule.
        /// </summary>
        public virtual UIHandle Spawn(string prototypeID, params object[] args) {
            IUIPrototype prototype = GetPrototype(prototypeID);
            UITHandle<UIEntityBase> result = null;

            if (prototype != null) {
                result = _SpawnEntityType<UIEntityBase>(prototype, args);
            }

            return result;
        }

        /// <summary>
        /// Returns the handle at once, but its entity and instance stay unset until Update finds
        /// the criteria met.
        /// </summary>
        public virtual UIHandle SpawnWhenReady(IUIPrototype prototype, SpawnCriteria criteria, params object[] args) {
            return _SpawnEntityTypeWhenReady<UIEntityBase>(prototype, criteria, args);
        }

        public virtual UIHandle SpawnWhenReady(string prototypeID, SpawnCriteria criteria, params object[] args) {
            IUIPrototype prototype = GetPrototype(prototypeID);
            UITHandle<UIEntityBase> result = null;

            if (prototype != null) {
                result = _SpawnEntityTypeWhenReady<UIEntityBase>(prototype, criteria, args);
            }

            return result;
        }

        public virtual UITHandle<EntityType> SpawnEntityType<EntityType>(IUIPrototype prototype, params object[] args) where EntityType : class, IUIEntity {
            return _SpawnEntityType<EntityType>(prototype, args);
        }

        public virtual UITHandle<EntityType> SpawnEntityType<EntityType>(string prototypeID, params object[] args) where EntityType : class, IUIEntity {
            IUIPrototype prototype = GetPrototype(prototypeID);
            UITHandle<EntityType> result = null;

            if (prototype != null) {
                result = _SpawnEntityType<EntityType>(prototype, args);
            }

            return result;
        }

        public virtual UITHandle<EntityType> SpawnEntityTypeWhenReady<EntityType>(IUIPrototype prototype, SpawnCriteria criteria, params object[] args) where EntityType : class, IUIEntity {
            return _SpawnEntityTypeWhenReady<EntityType>(prototype, criteria, args);
        }

        public virtual UITHandle<EntityType> SpawnEntityTypeWhenReady<EntityType>(string prototypeID, SpawnCriteria criteria, params object[] args) where EntityType : class, IUIEntity {
            IUIPrototype prototype = GetPrototype(prototypeID);
            UITHandle<EntityType> result = null;

            if (prototype != null) {
                result = _SpawnEntityTypeWhenReady<EntityType>(prototype, criteria, args);
            }

            return result;
        }

        public virtual bool DespawnHandle(UIHandle handle) {
            return DespawnHandle(handle, null);
        }

        /// <summary>
        /// A handle still waiting in spawnRequests is just dequeued and true returned, with nothing
        /// to destroy. A live handle leaves its list at once, so counts and queries treat it as
        /// gone, while DelayDespawn keeps the instance on screen until the animator finishes.
        /// </summary>
        public virtual bool DespawnHandle(UIHandle handle, UIAnimator animator) {
            bool result = false;

            if (handle != null) {
                for (int i = 0; i < spawnRequests.Count; ++i) {
                    if (spawnRequests[i].handle == handle) {
                        spawnRequests.RemoveAt(i);
                        return true;
                    }
                }

                List<UIHandle> list = GetSearchList(handle.prototype.EntityType);

                if (list != null) {
                    for (int i = 0; i < list.Count; ++i) {
                        if (list[i] == handle) {
                            // The coroutine yields before it destroys anything, so by then the
                            // handle has already been removed from the list below.
                            StartCoroutine(DelayDespawn(animator, handle));

                            list.RemoveAt(i);
                            result = true;

                            break;
                        }
                    }
                }
                else {
                    Debug.LogErrorFormat("[UIManager] DespawnHandle: Unknown UI entity type \"{0}\"", handle.entity.Prototype.EntityType.ToString());
                }
            }
            else {
                Debug.LogError("[UIManager] DespawnHandle: The provided handle is null");
            }

            return result;
        }

        /// <summary>
        /// Destroys each live entity with a matching prototype ID at once, with no out animation,
        /// across all lists, sorting after matches are found; returns whether anything matched.
        /// </summary>
        public virtual bool DespawnID(string prototypeID) {
            bool result = false;

            if (!string.IsNullOrEmpty(prototypeID)) {
                entities.ForEachValue(
                    delegate(List<UIHandle> entityList) {
                        for (int i = 0; i < entityList.Count; ++i) {
                            UIHandle handle = entityList[i];

                            if (handle.entity.Prototype.ID == prototypeID) {
                                DestroyHandle(handle);

                                // Stepping i back after RemoveAt makes the loop revisit the index
                                // that now holds the next handle.
                                entityList.RemoveAt(i--);

                                result = true;
                            }
                        }

                        if (result) {
                            Sort();
                        }
                    }
                );
            }
            else {
                Debug.LogError("[UIManager] DespawnID: The provided handle is null");
            }

            return result;
        }

        /// <summary>
        /// Same as DespawnID, matching on prototype category.
        /// </summary>
        public virtual bool DespawnCategory(string category) {
            bool result = false;

            if (!string.IsNullOrEmpty(category)) {
                entities.ForEachValue(
                    delegate(List<UIHandle> entityList) {
                        for (int i = 0; i < entityList.Count; ++i) {
                            UIHandle handle = entityList[i];

                            if (handle.entity.Prototype.Category == category) {
                                DestroyHandle(handle);

                                entityList.RemoveAt(i--);

                                result = true;
                            }
                        }

                        if (result) {
                            Sort();
                        }
                    }
                );
            }
            else {
                Debug.LogError("[UIManager] DespawnCategory: The provided handle is null");
            }

            return result;
        }

        /// <summary>
        /// Starts an UpdateAnimator coroutine on this manager and returns the animator to the
        /// caller; a null animation logs and returns null.
        /// </summary>
        public UIAnimator AnimateEntity(IUIAnimation animation, UIAnimationCallback callback = null, float timeScale = 1, float startTime = 0) {
            UIAnimator result = null;

            if (animation != null) {
                result = new UIAnimator(animation, callback, timeScale, startTime);

                StartCoroutine(UpdateAnimator(result));
            }
            else {
                Debug.LogError("[UIManager] AnimateEntry: Animation is null");
            }

            return result;
        }

        /// <summary>
        /// Instantiates the prototype's prefab, fills in the handle, files it under its entity type
        /// and root, initializes the entity, then sorts and announces the spawn. A prefab that is
        /// not a GameObject logs an error and leaves the handle untracked.
        /// </summary>
        protected virtual void _FinishSpawningHandle(UIHandle handle, object[] args) {
            if (handle != null) {
                IUIPrototype prototype = handle.prototype;
                GameObject obj = prototype.Prefab as GameObject;

                if (obj != null) {
                    GameObject instance = Instantiate(obj, Vector3.one, Quaternion.identity);

                    handle.entity = instance.GetComponent(typeof(UIEntityBase)) as IUIEntity;
                    handle.instance = instance;
                    handle.hasBeenSpawned = true;
                    handle.isAlive = true;

                    // The entity's prototype is set before OnInitialize runs.
                    handle.entity.Prototype = handle.prototype;

                    // A type outside these three cases is neither tracked nor reparented, though
                    // it is still initialized and Sort still runs.
                    switch (prototype.EntityType) {
                        case UIEntityType.Panel:
                            entities[UIEntityType.Panel].Add(handle);

                            instance.transform.SetParent(panelRoot.transform, false);
                            break;
                        case UIEntityType.Popup:
                            entities[UIEntityType.Popup].Add(handle);

                            instance.transform.SetParent(popupRoot.transform, false);
                            break;
                        case UIEntityType.Tab:
                            entities[UIEntityType.Tab].Add(handle);

                            instance.transform.SetParent(tabRoot.transform, false);
                            break;
                    }

                    // A null args array is replaced by an empty one before it reaches the entity.
                    handle.entity.OnInitialize(handle, this, args != null ? args : new object[0]);

                    Sort();

                    if (handle != null) {
                        KoEvents.DispatchEvent(UI_ENTITY_SPAWNED, new object[] { handle });
                    }
                }
                else {
                    Debug.LogError("[UIManager] Spawn: The prototype does not have a valid prefab to spawn from");
                }
            }
            else {
                Debug.LogError("[UIManager] _FinishSpawningHandle: The provided handle is null");
            }
        }

        /// <summary>
        /// Builds a handle marked not alive, then finishes spawning at once; the handle is returned
        /// even when the prefab was missing, in which case isAlive stays false.
        /// </summary>
        protected virtual UITHandle<EntityType> _SpawnEntityType<EntityType>(IUIPrototype prototype, object[] args) where EntityType : class, IUIEntity {
            UITHandle<EntityType> result = null;

            if (prototype != null) {
                UITHandle<EntityType> handle = new UITHandle<EntityType>();

                handle.isAlive = false;
                handle.hasBeenSpawned = true;
                handle.prototype = prototype;

                result = handle;

                _FinishSpawningHandle(result, args);
            }
            else {
                Debug.LogError("[UIManager] Spawn: The provided prototype is null");
            }

            return result;
        }

        /// <summary>
        /// Queues the new handle with its criteria and args for Update to instantiate later; the
        /// queue is re-sorted on every add, so its order follows SpawnCriteria's CompareTo.
        /// </summary>
        protected virtual UITHandle<EntityType> _SpawnEntityTypeWhenReady<EntityType>(IUIPrototype prototype, SpawnCriteria criteria, object[] args) where EntityType : class, IUIEntity {
            UITHandle<EntityType> result = null;

            if (prototype != null) {
                UITHandle<EntityType> handle = new UITHandle<EntityType>();

                handle.isAlive = false;
                handle.hasBeenSpawned = true;
                handle.prototype = prototype;

                result = handle;

                SpawnRequest request = new SpawnRequest();

                request.args = args;
                request.criteria = criteria;
                request.handle = result;

                spawnRequests.Add(request);

                spawnRequests.Sort();
            }
            else {
                Debug.LogError("[UIManager] Spawn: The provided prototype is null");
            }

            return result;
        }

        /// <summary>
        /// Steps the animator each fixed update until it stops animating, keeping AnimationCount
        /// raised for that span.
        /// </summary>
        protected IEnumerator UpdateAnimator(UIAnimator animator) {
            ++AnimationCount;

            while (animator != null && animator.IsAnimating) {
                animator.Step();

                yield return new WaitForFixedUpdate();
            }

            --AnimationCount;
        }

        /// <summary>
        /// Lerps the blocker colour over duration seconds using fixed timesteps; a duration of zero
        /// or less jumps straight to the end state and destination colour.
        /// </summary>
        protected IEnumerator FadeBlocker(Color destinationValue, float duration, PopupBlockerState newState) {
            popupBlockerImage.gameObject.SetActive(true);

            // Fading from the current colour means a fade cut short by Sort continues from where
            // the last one stopped. t is taken before elapsedTime grows, so the first step shows
            // the start colour; with duration 0.5 and fixedDeltaTime 0.02, t runs 0, 0.04 ... 0.96
            // over about 25 steps before the exact destination is set.
            Color startColor = popupBlockerImage.color;
            float elapsedTime = 0.0f;

            while (elapsedTime < duration) {
                float t = elapsedTime / duration;

                elapsedTime += Time.fixedDeltaTime;

                popupBlockerImage.color = Color.Lerp(startColor, destinationValue, t);

                yield return new WaitForFixedUpdate();
            }

            popupBlockerImage.color = destinationValue;

            // Clearing blockerAnimationRoutine afterwards marks that no fade is running.
            popupBlockerState = newState;

            if (newState == PopupBlockerState.FadedOut) {
                popupBlockerImage.gameObject.SetActive(false);
            }

            blockerAnimationRoutine = null;
        }

        /// <summary>
        /// Steps the exit animator to completion, waits one more fixed update, then destroys the
        /// instance and re-sorts so the blocker reflects the shorter popup list.
        /// </summary>
        protected IEnumerator DelayDespawn(UIAnimator animator, UIHandle handle) {
            while (animator != null && animator.IsAnimating) {
                animator.Step();

                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForFixedUpdate();

            DestroyHandle(handle);

            Sort();
        }

        /// <summary>
        /// Returns null only for a type missing from entities, which Awake prevents for defined
        /// enum values.
        /// </summary>
        protected List<UIHandle> GetSearchList(UIEntityType entityType) {
            List<UIHandle> result = null;

            entities.TryGetValue(entityType, out result);

            return result;
        }

        /// <summary>
        /// Calls the entity's OnTerminate, marks the handle not alive and destroys its GameObject;
        /// it leaves the lists alone, so callers remove the handle themselves.
        /// </summary>
        protected void DestroyHandle(UIHandle handle) {
            handle.entity.OnTerminate();

            handle.isAlive = false;

            Destroy(handle.instance as GameObject);
        }

        /// <summary>
        /// Queue entry tying a handle to its criteria and args; sorting spawnRequests orders
        /// entries solely by SpawnCriteria.CompareTo.
        /// </summary>
        protected class SpawnRequest : System.IComparable<SpawnRequest> {
            public SpawnCriteria criteria;
            public UIHandle handle;
            public object[] args;

            public int CompareTo(SpawnRequest other) {
                return criteria.CompareTo(other.criteria);
            }
        }
    }
}
