/*
 * Represents one recyclable level segment. Reset stores the level, reactivates the barrier and
 * rebuilds the barrier row, the tower rows spaced towerSpacing apart in z, the food and the walls,
 * then places the segment at offset + spacing * level.
 */
using UnityEngine;

public class LevelRecycle : MonoBehaviour, IRecycleItem {

    [Range(0, 100)]
    public int level;
    public GroupPilar barrier;
    public GroupPilar[] towers;
    public FoodLevel foods;
    public WallLevel walls;
    public Vector3 spacing;
    public Vector3 offset;

    public int towerSpacing = 10;

    public void Reset(int level) {
        this.level = level;
        barrier.gameObject.SetActive(true);
        Refresh ();
    }

    void Refresh() {
        // Unity's overloaded equality makes this true for a destroyed component, so a destroyed
        // segment is skipped.
        if (this == null) return;

        barrier.Reset(level, true);

        for (var i = 0; i < towers.Length; i++) {
            towers[i].Reset(level, false);
            towers[i].transform.localPosition = new Vector3(0, 0, towerSpacing * (i + 1));
        }

        foods.Reset (level);
        walls.Reset (level);

        //variable Level
        transform.localPosition = offset + spacing * level;
    }


}
