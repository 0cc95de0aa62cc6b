/*
 * Runs the game's flow between the main menu, play, result and tutorial screens. Each public
 * transition sets the UI visual state and the state property, and that property's setter calls
 * Refresh to set up the camera, level and snake for the new state. On Main, Refresh restores the
 * saved transforms, resets the snake and rewinds every recycle view. On GamePlay, it slides the
 * snake's parent to z 0, starts the snake and eases the camera's y factor back in. While playing,
 * Update feeds the snake head's z to each view, and the static Api and playingData expose the
 * controller and the current run's stats.
 */
using System;
using UnityEngine;
using gc;
using torlabex.vs;

using DG.Tweening;
public class GameController : MonoBehaviour {

    public static GameController Api;
    public static PlayingData playingData;

    public static int starCount;

    public State _state;
    public VisualState uiVS;

    public SnakeController snake;
    public RecycleView[] views;
    public RecycleView levelView;
    public CameraFollow cam;
    public SavePosition[] InitState;

    /// <summary>
    /// Every assignment calls Refresh, even when the value is unchanged. Awake writes _state
    /// directly, so no Refresh runs there before the economy is ready.
    /// </summary>
    public State state {
        get { return _state; }
        set {
            _state = value;
            Refresh();
        }
    }
    public void StartGame() {
        // Starting is ignored until the economy has loaded.
        if (!Economy.isReady) return;

        uiVS.state = (int) State.GamePlay;
        state = State.GamePlay;

        // A new PlayingData restarts the run's clock and zeroes every counter.
        playingData = new PlayingData();
        Player.Api.OnGameStart();
        // The tutorial panel shows until the first game starts.
        PlayerPrefs.SetInt("ss.tut", 1);
    }

    public void EndGame() {

        // Reads playingData, so EndGame needs a prior StartGame; before the first run playingData
        // is null.
        Player.Api.OnGameEnd(playingData.score);

        uiVS.state = (int) State.Result;
        state = State.Result;
    }

    /// <summary>
    /// The same playingData is kept, so score and play time carry over across a revive.
    /// </summary>
    public void Revive() {
        snake.Revive();
        playingData.reviveCount++;
        uiVS.state = (int) State.GamePlay;
        state = State.GamePlay;
    }
    public void RestartGame() {
        uiVS.state = (int) State.Main;
        state = State.Main;
    }

    void Awake() {

        Api = this;
        _state = State.Main;

        // A player who has never started a game (ss.tut still 0) sees the tutorial UI, while the
        // controller's state itself stays Main.
        if ( PlayerPrefs.GetInt("ss.tut", 0) == 0) {
            uiVS.state = (int) GameController.State.Tutorial;
        }

        // Refresh waits for Economy.isReady because the Main setup reads Economy.Api.global.
        Async.Wait( () => Economy.isReady, Refresh);
    }

    void Refresh() {
        if (state == State.Main) {

            var data = Economy.Api.global;
            cam.follow = false;
            cam.offset = new Vector3(data.CAMERA_OFFSET_X, data.CAMERA_OFFSET_Y, data.CAMERA_OFFSET_Z);

            // Resetting to -1 makes GroupPilar measure the star pace from the start of the new
            // run.
            GroupPilar._lastStarIndex = - 1;

            var firstPilarZ = data.FIRST_LEVEL_DISTANCE;
            levelView.transform.localPosition = new Vector3(0, 0, firstPilarZ);
            levelView.uniOffset = firstPilarZ;

            for (var i = 0; i < InitState.Length; i++) {
                InitState[i].Load();
            }
            snake.Reset();

            for (var i = 0; i < views.Length; i++) {
                var view = views[i];
                view.uniPosition = 0;
                view.Refresh(true);
            }
        } else if (state == State.GamePlay) {
            // The camera's y factor drops to 0. After the snake's parent has slid to local z 0
            // over 0.5 s and the snake starts running, y is tweened from 0 to 1 over another 0.5
            // s. It ends at 1 whatever its earlier value was.
            var camFactor = cam.factor;
            var fv = 0f;

            cam.factor = new Vector3(camFactor.x, 0, camFactor.z);
            cam.follow = true;
            snake.transform.parent.DOLocalMoveZ(0.0f, 0.5f)
                .OnComplete( () => {
                    snake.Run();
                    DOTween.To( () => fv, (v) => {
                        fv = v;
                        cam.factor = new Vector3(camFactor.x, fv, camFactor.z);
                    }, 1, 0.5f);
                });

        } else {
            cam.follow = false;
        }

    }


    /// <summary>
    /// Editor context menu that captures the current transforms as the ones Main restores.
    /// </summary>
    [ContextMenu("Save Transform")]
    void SaveTransform() {
        for (var i = 0; i < InitState.Length; i++) {
            InitState[i].Save();
        }
    }

    void Update() {
        if (!Economy.isReady) return;
        if (state != State.GamePlay) return;
        // Every view scrolls with the snake head's local z.
        var basePos = snake.head.localPosition;
        for (var i = 0; i < views.Length; i++) {
            var view = views[i];
            view.uniPosition = basePos.z;

        }

        // The level view's item position, truncated to an int, sets the snake's speed level.
        snake._speedLevel = (int) levelView.itemPosition;
    }

    #region PLAY DATA

    /// <summary>
    /// Per-run stats; playTime uses real time, so it is unaffected by Time.timeScale.
    /// </summary>
    public class PlayingData {

        public float startTime;
        public int score;
        public int nPilars;
        public int vPilars;
        public int nCollectibles;
        public int vCollectibles;
        public int reviveCount;

        public PlayingData(){
            startTime = Time.realtimeSinceStartup;
        }

        public float playTime { get { return Time.realtimeSinceStartup - startTime; }}

    }

    #endregion
    #region data



    public enum State {
        Main,
        GamePlay,
        Result,
        Tutorial
    }

    #endregion


    #region debug view
    /// <summary>
    /// Holds a transform's local pose; both Save and Load do nothing when t is unassigned.
    /// </summary>
    [System.Serializable]
    public class SavePosition {
        public Transform t;
        public Vector3 lcPosition;
        public Quaternion lcRotation;

        public void Save() {
            if (t == null) return;
            lcPosition = t.localPosition;
            lcRotation = t.localRotation;
        }
        public void Load() {
            if (t == null) return;
            t.localPosition = lcPosition;
            t.localRotation = lcRotation;
        }
    }
    #endregion

}
