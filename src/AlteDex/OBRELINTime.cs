using System.Collections.Generic;
using UnityEngine;

namespace AlteDex
{
    /// <summary>
    /// Repeating timers for the beam scripts. One instance lives in the scene; each timer calls
    /// its callback every rate seconds of scaled time, at most once a frame, from Update.
    /// </summary>
    public class OBRELINTime : MonoBehaviour
    {
        public static OBRELINTime time;

        class Timer
        {
            public int id;
            public float rate;
            public float next;
            public System.Action callback;
        }

        List<Timer> timers = new List<Timer>();
        // Ids start at 1, so 0 (an unset id) never names a running timer.
        int lastId;

        void Awake()
        {
            time = this;
        }

        /// <summary>
        /// Starts a timer whose first call comes rate seconds from now. Returns its id for
        /// RemoveTimer.
        /// </summary>
        public int AddTimer(float rate, System.Action callback)
        {
            lastId++;
            Timer t = new Timer();
            t.id = lastId;
            t.rate = rate;
            t.next = Time.time + rate;
            t.callback = callback;
            timers.Add(t);
            return lastId;
        }

        /// <summary>
        /// Stops the timer with this id; unknown ids are ignored.
        /// </summary>
        public void RemoveTimer(int id)
        {
            for (int i = 0; i < timers.Count; i++)
            {
                if (timers[i].id == id)
                {
                    timers.RemoveAt(i);
                    return;
                }
            }
        }

        void Update()
        {
            // Counting down keeps the loop valid when a callback removes its own timer.
            for (int i = timers.Count - 1; i >= 0; i--)
            {
                if (i < timers.Count && timers[i].next <= Time.time)
                {
                    Timer t = timers[i];
                    t.next += t.rate;
                    // A rate shorter than a frame is called once a frame, not caught up.
                    if (t.next < Time.time)
                    {
                        t.next = Time.time;
                    }
                    t.callback();
                }
            }
        }
    }
}
