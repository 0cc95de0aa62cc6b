using UnityEngine;

namespace torlabex.vs {

    /// <summary>
    /// Shows the panel at index state and hides the others.
    /// </summary>
    public class VisualState : MonoBehaviour {

        public GameObject[] panels;
        int _state;

        public int state {
            get { return _state; }
            set {
                _state = value;
                for (var i = 0; i < panels.Length; i++) {
                    panels[i].SetActive(i == value);
                }
            }
        }
    }
}
