/*
 * A single editor-edited asset that samples gradients into fixed color palettes and serves them to
 * gameplay by block count. Each ColorRange is filled by a Generate context-menu command. The
 * matching Copy command then moves that array into the Block color field that runtime lookups
 * read, so both must run, generate first, before new colors take effect. GetColorMaterial turns
 * one color into a material based on baseMaterial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AssetDB", menuName = "AssetDB")]
public class AssetDB : BRAVOLIA_AssetDB<AssetDB> {


    [Serializable]
    public class ColorRange {
        public Gradient gradient;

        [Range(1, 100)]
        public int nColors;
        public Color[] colors;

        /// <summary>
        /// Samples at i/nColors, so the gradient's end is never reached: nColors 4 gives positions
        /// 0, 0.25, 0.5 and 0.75. Each call replaces colors with a new array.
        /// </summary>
        public void GenerateColors() {

            var temp = new List<Color>();
            for (int i = 0; i < nColors; i++) {

                temp.Add( gradient.Evaluate((float) i / nColors) );
            }

            colors = temp.ToArray();
        }

    }

    public ColorRange Colors_Star;
    public ColorRange Colors_10;
    public ColorRange Colors_20;
    public ColorRange Colors_30;
    public ColorRange Colors_40;
    public ColorRange Colors_50;


    [ContextMenu("Generate Star")]
    void GenerateStar() {
        this.Colors_Star.GenerateColors();
    }

    [ContextMenu("Generate 10")]
    void Generate10() {
        this.Colors_10.GenerateColors();
    }

    [ContextMenu("Generate 20")]
    void Generate20() {
        this.Colors_20.GenerateColors();
    }

    [ContextMenu("Generate 30")]
    void Generate30() {
        this.Colors_30.GenerateColors();
    }

    [ContextMenu("Generate 40")]
    void Generate40() {
        this.Colors_40.GenerateColors();
    }

    [ContextMenu("Generate 50")]
    void Generate50() {
        this.Colors_50.GenerateColors();
    }

    public Color[] BlockStarColors;
    public Color[] BlockNormalColors_10;
    public Color[] BlockNormalColors_20;
    public Color[] BlockNormalColors_30;
    public Color[] BlockNormalColors_40;
    public Color[] BlockNormalColors_50;
    public Color[] SnakeNormalColors;
    public Material baseMaterial;

    [ContextMenu("Copy stars")]
    void CopyStars() {
        // Each copy assigns the current array, and GenerateColors later builds a fresh one, so
        // regenerating leaves this field on the old colors until the copy runs again.
        this.BlockStarColors = this.Colors_Star.colors;
    }

    [ContextMenu("Copy 10")]
    void Copy10() {
        this.BlockNormalColors_10 = this.Colors_10.colors;
    }

    [ContextMenu("Copy 20")]
    void Copy20() {
        this.BlockNormalColors_20 = this.Colors_20.colors;
    }

    [ContextMenu("Copy 30")]
    void Copy30() {
        this.BlockNormalColors_30 = this.Colors_30.colors;
    }

    [ContextMenu("Copy 40")]
    void Copy40() {
        this.BlockNormalColors_40 = this.Colors_40.colors;
    }

    [ContextMenu("Copy 50")]
    void Copy50() {
        this.BlockNormalColors_50 = this.Colors_50.colors;
    }


    public Material GetColorMaterial(Color c) {
        return MaterialEmissionColor.GetClonedMaterial(this.baseMaterial, c);
    }

    /// <summary>
    /// Star pillars ignore the count. Otherwise the first bound the count fits wins: 25 blocks gets
    /// the 30 palette, counts of zero or below get the 10 palette, and anything over 40, with no
    /// upper limit, gets the 50 palette.
    /// </summary>
    public Color[] GetPilarBlockColors(bool isStar, int blockCount) {
        if (isStar) {
            return BlockStarColors;
        }

        if (blockCount <= 10) {
            return BlockNormalColors_10;
        }

        if (blockCount <= 20) {
            return BlockNormalColors_20;
        }

        if (blockCount <= 30) {
            return BlockNormalColors_30;
        }

        if (blockCount <= 40) {
            return BlockNormalColors_40;
        }


        return BlockNormalColors_50;
    }

}
