/*
 * Plays the game through the scene that GameScene.Build assembles, advancing it with Wait and
 * Drag. The snake head is placed by hand in front of food, pillars or walls, and the tests then
 * check state, score, length, speed and camera. Each test gets a fresh scene after Setup.Init, and
 * Dispose switches the scene off so it no longer takes frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game through the scene that the start builds.
/// </summary>
public class GameTests : System.IDisposable {

    GameScene scene;

    public GameTests() {
        Setup.Init();
        this.scene = GameScene.Build();
        // 0.1 s of frames lets Awake and Start run before any test looks at the scene.
        this.scene.Wait(0.1f);
    }

    public void Dispose() {
        // Engine keeps every behaviour it has registered, and RunFrame skips only those on
        // inactive objects, so this stops the scene from running during later tests.
        this.scene.root.SetActive(false);
    }

    /// <summary>
    /// Includes levels on inactive objects too, since the stub's search does not skip them.
    /// </summary>
    LevelRecycle[] Levels { get { return this.scene.levelView.GetComponentsInChildren<LevelRecycle>(); } }

    void Start() {
        this.scene.game.StartGame();
        this.scene.Wait(0.6f);
    }

    void WaitFor(System.Func<bool> condition, float seconds) {
        // Checks the condition before each frame and gives up after the given seconds of game
        // time.
        for (var t = 0f; t < seconds && !condition(); t += GameScene.FrameTime) {
            this.scene.Wait(GameScene.FrameTime);
        }
    }

    /// <summary>
    /// Gives a pillar of level 0's barrier these blocks, as GroupPilar does, and puts the snake a
    /// step before it.
    /// </summary>
    Pilar BeforeBarrier(int blocks, bool star) {
        var pilar = Levels[0].barrier.pilars[2];
        pilar.blockCount = blocks;
        pilar.Reset(star);
        // Puts the head 1.2 units before the world centre of the pillar's box along z, and 0.5
        // lower.
        this.scene.snake.head.position = pilar.box.transform.TransformPoint(pilar.box.center) - new Vector3(0, 0.5f, 1.2f);
        return pilar;
    }

    [Fact]
    public void Launch_start_death_revive_and_restart() {
        Assert.Equal(GameController.State.Main, this.scene.game.state);
        Assert.Contains(this.scene.ui.state, new[] { 0, 3 });
        Assert.Equal(new[] { 0, 1, 2, 3 }, Levels.Select(l => l.level));
        Assert.Equal(60, Levels[0].barrier.transform.position.z);
        var camera = this.scene.cam.transform.position;

        Start();
        Assert.Equal(1, this.scene.ui.state);
        // The run is expected to end on its own, without steering, within 120 s of game time.
        WaitFor(() => this.scene.ui.state == 2, 120);
        Assert.Equal(GameController.State.Result, this.scene.game.state);
        Assert.Equal(0, this.scene.snake.length);
        Assert.True(this.scene.cam.transform.position.z > camera.z + 20);

        var z = this.scene.snake.head.position.z;
        var score = GameController.playingData.score;
        this.scene.game.Revive();
        Assert.Equal(1, this.scene.ui.state);
        Assert.Equal(4, this.scene.snake.length);
        this.scene.Wait(1);
        Assert.True(this.scene.snake.head.position.z > z || GameController.playingData.score > score);

        this.scene.game.RestartGame();
        Assert.Equal(0, this.scene.ui.state);
        Assert.Equal(-6, this.scene.snake.head.position.z);
        // Restart puts the head back at z = -6 and the camera exactly where it began.
        Assert.Equal(camera, this.scene.cam.transform.position);
        Assert.Equal(new[] { 0, 1, 2, 3 }, Levels.Select(l => l.level));
    }

    [Fact]
    public void Food_grows_the_snake() {
        Start();
        var food = this.scene.levelView.GetComponentsInChildren<Food>().Where(f => f.gameObject.activeInHierarchy)
            .OrderBy(f => f.transform.position.z).First();
        this.scene.snake.head.position = food.transform.position - new Vector3(0, 0, 1);
        WaitFor(() => !food.gameObject.activeSelf, 0.5f);

        Assert.False(food.gameObject.activeSelf);
        Assert.True(GameController.playingData.vCollectibles >= food.foodValue);
        // The snake starts with length 4, so each collected unit adds one to the length.
        Assert.Equal(4 + GameController.playingData.vCollectibles, this.scene.snake.length);
    }

    [Fact]
    public void Pillar_breaks_one_block_per_time_broken_down() {
        Start();
        var pilar = BeforeBarrier(3, false);
        var z = this.scene.snake.head.position.z;
        this.scene.Wait(0.15f);

        Assert.Equal(1, pilar.totalCollapse);
        Assert.Equal(1, GameController.playingData.score);
        Assert.Equal(1, GameController.playingData.vPilars);
        // One broken block costs one length, taking it from 4 to 3. The head stays within 0.3 of
        // where it was, held at the pillar.
        Assert.Equal(3, this.scene.snake.length);
        Assert.True(this.scene.snake.head.position.z < z + 0.3f);
    }

    [Fact]
    public void Broken_blocks_play_the_effects_of_a_rebuilt_scene() {
        // Played once on the scene the constructor built, then again after a rebuild. The new
        // scene's first pooled effect must be the one that moves to (1, 1, 1).
        EffectPool.Play("broken_down", Vector3.zero);
        var scene = GameScene.Build();
        var fx = scene.root.GetComponentsInChildren<EffectPool>()[0].effects[0].pool[0];
        EffectPool.Play("broken_down", Vector3.one);
        scene.root.SetActive(false);

        Assert.Equal(Vector3.one, fx.transform.position);
    }

    [Fact]
    public void Star_pillar_gives_super_mode() {
        Start();
        var pilar = BeforeBarrier(25, true);
        this.scene.Wait(0.1f);

        Assert.True(this.scene.snake.IsSuper);
        // A star pillar falls whole: all 25 blocks score, no length is lost, and speed becomes 36.
        Assert.False(pilar.isStar);
        Assert.True(pilar.isDown);
        Assert.Equal(25, GameController.playingData.score);
        Assert.Equal(4 + GameController.playingData.vCollectibles, this.scene.snake.length);
        Assert.Equal(36, this.scene.snake.speed);
    }

    [Fact]
    public void Length_zero_ends_the_run_and_keeps_the_best_score() {
        Start();
        BeforeBarrier(2, false);
        // With length 1, breaking one of the 2 blocks reaches zero and ends the run with a score
        // of 1.
        this.scene.snake.length = 1;
        this.scene.Wait(0.15f);

        Assert.Equal(2, this.scene.ui.state);
        Assert.Equal(GameController.State.Result, this.scene.game.state);
        Assert.Equal(1, Player.Api.LastScore);
        Assert.True(Player.Api.BestScore >= 1);
    }

    [Fact]
    public void Walls_stop_sideways_moves() {
        Start();
        var walls = this.scene.levelView.GetComponentsInChildren<WallLevel>().First().children;
        // One long wall through the rows free of pillars, so the snake stays beside it.
        var wall = walls[0];
        walls.ForEach(w => w.gameObject.SetActive(w == wall));
        wall.localPosition = new Vector3(wall.localPosition.x, 0, 6);
        wall.localScale = new Vector3(1, 1, 8);
        // The head starts half a unit on the wall's low-x side. The drag of 80 toward the wall is
        // blocked, while with the wall off the same drag moves it by 0.5.
        this.scene.snake.head.position = wall.position + new Vector3(-0.5f, 0, -4);
        var x = this.scene.snake.head.position.x;
        this.scene.Drag(80);
        Assert.Equal(x, this.scene.snake.head.position.x);

        wall.gameObject.SetActive(false);
        this.scene.Drag(80);
        Assert.Equal(x + 0.5f, this.scene.snake.head.position.x, 3);
    }

    [Fact]
    public void Track_recycles_levels_from_the_tier_tables() {
        var economy = Economy.Api;
        Assert.All(Levels[0].barrier.pilars, p => Assert.InRange(p.blockCount, 1, 2));
        // Level 3 is of tier 2: its barrier row is one of the medium rows.
        var values = Levels[3].barrier.pilars.Select(p => p.blockCount).ToArray();
        // Pillar i of a row is bounded by minMax[2i] and minMax[2i + 1].
        Assert.Contains(economy.barriers.medium, row => values.Select((v, i) => v >= row.minMax[2 * i] && v <= row.minMax[2 * i + 1]).All(ok => ok));

        // 60 + 40 × 2.5 = 160 moves the view past level 0, which is recycled as level 4 at 60 + 4
        // × 40 = 220.
        this.scene.levelView.uniPosition = 60 + 40 * 2.5f;
        Assert.Equal(new[] { 4, 1, 2, 3 }, Levels.Select(l => l.level));
        Assert.Equal(60 + 160, Levels[0].transform.position.z);
    }

    [Fact]
    public void Speed_rises_with_the_level_up_to_the_maximum() {
        var snake = this.scene.snake;
        snake._speedLevel = 4;
        // Levels 4, 10 and 100 give 12, 14 and 16; 16 is the cap.
        Assert.Equal(12, snake.speed);
        snake._speedLevel = 10;
        Assert.Equal(14, snake.speed);
        snake._speedLevel = 100;
        Assert.Equal(16, snake.speed);
    }

    [Fact]
    public void Camera_keeps_its_rotation_when_locked() {
        var global = Economy.Api.global;
        Start();
        global.LOCK_CAMERA_ROTATION = true;
        var rotation = this.scene.cam.transform.rotation;
        this.scene.Drag(160);
        // The flag lives in the shared economy, so it is reset before the asserts, which could
        // fail and leave it set for other tests.
        global.LOCK_CAMERA_ROTATION = false;

        Assert.Equal(rotation, this.scene.cam.transform.rotation);
        Assert.True(this.scene.cam.transform.position.z > -31);
    }
}
