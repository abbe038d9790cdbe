// Stand-in plumbing for the outside SDKs: delivers their callbacks on a later frame, as the real plug-ins do, and reads the
// account a setting names as signed in on the device.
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

    internal static class StandInAccount
    {
        /// <summary>
        /// The account the setting names as signed in on the device, "&lt;id&gt; &lt;name&gt;": { id, name }, or null when unset.
        /// </summary>
        public static string[] FromSetting(string setting)
        {
            string value = Environment.GetEnvironmentVariable(setting);
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            string[] parts = value.Trim().Split(new[] { ' ' }, 2);
            return new[] { parts[0], parts.Length > 1 ? parts[1].Trim() : string.Empty };
        }
    }
}
