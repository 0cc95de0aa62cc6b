/*
 * Keeps one stack of inactive instances per prefab id: Resize pushes objects onto it when a list
 * shrinks and pops them before instantiating when a list grows. Awake sets the static api and
 * cache, so Resize works only after a pool has awakened. Duplicate ids make Awake throw, and an
 * unknown id makes Resize throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : MonoBehaviour {

    static PrefabPool api;
    static Dictionary<string, Prefab> cache;

    [Serializable]
    public class Prefab {
        public string id;
        public GameObject prefab;
        internal Stack<GameObject> pool = new Stack<GameObject>();
    }

    public Prefab[] prefabs;

    /// <summary>
    /// Returns list with exactly n entries, all active. Entries past n go back to the pool, and
    /// pooled objects are used before new ones are instantiated.
    /// </summary>
    public static List<T> Resize<T>(List<T> list, int n, string prefabId) where T : Component {
        if (list == null) list = new List<T>();
        var p = cache[prefabId];

        while (list.Count > n) {
            var last = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            last.gameObject.SetActive(false);
            // Returned objects move under the pool and keep that parent when reused, so callers
            // reparent them, as WallLevel does.
            last.transform.SetParent(api.transform, false);
            p.pool.Push(last.gameObject);
        }

        for (var i = 0; i < list.Count; i++) {
            list[i].gameObject.SetActive(true);
        }

        while (list.Count < n) {
            var go = p.pool.Count > 0 ? p.pool.Pop() : Instantiate(p.prefab);
            go.SetActive(true);
            list.Add(go.GetComponent<T>());
        }
        return list;
    }

    void Awake() {
        api = this;
        cache = new Dictionary<string, Prefab>();
        for (var i = 0; i < this.prefabs.Length; i++) {
            cache.Add(this.prefabs[i].id, this.prefabs[i]);
        }
    }
}
