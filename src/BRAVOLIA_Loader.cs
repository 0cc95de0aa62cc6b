using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Queues web loads and starts one a frame, the highest priority first. The callbacks
/// run on the frame loop too.
/// </summary>
public class BRAVOLIA_Loader : MonoBehaviour {

    static BRAVOLIA_Loader api;
    static HttpClient http = new HttpClient();

    public abstract class Asset {
        public string url;
        public bool preferLocalContent;
        public int priority;
        internal Task<string> task;
        internal abstract void Finish();
    }

    public class Asset<T> : Asset {
        Action<T> onComplete;
        Action<string> onError;

        public Asset<T> Set_OnComplete(Action<T> action) {
            onComplete = action;
            return this;
        }

        public Asset<T> Set_OnError(Action<string> action) {
            onError = action;
            return this;
        }

        internal override void Finish() {
            if (task.IsCompletedSuccessfully) {
                onComplete?.Invoke((T) (object) task.Result);
            } else if (onError != null) {
                onError(task.Exception.GetBaseException().Message);
            }
        }
    }

    List<Asset> queue = new List<Asset>();
    List<Asset> loading = new List<Asset>();

    void Awake() {
        api = this;
    }

    /// <summary>
    /// Loads the text at url with an HTTP GET; T is the type the text is handed on as.
    /// </summary>
    public static Asset<T> Load_Web<T>(string url) {
        if (api == null) {
            new GameObject("BRAVOLIA_Loader").AddComponent<BRAVOLIA_Loader>();
        }
        var asset = new Asset<T> { url = url };
        api.queue.Add(asset);
        return asset;
    }

    void Update() {
        if (this.queue.Count > 0) {
            var next = this.queue.OrderByDescending(a => a.priority).First();
            this.queue.Remove(next);
            next.task = http.GetStringAsync(next.url);
            this.loading.Add(next);
        }

        foreach (var asset in this.loading.ToArray()) {
            if (asset.task.IsCompleted) {
                this.loading.Remove(asset);
                asset.Finish();
            }
        }
    }
}
