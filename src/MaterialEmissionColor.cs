using System.Collections.Generic;
using UnityEngine;

public static class MaterialEmissionColor {

    static Dictionary<(Material, Color), Material> cache = new Dictionary<(Material, Color), Material>();

    /// <summary>
    /// One clone per source and colour, with that colour as its colour and emission colour.
    /// </summary>
    public static Material GetClonedMaterial(Material source, Color color) {
        if (!cache.TryGetValue((source, color), out Material clone)) {
            clone = new Material(source);
            clone.color = color;
            clone.SetColor("_EmissionColor", color);
            cache.Add((source, color), clone);
        }
        return clone;
    }
}
