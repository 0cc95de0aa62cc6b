using System;
using UnityEngine;

/// <summary>
/// The min and max block count of each pillar: pillar i ranges from minMax[2i] to minMax[2i + 1].
/// </summary>
[Serializable]
public class MM_Value {
    public int[] minMax;

    /// <summary>
    /// Both bounds are included.
    /// </summary>
    public int GetRandomValue(int i) {
        return UnityEngine.Random.Range(minMax[2 * i], minMax[2 * i + 1] + 1);
    }
}

/// <summary>
/// Pillar rows by tier. Tier 1 picks easy and 2 picks medium; every other tier picks hard.
/// </summary>
[Serializable]
public class MM_Config {
    public MM_Value[] easy;
    public MM_Value[] medium;
    public MM_Value[] hard;

    public MM_Value GetRandomPilarVO(int tier) {
        var list = tier == 1 ? easy : tier == 2 ? medium : hard;
        return list[UnityEngine.Random.Range(0, list.Length)];
    }
}
