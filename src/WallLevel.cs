using System.Collections.Generic;
using UnityEngine;

public class WallLevel : MonoBehaviour {
    public List<Transform> children;

    /// <summary>
    /// Entry i of the level's wall table is how many walls of length i + 1 it spawns. Walls stand
    /// on the lines between the food columns, in the rows between two pillar rows.
    /// </summary>
    public void Reset(int index) {
        if (!Economy.isReady) {
            Debug.LogWarning("Something wrong! Economy not yet inited!");
            return;
        }

        var walls = Economy.Api.GetWallByLevel(index);

        var lengths = new List<int>();
        for (int i = 0; i < walls.Length; i++) {
            for (int j = 0; j < walls[i]; j++) {
                lengths.Add(i + 1);
            }
        }

        this.children = PrefabPool.Resize(this.children, lengths.Count, "wall");

        for (int i = 0; i < this.children.Count; i++) {
            var length = lengths[i];
            // Rows 2 to 9 past the barrier or a tower are free of pillars.
            var z = 10 * UnityEngine.Random.Range(0, 3) + UnityEngine.Random.Range(2, 11 - length);
            var t = this.children[i];
            t.SetParent(this.transform, false);
            t.localPosition = new Vector3(UnityEngine.Random.Range(-1, 3), 0, z + (length - 1) / 2f);
            t.localScale = new Vector3(1, 1, length);
        }
    }
}
