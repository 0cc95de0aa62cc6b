/*
 * Game tuning loaded from a remote config that answers per-level queries about barriers, towers,
 * collectibles and walls. Until loading finishes, each query returns null with a warning. After
 * that it maps the level through levels to a difficulty position and picks from the matching set.
 */
using System;
using UnityEngine;

[Serializable]
public class Economy : BRAVOLIA_EconomyT<Economy> {

    static bool USE_S3_CONFIG = true;

    const string sheetURL = "https://sheet.example/exec?pass=YOUR_PASSWORD";
    const string s3URL = "https://cdn.example/Config/Economy.txt";

    public override string configURL {
        get {
            // The static flag chooses which of the two endpoints is fetched.
            return USE_S3_CONFIG ? s3URL : sheetURL;
        }
    }
    public override string resourceID {
        get {
            return "economy";
        }
    }

    [SerializeField]
    public GlobalVO global;
    [SerializeField]
    public int[] levels;
    [SerializeField]
    public MM_Config barriers;
    [SerializeField]
    public MM_Config towers;
    [SerializeField]
    public CollectibleVO collectibles;
    [SerializeField]
    public WallVO walls;


    static MM_Value firstBarrier = new MM_Value() {
        minMax = new int[] { 1, 2,
            1, 2,
            1, 2,
            1, 2,
            1, 2 }
    };

    public MM_Value GetBarrierByLevel(int lv) {

        if (!isReady) {
            Debug.LogWarning("Economy is not ready!");
            return null;
        }

        // Level 0 skips the lookup and always gets the fixed set of five 1-to-2 pairs above.
        if (lv == 0) {
            return firstBarrier;
        }

        int pos = BRAVOLIA_Utils.Get(this.levels, lv, -1);

        return barriers.GetRandomPilarVO(pos);
    }

    public MM_Value GetTowerByLevel(int lv) {
        if (!isReady) {
            Debug.LogWarning("Economy is not ready!");
            return null;
        }

        int pos = BRAVOLIA_Utils.Get(this.levels, lv, -1);

        return towers.GetRandomPilarVO(pos);
    }

    public int[] GetCollectibleByLevel(int lv) {
        if (!isReady) {
            Debug.LogWarning("Economy is not ready!");
            return null;
        }

        int pos = BRAVOLIA_Utils.Get(this.levels, lv, -1);
        // Position 1 is easy, 2 is medium, and any other value, such as -1, falls to hard.
        // GetWallByLevel uses the same mapping.
        if (pos == 1) {
            return this.collectibles.easy;
        } else if (pos == 2) {
            return this.collectibles.medium;
        } else {
            return this.collectibles.hard;
        }
    }

    public int[] GetWallByLevel(int lv) {
        if (!isReady) {
            Debug.LogWarning("Economy is not ready!");
            return null;
        }

        int pos = BRAVOLIA_Utils.Get(this.levels, lv, -1);
        if (pos == 1) {
            return this.walls.easy;
        } else if (pos == 2) {
            return this.walls.medium;
        } else {
            return this.walls.hard;
        }
    }

    static int[] StarValues = new int[] { 25, 30, 25, 40 };

    public int RandomStarValue() {
        // Range gives 0 to 9999, and 10000 divides evenly by 4, so each slot is equally likely. 25
        // fills two slots and comes up half the time, while 30 and 40 come up a quarter each.
        return StarValues[UnityEngine.Random.Range(0, 10000) % StarValues.Length];
    }
}
