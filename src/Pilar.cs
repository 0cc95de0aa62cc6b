/*
 * Represents a column of stacked block renderers that the player knocks down one at a time.
 * Refresh resizes the pooled blocks to blockCount, stacks them under holder with a per-block
 * offset, twist and shrinking scale, and colors them from listColors, which Reset fills first.
 * Star pilars run a coroutine that shifts the colors by one step every 0.1 s. CollapseOne hides
 * the next block in index order, updates the counter text and lowers holder by one block height.
 * CollapseAll hides every block at once and plays fewer effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Pilar : MonoBehaviour {

    [Range(0, 50)]
    public int blockCount;

    public List<Renderer> children = new List<Renderer>();
    public Text3D text;
    public Vector3 blockOffset;
    public Vector3 blockSpacing;
    [Range(-30, 30)]
    public float blockRotation;
    [Range(0.8f, 1.1f)]
    public float blockScale;
    public BoxCollider box;

    public Material blockMaterial;
    private Color[] listColors;//top-down color list

    public Transform holder;


    private bool _isStar;

    private Tween tween;

    public bool isStar {
        get { return _isStar;}
        set {
            // Setting the same value does nothing. Setting false stops the rotation at its next
            // tick, because the loop checks _isStar.
            if ( _isStar == value) return;
            _isStar = value;
            listColors = AssetDB.Api.GetPilarBlockColors(_isStar, blockCount);
            if (_isStar) {
                StartCoroutine(RotateColors());
            }
        }
    }

    IEnumerator RotateColors() {
        var offset = 0;
        var delay = new WaitForSeconds(0.1f);
        while (_isStar) {
            RefreshColors(listColors, blockMaterial, children, offset);
            // The offset wraps at the color count, so with 4 colors it cycles 0, 1, 2, 3, 0.
            offset = (offset + 1)%listColors.Length;
            yield return delay;
        }
    }

    void RefreshColors(Color[] colors, Material source, List<Renderer> list, int offset) {
        if (colors == null || colors.Length == 0) {
            Debug.LogWarning("Invalid source colors");
            return;
        }
        for (var i = 0; i < list.Count; i++) {
            // Block i gets color (i + offset) mod count, so colors repeat when there are more
            // blocks than colors.
            var color = colors[(i + offset) % colors.Length];
            list[i].sharedMaterial = AssetDB.Api.GetColorMaterial(color);
        }
    }


    public void Reset(bool pStar) {
        if (this == null) return;
        // Stops any running rotation before a new one may start, so at most one runs at a time.
        StopAllCoroutines();
        totalCollapse = 0;

        _isStar = pStar;
        listColors = AssetDB.Api.GetPilarBlockColors(_isStar, blockCount);
        if (_isStar) {
            StartCoroutine(RotateColors());
        }

        if (this.tween != null) this.tween.Kill();
        var pos = holder.localPosition;
        pos.y = 0;
        holder.localPosition = pos;

        for (var i = 0; i < children.Count; i++) {
            if (children[i] == null) continue;
            children[i].gameObject.SetActive(true);
        }

        Refresh();
    }

    /// <summary>
    /// Blocks knocked down so far, counted from index 0.
    /// </summary>
    public int totalCollapse { get; private set; }

    public void CollapseOne() {
        if (totalCollapse >= children.Count) {
            Debug.LogWarning("CollapseOne - Pilar is collapsed!");
            return;
        }

        var rd = children[totalCollapse];
        // Uses the same index as RefreshColors at offset 0, so the effect matches the block's
        // unrotated color.
        var colorId = totalCollapse % listColors.Length;

        rd.gameObject.SetActive(false);
        EffectPool.Play("broken_down", rd.transform.position, listColors[colorId]);


        //Collapse Animation
        totalCollapse++;
        text.Text = (blockCount - totalCollapse).ToString();
        if (totalCollapse == blockCount) {
            EffectPool.Play("broken_single", rd.transform.position, listColors[colorId]);
        }

        var targetPos = holder.localPosition;
        // Holder sinks one block height per collapse; with a spacing y of 0.5, the third collapse
        // gives -1.5. The last collapse drops it another 100 units.
        targetPos.y = -blockSpacing.y * totalCollapse;

        if (totalCollapse == blockCount) {
            targetPos.y -= 100;
        }


        if (this.tween != null) this.tween.Kill();
        this.tween = holder
            .DOLocalMove(targetPos, 0.05f)
            .SetDelay(0.05f)
            .OnComplete(() => this.tween = null);


        //END Collapse Animation

        box.enabled = blockCount - totalCollapse > 0;

    }

    //force Collapse Blocks | for shake event when snake kill one pilar
    public void CollapseAll(int n = 1) {
        // Indexes children up to blockCount, so children must already be sized to blockCount by
        // Refresh.
        totalCollapse = blockCount;
        box.enabled = false;

        var c = listColors.Length;

        // n is the effect stride: only blocks whose index is divisible by n play an effect, and
        // any n below 1 is treated as 1.
        if (n < 1) n = 1;


        for (var i = 0; i < blockCount; i++) {
            var rd = children[i];
            var pos = rd.transform.position;
            var color = listColors[i % c];

            rd.gameObject.SetActive(false);

            if (i % n == 0) { 
                EffectPool.Play("broken_down", pos, color);
            }


        }

    }

    public bool isDown { get { return blockCount - totalCollapse <= 0; } }

    [ContextMenu("Refresh")]
    public void Refresh() {
        if (this == null) return;

        // The collider and the counter text stay on only while blocks remain.
        box.enabled = blockCount - totalCollapse > 0;

        if (text != null) {
            text.gameObject.SetActive(box.enabled);
            text.Text = (blockCount - totalCollapse).ToString();
        }


        // The list is replaced by what PrefabPool.Resize returns for blockCount, then each entry
        // is renamed, reparented and laid out.
        children = PrefabPool.Resize(children, blockCount, "block_bevel");
        for (var i = 0; i < children.Count; i++) {
            var t = children[i].transform;
            t.gameObject.name = "block_" + (i + 1);
            t.SetParent(holder);
            t.localPosition = blockOffset + blockSpacing * i;
            t.localRotation = Quaternion.Euler(0, blockRotation * i, 0);
            // Width shrinks geometrically going up: a blockScale of 0.9 gives 1, 0.9 and 0.81 for
            // the first three blocks, while the y scale is blockSpacing.y.
            var scale = Mathf.Pow(blockScale, i);
            t.localScale = new Vector3(scale, blockSpacing.y, scale);
        }

        RefreshColors(listColors, blockMaterial, children, 0);
    }
}
