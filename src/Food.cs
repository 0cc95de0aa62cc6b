/*
 * Holds a food item's number and shows it on its 3D label whenever it is set.
 */
using UnityEngine;

public class Food : MonoBehaviour {

    public Text3D text;

    int value;
    public int foodValue {
        get {
            return this.value;
        }
        set {
            this.value = value;
            this.text.Text = value.ToString();
        }
    }

}
