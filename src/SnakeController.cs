using UnityEngine;

/// <summary>
/// The player's snake. It runs forward, is steered sideways by a finger drag, eats food, breaks
/// blocks and gets super mode from star pillars. Its run ends at length 0.
/// </summary>
public class SnakeController : MonoBehaviour {

    public static SnakeController api;

    public int length;
    public int _speedLevel;
    public Vector3 boxCenter = new Vector3(0, 0.5f, 0);
    public Vector3 boxSize = new Vector3(0.8f, 0.8f, 0.8f);

    bool running;
    float superTime;
    float brokenTime;
    bool dragging;
    Vector3 lastMouse;

    /// <summary>
    /// The head is the snake's own transform, which moves under the snake's parent.
    /// </summary>
    public Transform head { get { return this.transform; } }

    public bool IsSuper { get { return this.superTime > 0; } }

    void Awake() {
        api = this;
    }

    /// <summary>
    /// Back on the start line at the start length, standing and not super.
    /// </summary>
    public void Reset() {
        this.length = Economy.Api.global.SNAKE_START_LENGTH;
        this.head.localPosition = new Vector3(0.5f, 0, 0);
        this.running = false;
        this.superTime = 0;
    }

    public void Run() {
        this.running = true;
    }

    /// <summary>
    /// Gives the start length back; the snake stands until it is run again.
    /// </summary>
    public void Revive() {
        this.length = Economy.Api.global.SNAKE_START_LENGTH;
        this.running = false;
    }

    public float speed {
        get {
            var g = Economy.Api.global;
            if (IsSuper) return g.SNAKE_BOOST_SPEED;
            var increase = g.SNAKE_INCREASE_SPEED_VALUE * (this._speedLevel / g.SNAKE_INCREASE_SPEED_BARRIER);
            return Mathf.Min(g.SNAKE_NORMAL_SPEED + increase, g.SNAKE_MAX_SPEED);
        }
    }

    void Update() {
        if (!this.running) return;
        var g = Economy.Api.global;
        var data = GameController.playingData;
        if (this.superTime > 0) this.superTime -= Time.deltaTime;

        // The drag moves the snake TOUCH_SENSITIVE units for a drag across the whole screen.
        if (Input.GetMouseButton(0)) {
            var mouse = Input.mousePosition;
            if (this.dragging) {
                Steer((mouse.x - this.lastMouse.x) / BRAVOLIA_Utils.SCREEN_WIDTH * g.TOUCH_SENSITIVE);
            }
            this.dragging = true;
            this.lastMouse = mouse;
        } else {
            this.dragging = false;
        }

        var step = new Vector3(0, 0, speed * Time.deltaTime);
        var pilar = Blocking(step);
        // A star pillar starts super mode, in which pillars are broken through at once.
        while (pilar != null && (pilar.isStar || IsSuper)) {
            if (pilar.isStar) {
                pilar.isStar = false;
                this.superTime = g.SNAKE_BOOST_DURATION;
            }
            var blocks = pilar.blockCount - pilar.totalCollapse;
            data.score += blocks;
            data.nPilars++;
            data.vPilars += blocks;
            pilar.CollapseAll();
            pilar = Blocking(step);
        }

        if (pilar == null) {
            this.head.localPosition += step;
            this.brokenTime = 0;
        } else {
            this.brokenTime += Time.deltaTime;
            if (this.brokenTime >= g.TIME_BROKEN_DOWN) {
                this.brokenTime -= g.TIME_BROKEN_DOWN;
                Break(pilar);
            }
        }

        foreach (var c in Touching(Vector3.zero)) {
            var food = c.GetComponent<Food>();
            if (food == null) continue;
            this.length += food.foodValue;
            data.nCollectibles++;
            data.vCollectibles += food.foodValue;
            food.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves sideways within the food columns. A wall or pillar that the move would newly touch
    /// stops it.
    /// </summary>
    void Steer(float dx) {
        var x = Mathf.Clamp(this.head.localPosition.x + dx, -1.5f, 2.5f);
        var move = new Vector3(x - this.head.localPosition.x, 0, 0);
        var before = Touching(Vector3.zero);
        foreach (var c in Touching(move)) {
            if (c.GetComponent<Food>() == null && System.Array.IndexOf(before, c) < 0) return;
        }
        this.head.localPosition += move;
    }

    void Break(Pilar pilar) {
        var data = GameController.playingData;
        pilar.CollapseOne();
        this.length = Mathf.Max(0, this.length - 1);
        data.score++;
        data.vPilars++;
        if (pilar.isDown) data.nPilars++;

        if (this.length == 0 && !Economy.Api.global.SNAKE_UNDEAD) {
            this.running = false;
            GameController.Api.EndGame();
        }
    }

    Pilar Blocking(Vector3 step) {
        foreach (var c in Touching(step)) {
            var pilar = c.GetComponent<Pilar>();
            if (pilar != null) return pilar;
        }
        return null;
    }

    Collider[] Touching(Vector3 offset) {
        return Physics.OverlapBox(this.head.position + offset + this.boxCenter, this.boxSize * 0.5f);
    }
}
