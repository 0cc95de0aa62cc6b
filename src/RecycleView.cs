using UnityEngine;

/// <summary>
/// A child of a RecycleView that is rebuilt for the level it shows.
/// </summary>
public interface IRecycleItem {
    void Reset(int level);
}

/// <summary>
/// Keeps its IRecycleItem children on the levels around uniPosition: the level just passed and
/// the next ones. Level L is shown by child L % count.
/// </summary>
public class RecycleView : MonoBehaviour {

    public float uniOffset;
    public float itemSpacing = 40;

    float _uniPosition;
    IRecycleItem[] items;
    int[] levels;

    public float uniPosition {
        get { return _uniPosition; }
        set {
            _uniPosition = value;
            Refresh(false);
        }
    }

    /// <summary>
    /// How many item spacings uniPosition is past uniOffset.
    /// </summary>
    public float itemPosition {
        get { return (_uniPosition - uniOffset) / itemSpacing; }
    }

    void Awake() {
        this.items = GetComponentsInChildren<IRecycleItem>();
        this.levels = new int[this.items.Length];
        for (var i = 0; i < this.levels.Length; i++) {
            this.levels[i] = -1;
        }
    }

    /// <summary>
    /// Resets the items whose level changed, or all of them when force is set.
    /// </summary>
    public void Refresh(bool force) {
        var first = Mathf.Max(0, Mathf.FloorToInt(itemPosition) - 1);
        for (var level = first; level < first + this.items.Length; level++) {
            var i = level % this.items.Length;
            if (force || this.levels[i] != level) {
                this.levels[i] = level;
                this.items[i].Reset(level);
            }
        }
    }
}
