// Stand-in for Chronos (time control): the Timekeeper singleton and its named global clocks.
using System.Linq;
using UnityEngine;

namespace Chronos
{
    public class Timekeeper : MonoBehaviour
    {
        public static Timekeeper instance;

        void Awake()
        {
            instance = this;
        }

        public GlobalClock AddClock(string key)
        {
            GlobalClock clock = gameObject.AddComponent<GlobalClock>();
            clock.key = key;
            return clock;
        }

        public GlobalClock Clock(string key)
        {
            return Host.All<GlobalClock>().First(c => c.key == key);
        }

        internal static void HostReset()
        {
            instance = null;
        }
    }

    public class Clock : MonoBehaviour
    {
        public float localTimeScale = 1f;
    }

    public class GlobalClock : Clock
    {
        public string key;
    }
}
