/*
 * Runs a console loop over the built scene: each line names a button, a drag or a wait, and is
 * checked against the current screen. Input ends at quit or when the input runs out. After every
 * accepted command the loop steps one frame and prints the status.
 */
using System;

/// <summary>
/// The start: builds the scene, then reads the buttons and the finger from typed commands and
/// prints what the screen shows after each.
/// </summary>
public static class Program {

    const string Help = "commands: start, drag DX (pixels of 640), wait SECONDS, revive, restart, status, quit";

    public static void Main() {
        var scene = GameScene.Build();
        // Six frames run before the first status is printed.
        scene.Wait(0.1f);
        Console.WriteLine(Help);
        Console.WriteLine(scene.Status());

        string line;
        while ((line = Console.ReadLine()) != null) {
            // Only the first two words are read; any further words are ignored.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            var screen = (GameController.State) scene.ui.state;
            var onResult = screen == GameController.State.Result;
            var value = 0f;
            // InvariantCulture makes "1.5" parse with a point whatever the locale. A missing
            // number leaves 0, so drag moves nothing and wait runs no frame.
            if (words.Length > 1 && !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
                Console.WriteLine(Help);
                continue;
            }

            switch (words[0]) {
                // The guarded cases come first, so a button typed on the wrong screen falls
                // through to the plain labels further down.
                case "start" when screen == GameController.State.Main || screen == GameController.State.Tutorial:
                    scene.game.StartGame();
                    break;
                case "revive" when onResult && GameController.playingData.reviveCount < Economy.Api.global.MAX_REVIVE:
                    scene.game.Revive();
                    break;
                case "restart" when onResult:
                    scene.game.RestartGame();
                    break;
                case "drag":
                    scene.Drag(value);
                    break;
                case "wait":
                    scene.Wait(value);
                    break;
                case "status":
                    break;
                case "quit":
                    return;
                case "start":
                case "revive":
                case "restart":
                    Console.WriteLine("That button is not on this screen.");
                    break;
                default:
                    Console.WriteLine(Help);
                    // Unlike break, continue skips both the frame step and the status print.
                    continue;
            }
            // Every accepted command, status included, advances exactly one frame before the
            // screen is printed.
            scene.Wait(GameScene.FrameTime);
            Console.WriteLine(scene.Status());
        }
    }
}
