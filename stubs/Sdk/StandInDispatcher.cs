// Stand-in plumbing for the outside SDKs: delivers their callbacks on a later frame, as the real plug-ins do.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game")]

namespace Sdk
{
    internal sealed class StandInDispatcher : MonoBehaviour
    {
        private static readonly List<Action> queue = new List<Action>();
        private static StandInDispatcher instance;

        /// <summary>
        /// Queues an action for the next frame, creating the hidden host object on first use.
        /// </summary>
        public static void Post(Action action)
        {
            if (instance == null)
            {
                GameObject host = new GameObject("SdkStandIns");
                UnityEngine.Object.DontDestroyOnLoad(host);
                instance = host.AddComponent<StandInDispatcher>();
            }
            lock (queue)
            {
                queue.Add(action);
            }
        }

        /// <summary>
        /// The engine's reset destroys the host; callbacks still queued then belong to the finished run.
        /// </summary>
        private void OnDestroy()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        private void Update()
        {
            Action[] due;
            lock (queue)
            {
                due = queue.ToArray();
                queue.Clear();
            }
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
