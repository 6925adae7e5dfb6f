// Stand-in for the Steam client (Steamworks.NET): SteamAPI start-up, which refuses unless SteamStandIn.SetOwned was called, and callback delivery.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool s_initialized;
        internal static uint s_appId;
        internal static readonly List<object> s_callbacks = new List<object>();
        private static readonly Queue<Action> s_pending = new Queue<Action>();

        // True means the game was not started through Steam and must quit; Steam then starts it.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            s_appId = unOwnAppID.m_AppId;
            return !SteamStandIn.s_owned;
        }

        public static bool Init()
        {
            s_initialized = SteamStandIn.s_owned;
            return s_initialized;
        }

        public static bool IsSteamRunning()
        {
            return SteamStandIn.s_owned;
        }

        // After shutdown nothing is delivered; a new Init needs new requests and Callback<T>s.
        public static void Shutdown()
        {
            s_initialized = false;
            s_pending.Clear();
            s_callbacks.Clear();
            SteamUserStats.s_received = false;
        }

        // Delivers the results queued since the last run to the registered Callback<T>s.
        public static void RunCallbacks()
        {
            while (s_initialized && s_pending.Count > 0)
            {
                s_pending.Dequeue()();
            }
        }

        internal static void Post(Action delivery)
        {
            s_pending.Enqueue(delivery);
        }

        internal static void Dispatch<T>(T result)
        {
            foreach (object callback in s_callbacks.ToArray())
            {
                Callback<T> handler = callback as Callback<T>;
                if (handler != null)
                {
                    handler.Dispatch(result);
                }
            }
        }

        internal static void ResetState()
        {
            Shutdown();
            s_appId = 0;
        }
    }
}
