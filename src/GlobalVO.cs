/*
 * Serializable data shapes for the config. GlobalVO holds global tuning values, with defaults set
 * by field initializers. CollectibleVO and WallVO hold per-difficulty int arrays that Economy
 * picks by level.
 */
using System;
using UnityEngine;

[Serializable]
public class GlobalVO {
    public string version;
    public string config;
    public bool SNAKE_UNDEAD;

    public float CAMERA_OFFSET_X;
    /// <summary>
    /// When true, CameraFollow stops rotating and holds its x position fixed.
    /// </summary>
    public bool LOCK_CAMERA_ROTATION;

    public float ADS_INTERVAL = 30;

    public int SNAKE_START_LENGTH = 4;
    public float SNAKE_NORMAL_SPEED = 12;
    public float SNAKE_BOOST_SPEED = 36;
    public float SNAKE_BOOST_DURATION = 5.5f;

    public float TOUCH_SENSITIVE = 4;
    public float TIME_BROKEN_DOWN = 0.1f;
    public int STAR_PILAR_PACE = 5;
    public int STAR_PILAR_BLOCK_MIN = 25;

    public float CAMERA_OFFSET_Y = 10;
    public float CAMERA_OFFSET_Z = -25;

    public int SNAKE_INCREASE_SPEED_BARRIER = 5;
    public float SNAKE_INCREASE_SPEED_VALUE = 1;
    public float SNAKE_MAX_SPEED = 16;

    public int INTRO_RAINBOW_VALUE = 25;
    public int INTRO_RAINBOW_COUNT = 5;
    public int FIRST_LEVEL_DISTANCE = 60;
    public int MAX_REVIVE = 5;
}

[Serializable]
public class CollectibleVO {
    /// <summary>
    /// FoodLevel reads each entry as a count of items whose value is the entry's index plus one.
    /// </summary>
    public int[] easy;
    public int[] medium;
    public int[] hard;
}

[Serializable]
public class WallVO {
    public int[] easy;
    public int[] medium;
    public int[] hard;
}
