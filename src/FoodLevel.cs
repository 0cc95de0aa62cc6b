/*
 * Scatters food items on a fixed grid for a level. Reset expands the level's collectible counts
 * into one value per item, resizes the pooled children to match, and places each child on a
 * shuffled grid cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FoodLevel : MonoBehaviour {
    public List<Food> children;

    static HashSet<int> skipZs;
    static List<Vector3> cachePos;
    /// <summary>
    /// The grid is built once: x runs from -1.5 to 2.5 and z from 0 to 34, minus the eight skipped
    /// rows, giving 27 rows of 5, or 135 cells.
    /// </summary>
    static List<Vector3> GetRandomPos(int total) {
        if (cachePos == null) {
            cachePos = new List<Vector3>();
            for (int z = 0; z < 35; z++) {
                if (skipZs.Contains(z)) {
                    continue;
                }
                for (int x = -2; x < 3; x++) {
                    cachePos.Add(new Vector3(x + 0.5f, 0, z));
                }
            }
        }

        // Shuffles the shared list in place, so each call reorders the cache and returns its first
        // total cells, capped at 135.
        for (int pos = cachePos.Count - 1; pos > 0; pos--) {
            var j = UnityEngine.Random.Range(0, pos);

            var temp = cachePos[pos];
            cachePos[pos] = cachePos[j];
            cachePos[j] = temp;
        }

        if (total >= cachePos.Count) {
            total = cachePos.Count;
        }

        var positions = new List<Vector3>();

        for (int i = 0; i < total; i++) {
            positions.Add(cachePos[i]);
        }

        return positions;
    }

    /// <summary>
    /// Runs before any static member is used, so skipZs is filled before GetRandomPos reads it.
    /// </summary>
    static FoodLevel() {
        skipZs = new HashSet<int>();
        skipZs.Add(0);
        skipZs.Add(1);
        skipZs.Add(10);
        skipZs.Add(11);
        skipZs.Add(20);
        skipZs.Add(21);
        skipZs.Add(30);
        skipZs.Add(31);
    }

    public void Reset(int index) {
        if (!Economy.isReady) {
            Debug.LogWarning("Something wrong! Economy not yet inited!");
            return;
        }

        var collectibles = Economy.Api.GetCollectibleByLevel(index);

        var realCollectibles = new List<int>();
        // Entry i is a count of items worth i + 1: counts [3, 1] give values 1, 1, 1, 2.
        for (int i = 0; i < collectibles.Length; i++) {
            var total = collectibles[i];
            for (int j = 0; j < total; j++) {
                realCollectibles.Add(i + 1);
            }
        }

        int n = realCollectibles.Count;
        this.children = PrefabPool.Resize<Food>(this.children, n, "food");
        var myPos = GetRandomPos(n);

        for (int i = 0; i < this.children.Count; i++) {
            var t = this.children[i].transform;
            t.SetParent(this.transform, false);
            t.localPosition = myPos[i];
            this.children[i].foodValue = realCollectibles[i];
        }
    }
}
