using System;
using System.Collections.Generic;
using UnityEngine;

namespace gc {

    /// <summary>
    /// Delayed calls and waits, run on the frame loop by a hidden behaviour.
    /// </summary>
    public class Async : MonoBehaviour {

        static Async api;

        class Job {
            public string id;
            public Action func;
            public float time;
            public Func<bool> condition;
            public int frame;
        }

        List<Job> jobs = new List<Job>();

        static Async Api {
            get {
                if (api == null) {
                    new GameObject("gc.Async").AddComponent<Async>();
                }
                return api;
            }
        }

        void Awake() {
            api = this;
        }

        /// <summary>
        /// Runs func once after delayTime seconds. While a call with the same id is pending,
        /// replace false drops the new call and replace true puts it in place of the pending one.
        /// </summary>
        public static void Call(Action func, float delayTime, string id = null, bool replace = false) {
            var jobs = Api.jobs;
            var pending = id == null ? -1 : jobs.FindIndex(j => j.id == id);
            if (pending >= 0) {
                if (!replace) return;
                jobs.RemoveAt(pending);
            }
            jobs.Add(new Job { id = id, func = func, time = Time.time + delayTime });
        }

        /// <summary>
        /// Checks condition on each frame from the next one on, and runs action once it holds.
        /// </summary>
        public static void Wait(Func<bool> condition, Action action) {
            Api.jobs.Add(new Job { func = action, condition = condition, frame = Time.frameCount });
        }

        void Update() {
            foreach (var job in this.jobs.ToArray()) {
                var due = job.condition == null ? Time.time >= job.time : Time.frameCount > job.frame && job.condition();
                if (due) {
                    this.jobs.Remove(job);
                    job.func();
                }
            }
        }
    }
}
