/*
 * Builds the whole game scene in code under one root, wires the components' fields to each other
 * and then drives it one fixed frame at a time. Build fills prefabs, pools, snake, camera, four
 * level items, UI panels and the controller while the root is inactive, and only activates it at
 * the end. After that, Wait, Drag and Status are the only ways the program steps the engine, moves
 * the finger and reads the screen. Drag sets the mouse state that SnakeController.Update reads on
 * the frames that Wait runs.
 */
using System;
using System.Linq;
using System.Reflection;
using torlabex.vs;
using UnityEngine;

/// <summary>
/// The engine's part of the game: builds in code the scene objects that the game's classes
/// expect, runs frames and feeds the finger. Blank placeholders stand for the art.
/// </summary>
public class GameScene {

    /// <summary>
    /// Wait turns seconds into whole frames of this length: 0.1 s is 6 frames, and anything under
    /// half a frame runs no frame at all.
    /// </summary>
    public const float FrameTime = 1 / 60f;

    public GameObject root;
    public GameController game;
    public VisualState ui;
    public SnakeController snake;
    public CameraFollow cam;
    public RecycleView levelView;

    /// <summary>
    /// SetParent with false keeps the new object's zero local position and identity rotation, so it
    /// sits at its parent's origin.
    /// </summary>
    static GameObject Make(string name, Transform parent) {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size) {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    /// <summary>
    /// Runs the method that the editor shows under this context menu item.
    /// </summary>
    public static void Menu(object target, string item) {
        // GetMethods with these flags skips private methods of base classes. Invoke passes no
        // arguments, so the chosen method must take none, and First throws
        // InvalidOperationException when no method carries that menu item.
        target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item))
            .Invoke(target, null);
    }

    /// <summary>
    /// Builds the scene under an inactive root, then activates it as a loaded scene is.
    /// </summary>
    public static GameScene Build() {
        var s = new GameScene();
        s.root = new GameObject("Scene");
        // Components added under an inactive root are not awakened yet, so the fields set below
        // are in place when Awake runs at activation. PrefabPool.Awake reads prefabs and
        // RecycleView.Awake gathers its children at that point.
        s.root.SetActive(false);
        var r = s.root.transform;
        var material = AssetDB.Api.baseMaterial;

        // Prefabs are assets: they sit under an inactive holder.
        var prefabs = Make("Prefabs", r);
        prefabs.SetActive(false);
        var block = Make("block_bevel", prefabs.transform);
        block.AddComponent<Renderer>().sharedMaterial = material;
        var food = Make("food", prefabs.transform);
        food.AddComponent<Food>().text = Make("text", food.transform).AddComponent<Text3D>();
        Box(food, new Vector3(0, 0.5f, 0), new Vector3(0.6f, 0.6f, 0.6f));
        var wall = Make("wall", prefabs.transform);
        wall.AddComponent<Renderer>().sharedMaterial = material;
        Box(wall, new Vector3(0, 0.5f, 0), new Vector3(0.2f, 1, 1));
        Make("PrefabPool", r).AddComponent<PrefabPool>().prefabs = new[] {
            new PrefabPool.Prefab { id = "block_bevel", prefab = block },
            new PrefabPool.Prefab { id = "food", prefab = food },
            new PrefabPool.Prefab { id = "wall", prefab = wall },
        };

        var effects = Make("EffectPool", r).AddComponent<EffectPool>();
        // Two effect ids, each with a pool of four particle systems named after the id and index,
        // such as broken_down0 to broken_down3, all sharing the base material.
        effects.effects = new[] { "broken_down", "broken_single" }.Select(id => new EffectPool.Effect {
            id = id,
            mat = material,
            pool = Enumerable.Range(0, 4).Select(i => {
                var fx = Make(id + i, effects.transform);
                fx.AddComponent<Renderer>();
                return fx.AddComponent<ParticleSystem>();
            }).ToArray(),
        }).ToArray();

        var snakeRoot = Make("SnakeRoot", r);
        // The snake's head moves in this parent's space, so its world z is its local z minus 6,
        // and Status prints the world position.
        snakeRoot.transform.localPosition = new Vector3(0, 0, -6);
        s.snake = Make("Snake", snakeRoot.transform).AddComponent<SnakeController>();

        s.cam = Make("Camera", r).AddComponent<CameraFollow>();
        s.cam.player = s.snake.gameObject;
        s.cam.follow_easing = 5;
        s.cam.rotate_easing = 5;
        // The camera starts 10 units up and 25 behind the snake root and is aimed at it.
        s.cam.transform.localPosition = new Vector3(0, 10, -31);
        s.cam.transform.LookAt(snakeRoot.transform.position);

        s.levelView = Make("LevelView", r).AddComponent<RecycleView>();
        for (var i = 0; i < 4; i++) {
            var level = Make("Level" + i, s.levelView.transform).AddComponent<LevelRecycle>();
            // The 40-unit spacing equals RecycleView's default itemSpacing, which that view uses
            // to turn uniPosition into a level number.
            level.spacing = new Vector3(0, 0, 40);
            level.barrier = Group("barrier", level.transform, material);
            level.towers = new[] { 1, 2, 3 }.Select(t => Group("tower" + t, level.transform, material)).ToArray();
            level.foods = Make("foods", level.transform).AddComponent<FoodLevel>();
            level.walls = Make("walls", level.transform).AddComponent<WallLevel>();
        }

        s.ui = Make("UI", r).AddComponent<VisualState>();
        // Panels are indexed by the int value of GameController.State here, in Status and in
        // Program's cast, so this order has to follow that enum's numbering.
        s.ui.panels = new[] { "main", "play", "result", "tutorial" }.Select(p => Make(p, s.ui.transform)).ToArray();
        // Going through VisualState's setter activates only the main panel and hides the other
        // three.
        s.ui.state = (int) GameController.State.Main;

        s.game = Make("GameController", r).AddComponent<GameController>();
        s.game.uiVS = s.ui;
        s.game.snake = s.snake;
        s.game.views = new[] { s.levelView };
        s.game.levelView = s.levelView;
        s.game.cam = s.cam;
        s.game.InitState = new[] {
            new GameController.SavePosition { t = snakeRoot.transform },
            new GameController.SavePosition { t = s.cam.transform },
        };
        // Runs the controller's "Save Transform" context-menu method after InitState lists the
        // snake root and camera transforms, still before the root is activated.
        Menu(s.game, "Save Transform");

        s.root.SetActive(true);
        return s;
    }

    static GroupPilar Group(string name, Transform parent, Material material) {
        var group = Make(name, parent).AddComponent<GroupPilar>();
        group.pilars = Enumerable.Range(0, 5).Select(i => {
            var pilar = Make("pilar" + i, group.transform).AddComponent<Pilar>();
            pilar.holder = Make("holder", pilar.transform).transform;
            pilar.box = Box(pilar.gameObject, new Vector3(0.5f, 0.5f, 0), Vector3.one);
            pilar.text = Make("text", pilar.transform).AddComponent<Text3D>();
            pilar.blockOffset = new Vector3(0.5f, 0, 0);
            pilar.blockSpacing = new Vector3(0, 1, 0);
            pilar.blockScale = 0.98f;
            pilar.blockMaterial = material;
            return pilar;
        }).ToArray();
        return group;
    }

    public void Wait(float seconds) {
        for (var i = 0; i < Math.Round(seconds / FrameTime); i++) {
            Engine.RunFrame(FrameTime);
        }
    }

    /// <summary>
    /// A finger drag of dx pixels across the 640-pixel wide screen, over a tenth of a second.
    /// </summary>
    public void Drag(float dx) {
        // The press starts at x 320. Its first held frame only records the position, because
        // SnakeController steers by the difference from the previous held frame.
        Input.mousePosition = new Vector3(320, 500, 0);
        Input.mouseButton = true;
        Wait(FrameTime);
        // Six equal moves of dx / 6: a drag of 120 pixels moves the finger 20 pixels on each
        // frame.
        for (var i = 1; i <= 6; i++) {
            Input.mousePosition = new Vector3(320 + dx * i / 6, 500, 0);
            Wait(FrameTime);
        }
        // The frame after release lets the snake see the button up and clear its drag state, so
        // the next drag's first position is not measured against this one.
        Input.mouseButton = false;
        Wait(FrameTime);
    }

    /// <summary>
    /// What the screen shows: the visible panel, the snake, the score and the next pillar rows
    /// (blocks left in each column, * for a star).
    /// </summary>
    public string Status() {
        var head = this.snake.head.position;
        var data = GameController.playingData;
        // Only pillar groups ahead of the head whose local y is exactly 0 count, and only the
        // nearest three are shown.
        var rows = this.levelView.GetComponentsInChildren<GroupPilar>()
            .Where(g => g.transform.position.z > head.z && g.transform.localPosition.y == 0)
            .OrderBy(g => g.transform.position.z).Take(3)
            .Select(g => "z=" + g.transform.position.z + " [" + string.Join(" ", g.pilars.Select(p => (p.blockCount - p.totalCollapse) + (p.isStar ? "*" : ""))) + "]");
        // The score shows 0 while playingData is null, as it is before the first game.
        return string.Format("screen={0} snake={1} length={2} super={3} score={4} best={5}\nnext rows: {6}",
            this.ui.panels[this.ui.state].name, head, this.snake.length, this.snake.IsSuper,
            data == null ? 0 : data.score, Player.Api.BestScore, string.Join("  ", rows));
    }
}
