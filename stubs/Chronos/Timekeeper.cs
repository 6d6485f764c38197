// Stand-in for Chronos (time control): the Timekeeper singleton and its named global clocks.
using System.Collections.Generic;
using UnityEngine;

namespace Chronos
{
    public class Timekeeper : MonoBehaviour
    {
        public static Timekeeper instance;
        readonly Dictionary<string, GlobalClock> clocks = new Dictionary<string, GlobalClock>();

        void Awake()
        {
            instance = this;
        }

        public GlobalClock AddClock(string key)
        {
            GlobalClock clock = gameObject.AddComponent<GlobalClock>();
            clock.key = key;
            clocks[key] = clock;
            return clock;
        }

        public GlobalClock Clock(string key)
        {
            return clocks[key];
        }

        internal static void HostReset()
        {
            instance = null;
        }
    }

    public class Clock : MonoBehaviour
    {
        /// <summary>
        /// Setting this scales nothing in this stub, unlike Chronos, where a clock's time scale
        /// speeds or slows its timelines.
        /// </summary>
        public float localTimeScale = 1f;
    }

    public class GlobalClock : Clock
    {
        public string key;
    }
}
