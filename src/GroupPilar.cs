/*
 * Builds one row of pilars for a level and sinks the row once the snake has passed it. Reset takes
 * per-slot block counts from the economy's barrier or tower data for that level. It may turn one
 * pilar into a star, using static fields shared by all groups to keep stars more than
 * STAR_PILAR_PACE levels apart and to block a new star while the last one is still a star. Once
 * the snake is more than 2 units beyond the row in z, Update sinks it by 50 units and collapses
 * its remaining blocks.
 */
using UnityEngine;
using gc;
using DG.Tweening;
public class GroupPilar : MonoBehaviour
{
    /// <summary>
    /// Level index of the latest star; GameController sets it to -1 for each new run.
    /// </summary>
    public static int _lastStarIndex;
    public Pilar[] pilars;

    /// <summary>
    /// Shared across groups: while the last star pilar still has isStar set, no new star is placed.
    /// </summary>
    private static Pilar _lastStarPilar;

    bool isHidden;

    private Tween tween;

    public void Reset( int index, bool isBarrier)
    {
        if (!Economy.isReady) {
            Debug.LogWarning("Something wrong! Economy not yet inited!");
            return;
        }

        //do reset

        isHidden = false;

        if (tween != null) {
            tween.Kill();
        }
        var pos = transform.localPosition;
        pos.y = 0;
        transform.localPosition = pos;

        var mmval = isBarrier ? Economy.Api.GetBarrierByLevel(index) : Economy.Api.GetTowerByLevel(index);
        var g = Economy.Api.global;


        //for build star-pilar
        var isStarPilar = false;

        // While the snake is super, no star is placed and the pace counter moves to at least the
        // next level. At level 7, for example, the next star needs an index above 8 plus
        // STAR_PILAR_PACE.
        if (SnakeController.api.IsSuper) {
            _lastStarIndex = Mathf.Max(_lastStarIndex, index + 1);
        } else {
            isStarPilar = (_lastStarPilar == null || _lastStarPilar.isStar == false)
                          &&
                          ( index - _lastStarIndex > g.STAR_PILAR_PACE);
        }


        for (var i = 0; i < pilars.Length; i++) {
            if (pilars[i] == null) {
                Debug.LogWarning("Pilar should not be null!");
                continue;
            }

            var value = mmval.GetRandomValue(i);
            //convert to star
            var isStar = isStarPilar && value >= g.STAR_PILAR_BLOCK_MIN;
            // Only the first slot whose value reaches STAR_PILAR_BLOCK_MIN becomes the star,
            // because isStarPilar is then cleared. The first INTRO_RAINBOW_COUNT stars, counted in
            // the static starCount, get the fixed intro value.
            if (isStar) {

                if (GameController.starCount < g.INTRO_RAINBOW_COUNT) {
                    pilars[i].blockCount = g.INTRO_RAINBOW_VALUE;
                } else {
                    pilars[i].blockCount = Economy.Api.RandomStarValue();
                }

                isStarPilar = false;
                GameController.starCount++;
                _lastStarPilar = pilars[i];
                _lastStarIndex = index;
            } else {
                pilars[i].blockCount = value;
            }

            pilars[i].Reset(isStar);
            // Slots sit at x = i - 2, so five pilars span -2 to 2.
            pilars[i].transform.localPosition = new Vector3(i - 2, 0, 0);
        }
    }

    void Update() {
        //do not update if hidden
        if (isHidden) return;

        //snake not yet spawn
        if (SnakeController.api == null) return;

        var head = SnakeController.api.transform;

        //Snake is far away ~ 2 meter
        if (head.position.z > transform.position.z + 2) {
            isHidden = true;
            if (tween != null) tween.Kill();
            tween = transform.DOLocalMoveY(-50, 1).SetEase(Ease.InBack);

            //total
            var total = 0;
            for (var i = 0; i < pilars.Length; i++) {
                var p = pilars[i];
                if (p == null) continue;
                total += p.blockCount - p.totalCollapse;
            }
            for (var i = 0; i < pilars.Length; i++) {
                var p = pilars[i];
                if (p == null) continue;
                p.CollapseAll(Mathf.CeilToInt(total / 20f));
            }
        }
    }
}
