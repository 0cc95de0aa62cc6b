/*
 * Checks the game's data layer: economy tables from the bundled resource or from a download with a
 * disk cache, tier-based draws, the player save and its analytics, palettes, and the parsing and
 * file helpers. xUnit makes a new instance for each test, so Setup.Init runs before every one.
 * Delayed saves and downloads only progress while Frames drives Engine.RunFrame. LoadPlayer clears
 * the player singleton so that Player.Api loads again, as on a new launch.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// An economy whose download comes from a listener on this machine.
/// </summary>
public class RemoteEconomy : BRAVOLIA_EconomyT<RemoteEconomy> {
    /// <summary>
    /// The test sets this before first touching RemoteEconomy.Api, since configURL returns it.
    /// </summary>
    public static string url;
    public override string configURL { get { return url; } }
    public override string resourceID { get { return "remote_economy"; } }
    public GlobalVO global;
}

public class DataTests {

    public DataTests() {
        Setup.Init();
    }

    /// <summary>
    /// Runs frames of GameScene.FrameTime while the summed time is below seconds, so at least that
    /// much game time passes and the last frame may overshoot.
    /// </summary>
    static void Frames(float seconds) {
        for (var t = 0f; t < seconds; t += GameScene.FrameTime) Engine.RunFrame(GameScene.FrameTime);
    }

    /// <summary>
    /// Lets pending saves finish, then loads the player again as a new launch does.
    /// </summary>
    static Player LoadPlayer(bool newFolder) {
        // 1.1 s covers the one-second delay before a save is written, which
        // Saves_within_a_second_write_once checks. It runs before the folder swap, so a pending
        // save lands in the old folder.
        Frames(1.1f);
        if (newFolder) Application.persistentDataPath = Setup.NewFolder();
        // The instance is cached in a non-public static field of the generic base, so reflection
        // nulls it and the next Player.Api builds a fresh player.
        typeof(BRAVOLIA_PlayerT<Player, PlayerEvent>).GetField("_api", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return Player.Api;
    }

    [Fact]
    public void Economy_loads_the_bundled_resource() {
        Assert.True(Economy.isReady);
        Assert.Equal("bundled", Economy.Api.global.config);
        // minMax holds two bounds per pillar, so this row lets each of five pillars take 1 or 2
        // blocks.
        Assert.Equal(new[] { 1, 2, 1, 2, 1, 2, 1, 2, 1, 2 }, Economy.Api.GetBarrierByLevel(0).minMax);
        Assert.Same(Economy.Api.collectibles.hard, Economy.Api.GetCollectibleByLevel(100));
        Assert.Same(Economy.Api.walls.medium, Economy.Api.GetWallByLevel(3));
    }

    [Fact]
    public void Cached_economy_wins_and_the_download_refreshes_the_cache() {
        var cache = Path.Combine(Application.temporaryCachePath, "remote_economy");
        File.WriteAllText(cache, "{\"global\":{\"config\":\"cached\"}}");
        // Port 0 lets the system pick a free port. The probe is stopped at once so that
        // HttpListener can take that port.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        RemoteEconomy.url = "http://127.0.0.1:" + ((IPEndPoint) port.LocalEndpoint).Port + "/";
        port.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(RemoteEconomy.url);
        listener.Start();
        var served = "{\"global\":{\"config\":\"remote\"}}";
        listener.GetContextAsync().ContinueWith(c => {
            var body = Encoding.UTF8.GetBytes(served);
            c.Result.Response.OutputStream.Write(body, 0, body.Length);
            c.Result.Response.Close();
        });

        Assert.Equal("cached", RemoteEconomy.Api.global.config);
        // Up to 500 tries, each one frame plus a 10 ms sleep, stopping once the cache file holds
        // exactly the served text.
        for (var i = 0; i < 500 && File.ReadAllText(cache) != served; i++) {
            Frames(GameScene.FrameTime);
            Thread.Sleep(10);
        }
        listener.Stop();

        Assert.Equal(served, File.ReadAllText(cache));
        Assert.Equal("cached", RemoteEconomy.Api.global.config);
    }

    [Fact]
    public void Pillar_values_follow_tiers_and_include_both_bounds() {
        // Tier 0 is 3..3 and tier 1 is 0..1. Among 200 draws from tier 1 both 0 and 1 must appear,
        // so the upper bound is included.
        var value = new MM_Value { minMax = new[] { 3, 3, 0, 1 } };
        var draws = Enumerable.Range(0, 200).Select(i => value.GetRandomValue(1)).Distinct().OrderBy(v => v);
        Assert.Equal(3, value.GetRandomValue(0));
        Assert.Equal(new[] { 0, 1 }, draws);

        MM_Value easy = new MM_Value(), medium = new MM_Value(), hard = new MM_Value();
        var config = new MM_Config { easy = new[] { easy }, medium = new[] { medium }, hard = new[] { hard } };
        Assert.Same(easy, config.GetRandomPilarVO(1));
        Assert.Same(medium, config.GetRandomPilarVO(2));
        // Tiers outside 1 and 2, here -1 and 3, are expected to give the hard table.
        Assert.Same(hard, config.GetRandomPilarVO(-1));
        Assert.Same(hard, config.GetRandomPilarVO(3));
    }

    [Fact]
    public void Player_save_survives_a_reload() {
        Player player = null;
        Assert.Contains("analytics: first_open", Setup.Log(() => player = LoadPlayer(true)));
        Assert.Equal(1, player.Session);
        player.OnGameStart();
        // One start and two ends, so the reload should show play count 1, last score 10 and best
        // score 30.
        player.OnGameEnd(30);
        player.OnGameEnd(10);

        var log = Setup.Log(() => player = LoadPlayer(false));
        Assert.Contains("analytics: session_open session=2", log);
        Assert.Equal(2, player.Session);
        Assert.Equal(1, player.PlayCount);
        Assert.Equal(10, player.LastScore);
        Assert.Equal(30, player.BestScore);
    }

    [Fact]
    public void Saves_within_a_second_write_once() {
        var player = LoadPlayer(true);
        var file = Path.Combine(Application.persistentDataPath, "player.dat");
        player.OnGameStart();
        player.Save();
        // At 0.9 s the delayed write has not happened; by 1.1 s it has.
        Frames(0.9f);
        Assert.False(File.Exists(file));

        Frames(0.2f);
        Assert.Contains("\"playCount\":1", File.ReadAllText(file));
        // After the delete, 1.5 s more of frames write nothing, so no second write was queued.
        File.Delete(file);
        Frames(1.5f);
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void Ads_callbacks_log_their_ids_but_not_close() {
        var player = Player.Api;
        var log = Setup.Log(() => {
            player.OnFullAds_Callback(BRAVOLIA_Ads.Event.Click);
            player.VideoAds_Callback(BRAVOLIA_Ads.Event.Reward);
            player.VideoAds_Callback(BRAVOLIA_Ads.Event.Close);
        });
        var events = log.Split('\n').Where(l => l.StartsWith("analytics: ")).Select(l => l.Split(' ')[1]);
        Assert.Equal(new[] { "fullads_click", "videoads_reward" }, events);
    }

    [Fact]
    public void Palettes_follow_block_count_bounds() {
        var db = AssetDB.Api;
        // Star pillars get the star palette whatever the count. Normal ones pick by upper bound,
        // inclusive: 0 and 10 give _10, 11 gives _20, 25 gives _30 and 41 gives _50.
        Assert.Same(db.BlockStarColors, db.GetPilarBlockColors(true, 5));
        Assert.Same(db.BlockNormalColors_10, db.GetPilarBlockColors(false, 0));
        Assert.Same(db.BlockNormalColors_10, db.GetPilarBlockColors(false, 10));
        Assert.Same(db.BlockNormalColors_20, db.GetPilarBlockColors(false, 11));
        Assert.Same(db.BlockNormalColors_30, db.GetPilarBlockColors(false, 25));
        Assert.Same(db.BlockNormalColors_50, db.GetPilarBlockColors(false, 41));
        Assert.All(new[] { db.BlockStarColors, db.BlockNormalColors_40, db.SnakeNormalColors }, Assert.NotEmpty);

        var range = new AssetDB.ColorRange { nColors = 4, gradient = new Gradient() };
        range.gradient.colorKeys = new[] {
            new GradientColorKey { color = new Color(0, 0, 0), time = 0 },
            new GradientColorKey { color = new Color(1, 1, 1), time = 1 },
        };
        db.Colors_Star = range;
        GameScene.Menu(db, "Generate Star");
        // Red values of 0, 0.25, 0.5 and 0.75 mean the black-to-white gradient is sampled at i /
        // nColors: i = 3 gives 3 / 4, and white itself is never reached.
        Assert.Equal(new[] { 0, 0.25f, 0.5f, 0.75f }, range.colors.Select(c => c.r));
    }

    [Fact]
    public void Utils_parse_clamp_and_save() {
        // The header row is skipped and \r\n is accepted. A row without a tab and a row with an
        // empty key are dropped, and the duplicate key a keeps its first value.
        var dict = BRAVOLIA_Utils.TSV_2_Dictionary("key\tvalue\na\t1,234\r\nb\n\tx\na\t2");
        Assert.Equal(new Dictionary<string, string> { { "a", "1,234" } }, dict);
        var n = 5;
        Assert.Equal(1234, dict.TrySet("a", ref n));
        Assert.Equal(1234, n);
        Assert.Equal(7, "x".Parse(7));
        Assert.Equal("1,2", "1,2".Parse<string>());

        var arr = new[] { 10, 20, 30 };
        // Out-of-range indexes are clamped: 7 gives the last item and -1 the first. With 1 as the
        // third argument, index 2 gives 20.
        Assert.Equal(30, BRAVOLIA_Utils.Get(arr, 7));
        Assert.Equal(10, BRAVOLIA_Utils.Get(arr, -1));
        Assert.Equal(20, BRAVOLIA_Utils.Get(arr, 2, 1));
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal("1,234,567", BRAVOLIA_Utils.FormatNumber(1234567));

        Application.persistentDataPath = Setup.NewFolder();
        Assert.True(BRAVOLIA_Utils.WriteToFile(new GlobalVO { version = "v" }, "g.dat"));
        Assert.Equal("v", BRAVOLIA_Utils.ReadFromFile<GlobalVO>("g.dat").version);
        File.WriteAllText(BRAVOLIA_Utils.GetPersistentFilePath("g.dat"), "{");
        Assert.Null(BRAVOLIA_Utils.ReadFromFile<GlobalVO>("g.dat"));
    }
}
