using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quavarel.Managers
{
    /// <summary>
    /// Runs each registered loadable's BeginLoad to its end, one at a time, lowest priority first
    /// and in registration order on ties. A loadable is done when its BeginLoad ends; one that
    /// throws, or reports a complete but unsuccessful response, is logged and skipped.
    /// </summary>
    public class KoLoader : KoSingletonManager<KoLoader>
    {
        public const string LOG_CATEGORY = "Loader";

        private class Entry
        {
            public ILoadable loadable;
            public int priority;
        }

        private readonly List<Entry> pending = new List<Entry>();
        private readonly HashSet<ILoadable> registered = new HashSet<ILoadable>();
        private KoProgress progress;
        private bool isLoading;
        private bool started;

        /// <summary>
        /// True from the start until every loadable registered so far has finished, so loadables
        /// registered during the first frame's Start calls are waited for.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading || !started; }
        }

        /// <summary>
        /// Steps are loadables: the finished ones over all registered.
        /// </summary>
        public KoProgress LoaderProgress
        {
            get { return progress; }
        }

        /// <summary>
        /// Registering the same loadable again is ignored.
        /// </summary>
        public void Register(ILoadable loadable, int priority)
        {
            if (loadable == null || !registered.Add(loadable))
            {
                return;
            }

            pending.Add(new Entry { loadable = loadable, priority = priority });
            progress.totalSteps++;

            if (started && !isLoading)
            {
                StartCoroutine(LoadAll());
            }
        }

        public static IEnumerator InvokeInSeconds(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);

            if (action != null)
            {
                action();
            }
        }

        protected override void Start()
        {
            base.Start();

            StartCoroutine(LoadAll());
        }

        private IEnumerator LoadAll()
        {
            isLoading = true;

            // Lets every Start of this frame register before the first pick.
            if (!started)
            {
                yield return null;
                started = true;
            }

            while (pending.Count > 0)
            {
                int next = 0;

                for (int i = 1; i < pending.Count; i++)
                {
                    if (pending[i].priority < pending[next].priority)
                    {
                        next = i;
                    }
                }

                ILoadable loadable = pending[next].loadable;
                pending.RemoveAt(next);

                // A loadable destroyed before its turn (a Unity object reading as null) is skipped.
                UnityEngine.Object unityObject = loadable as UnityEngine.Object;

                if (unityObject == null && loadable is UnityEngine.Object)
                {
                    progress.currentStepIndex++;
                    continue;
                }

                KoLogger.Log(LOG_CATEGORY, string.Format("[KoLoader] Loading {0}", loadable.GetType().Name));

                IEnumerator routine = loadable.BeginLoad();
                bool failed = false;

                while (routine != null)
                {
                    object current;

                    try
                    {
                        if (!routine.MoveNext())
                        {
                            break;
                        }

                        current = routine.Current;
                    }
                    catch (Exception e)
                    {
                        KoLogger.LogException(e);
                        failed = true;
                        break;
                    }

                    yield return current;
                }

                LoadResponse response = loadable.GetLoadResponse();

                if (failed || (response.loadComplete && !response.success))
                {
                    KoLogger.LogError(LOG_CATEGORY, string.Format("[KoLoader] {0} failed to load: {1}", loadable.GetType().Name, response.message));
                }
                else
                {
                    loadable.IsLoaded = true;
                }

                progress.currentStepIndex++;
            }

            isLoading = false;
        }
    }
}
