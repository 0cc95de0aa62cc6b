using UnityEngine;

/// <summary>
/// A 3D label; the engine draws Text.
/// </summary>
public class Text3D : MonoBehaviour {
    public string Text;
}
