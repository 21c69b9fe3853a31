/*
 * Tests the RebirthAnywhere plug-in, which leaves a respawn marker named "scene|gate" where the
 * hero stands on entering a room and makes a death respawn there. Start builds a new game with a
 * grounded hero, the game manager, a hidden HUD canvas and a bench respawn in "Bench_Room". Enter
 * walks the hero through a gate into a scene and places the entry gate, and Die kills the hero and
 * reports the respawn that the game manager picked. The tests read the plug-in's state from marker
 * names, the config file and the floating window's buttons, and drive it with F8 to F10.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Silksong;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Mods.Tests;

public class RebirthAnywhereTests
{
    private static readonly Vector3 BenchAt = new(50f, 0f, 0f);
    private HeroController _hero;
    private GameManager _gm;
    private GameObject _hud;

    /// <summary>A new game with a hero on the ground, the game manager, the HUD out and a bench that scene
    /// "Bench_Room" holds. The plug-in's records are static and outlive a new game, so each test enters rooms
    /// of its own.</summary>
    private void Start()
    {
        TestGame.Start();
        _gm = Keep(new GameObject("GameManager")).AddComponent<GameManager>();
        var cameras = Keep(new GameObject("GameCameras"));
        _hud = new GameObject("HudCanvas");
        _hud.transform.SetParent(cameras.transform);
        // The HUD starts hidden, so the free-fall test can see the respawn show it.
        _hud.SetActive(false);
        cameras.AddComponent<GameCameras>().hudCanvas = _hud;
        var hero = Keep(new GameObject("Hero", typeof(Rigidbody2D), typeof(HeroAudioController)));
        var box = hero.AddComponent<BoxCollider2D>();
        // The collider's bottom sits 1.3 below the hero's origin (offset -0.1 minus half of 2.4).
        box.size = new Vector2(0.5f, 2.4f);
        box.offset = new Vector2(0f, -0.1f);
        _hero = hero.AddComponent<HeroController>();
        // The hero must be grounded: F8 places no marker while airborne.
        _hero.cState.onGround = true;
        SceneManager.sceneLoaded += (scene, _) =>
        {
            // Each load of Bench_Room makes a new bench marker at BenchAt.
            if (scene.name == "Bench_Room") new GameObject("Bench").AddComponent<RespawnMarker>().transform.position = BenchAt;
        };
        PlayerData.instance.health = 5;
        PlayerData.instance.respawnScene = "Bench_Room";
        PlayerData.instance.respawnMarkerName = "Bench";
    }

    private static GameObject Keep(GameObject go)
    {
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>The hero walks through a gate of the room it is in to scene's gate (standing at gateAt; room
    /// builds the rest), where it stands when it has entered.</summary>
    private void Enter(string scene, string gate, Vector3 gateAt, Vector2 entryOffset = default, Action room = null)
    {
        // The exit gate leads to the target scene's gate, and triggering it starts the transition.
        var exit = new GameObject("exit").AddComponent<TransitionPoint>();
        (exit.targetScene, exit.entryPoint) = (scene, gate);
        exit.OnTriggerEnter2D(_hero.col2d);
        // The entry gate and anything from room are made before the frame in which the hero
        // enters, so the marker is placed from the gate's position and entry offset.
        var point = new GameObject(gate).AddComponent<TransitionPoint>();
        point.transform.position = gateAt;
        point.entryOffset = entryOffset;
        room?.Invoke();
        Engine.Frame();
    }

    private static void Box(int layer, Vector3 center, Vector2 size)
    {
        // The layer decides whether the top-gate drop treats the box as terrain: the tests use 8
        // for terrain and 13 for a box that is passed over.
        var go = new GameObject("Box") { layer = layer };
        go.transform.position = center;
        go.AddComponent<BoxCollider2D>().size = size;
    }

    /// <summary>The hero dies; gives where the game will respawn it, then lets the respawn finish.</summary>
    private (string, string) Die()
    {
        var death = _hero.Die(false, false);
        // The respawn is read after the death coroutine is made but before it runs, and then 1.5
        // seconds are enough for the respawn to finish.
        _gm.GetRespawnInfo(out var scene, out var marker);
        _hero.StartCoroutine(death);
        Engine.Run(1.5f);
        return (scene, marker);
    }

    private static void Press(params KeyCode[] keys)
    {
        Input.Press(keys);
        // The 0.1 seconds let the plug-in's update see the keys.
        Engine.Run(0.1f);
    }

    private static RespawnMarker Marker(string name) => GameObject.Find(name)?.GetComponent<RespawnMarker>();

    private static string[] Marked(string scene) =>
        Object.FindObjectsOfType<RespawnMarker>().Select(m => m.name).Where(n => n.StartsWith(scene + "|")).ToArray();

    /// <summary>
    /// The state is read from the config file, so a toggle counts only once it has been written
    /// there.
    /// </summary>
    private static bool Enabled => File.ReadAllText(TestGame.Plugin<RebirthAnywhere>().Config.ConfigFilePath).Contains("EnableModFeature = true");

    /// <summary>
    /// Unity's Vector3 == allows a tiny float error, unlike the exact Equals that Assert.Equal
    /// uses.
    /// </summary>
    private static void AssertAt(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"{actual} is not {expected}");

    [Fact]
    public void EnteringARoomLeavesAPersistentMarkerWhereTheHeroStands()
    {
        Start();
        Enter("Room_A", "door2", new Vector3(10f, 1f));
        // At a door gate the marker sits exactly at the gate's position.
        AssertAt(new Vector3(10f, 1f), Marker("Room_A|door2").transform.position);
        SceneManager.LoadScene("Room_Z");
        // The marker outlives the load of another scene.
        Assert.NotNull(Marker("Room_A|door2"));

        // Near a side gate the marker sits 2.7 units inward of the gate's entry point.
        Enter("Room_B", "left2", new Vector3(0f, 1f), new Vector2(0.5f, 0f));
        // For example, 0 + 0.5 + 2.7 = 3.2 here, and for the right gate 20 - 0.5 - 2.7 = 16.8.
        AssertAt(new Vector3(3.2f, 1f), Marker("Room_B|left2").transform.position);
        Enter("Room_C", "right1", new Vector3(20f, 1f), new Vector2(-0.5f, 0f));
        AssertAt(new Vector3(16.8f, 1f), Marker("Room_C|right1").transform.position);

        // A scene registered as having a respawn point gets no marker.
        SceneTeleportMap.AddRespawnPoint("Room_D", "door1");
        Enter("Room_D", "door1", new Vector3(0f, 1f));
        Assert.Null(Marker("Room_D|door1"));
    }

    [Fact]
    public void ATopGateMarkerDropsToTerrainBelowOrGetsTheFreeFallZ()
    {
        Start();
        Enter("Top_A", "top1", new Vector3(0f, 20f), room: () => Box(8, new Vector3(0f, 4f), new Vector2(10f, 2f)));
        // The box's top is at 5 (centre 4 plus half of 2), so 6.31 puts the hero's collider
        // bottom, 1.3 below its origin, just above the terrain.
        AssertAt(new Vector3(0f, 6.31f), Marker("Top_A|top1").transform.position);

        Enter("Top_B", "top1", new Vector3(0f, 20f), room: () => Box(13, new Vector3(0f, 4f), new Vector2(10f, 2f)));
        // The box on the other layer is passed over, so the marker keeps the gate's position and
        // gets the free-fall z.
        AssertAt(new Vector3(0f, 20f, 250904f), Marker("Top_B|top1").transform.position);
        Enter("Top_C", "top1", new Vector3(0f, 20f));
        AssertAt(new Vector3(0f, 20f, 250904f), Marker("Top_C|top1").transform.position);
    }

    [Fact]
    public void DeathRespawnsAtTheLastRoomEnteredUntilAMapZoneRespawnIsSet()
    {
        Start();
        var tool = new ToolItem { name = "Straight Pin", MaxAmount = 5 };
        Keep(new GameObject("ToolItemManager")).AddComponent<ToolItemManager>().toolItems.Add(tool);
        // Only 1 of the tool's 5 uses is left.
        PlayerData.instance.Tools.SetData(tool.name, new ToolItemsData.Data { AmountLeft = 1 });
        Enter("Death_A", "left1", new Vector3(0f, 1f));
        _gm.SetCurrentMapZoneAsRespawn();
        // After the map zone is set as the respawn, a death goes to the bench and does not refill
        // the tool.
        Assert.Equal(("Bench_Room", "Bench"), Die());
        AssertAt(BenchAt, _hero.transform.position);
        Assert.Equal(1, PlayerData.instance.Tools.GetData(tool.name).AmountLeft);

        Enter("Death_B", "left1", new Vector3(0f, 1f));
        // Entering a new room puts the markers back in use, and this death also refills the tool
        // to its MaxAmount of 5.
        Assert.Equal(("Death_B", "Death_B|left1"), Die());
        AssertAt(new Vector3(2.7f, 1f), _hero.transform.position);
        Assert.Equal(5, PlayerData.instance.Tools.GetData(tool.name).AmountLeft);
    }

    [Fact]
    public void KeysMarkToggleAndKillOnlyWhilePlayingWithTheInventoryClosed()
    {
        Start();
        Enter("Keys_A", "left1", new Vector3(0f, 1f));
        _hero.transform.position = new Vector3(30f, 2f);
        _gm.GameState = GlobalEnums.GameState.PAUSED;
        // While paused, none of the keys acts.
        Press(KeyCode.F8, KeyCode.F9, KeyCode.F10);
        _gm.GameState = GlobalEnums.GameState.PLAYING;
        PlayerData.instance.isInventoryOpen = true;
        Press(KeyCode.F8, KeyCode.F9, KeyCode.F10);
        PlayerData.instance.isInventoryOpen = false;
        _hero.cState.onGround = false;
        // With the inventory closed but the hero airborne, F8 places nothing, F9 has not toggled
        // anything and F10 has killed no one.
        Press(KeyCode.F8);
        Assert.Equal(["Keys_A|left1"], Marked("Keys_A"));
        Assert.True(Enabled);
        Assert.Equal(5, PlayerData.instance.health);

        _hero.cState.onGround = true;
        Press(KeyCode.F8);
        // A grounded F8 adds one marker at the hero's position, and the next death uses it.
        var mark = Assert.Single(Marked("Keys_A"), n => n != "Keys_A|left1");
        AssertAt(new Vector3(30f, 2f), Marker(mark).transform.position);
        Assert.Equal(("Keys_A", mark), Die());

        Press(KeyCode.F9);
        Assert.False(Enabled);
        Enter("Keys_B", "left1", new Vector3(0f, 1f));
        // While disabled, entering a room leaves no marker.
        Assert.Empty(Marked("Keys_B"));
        Assert.Equal(("Bench_Room", "Bench"), Die());

        Press(KeyCode.F9);
        Assert.True(Enabled);
        // Even after the plug-in is enabled again, the death goes to the bench, since the last
        // room entered got no marker.
        Assert.Equal(("Bench_Room", "Bench"), Die());
        Enter("Keys_C", "left1", new Vector3(0f, 1f));
        // F10 kills the hero, and it respawns at the bench, not at Keys_C's marker, with input
        // accepted again.
        Press(KeyCode.F10);
        Engine.Run(1.5f);
        Assert.Equal(0, PlayerData.instance.health);
        Assert.Equal("Bench_Room", SceneManager.GetActiveScene().name);
        AssertAt(BenchAt, _hero.transform.position);
        Assert.True(_hero.acceptingInput);
    }

    [Fact]
    public void FloatingWindowButtonsComeAfterASecondAndDoWhatTheKeysDo()
    {
        // The UI culture is saved first and put back in the finally block, so the other tests keep
        // their culture.
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
            Start();
            Engine.Run(1.1f);
            // Under a Chinese UI culture the three buttons carry translated labels.
            Assert.Equal(["开关\n重生", "生成\n重生点", "重生"], Object.FindFirstObjectByType<CircularFloatingWindow>().Buttons.Select(b => b.Text));

            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            Start();
            var window = Object.FindFirstObjectByType<CircularFloatingWindow>();
            Engine.Run(0.9f);
            Assert.Empty(window.Buttons);
            Engine.Run(0.2f);
            // No buttons exist 0.9 seconds after start, and all three exist 1.1 seconds after it.
            Assert.Equal(["Toggle\nRebirth", "Gen\nRespawn\nMarker", "Rebirth"], window.Buttons.Select(b => b.Text));

            Enter("Menu_A", "left1", new Vector3(0f, 1f));
            _hero.transform.position = new Vector3(30f, 2f);
            // The buttons do what the keys do: this one does what F8 does, "Rebirth" what F10 does
            // and "Toggle\nRebirth" what F9 does.
            window.Press("Gen\nRespawn\nMarker");
            var mark = Assert.Single(Marked("Menu_A"), n => n != "Menu_A|left1");
            Assert.Equal(("Menu_A", mark), Die());
            AssertAt(new Vector3(30f, 2f), _hero.transform.position);

            window.Press("Rebirth");
            Engine.Run(1.5f);
            Assert.Equal(0, PlayerData.instance.health);
            AssertAt(BenchAt, _hero.transform.position);
            window.Press("Toggle\nRebirth");
            Assert.False(Enabled);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void AnAirborneRespawnAtAFreeFallMarkerFallsInForThatRespawnOnly()
    {
        Start();
        // The top gate has no terrain below it, so its marker is a free-fall marker.
        Enter("Fall_A", "top1", new Vector3(0f, 20f));
        var marker = Marker("Fall_A|top1");
        Die();
        AssertAt(marker.transform.position, _hero.transform.position);
        // The hero appears at the marker itself, falling in at the game's scene-entry speed, with
        // the HUD shown.
        Assert.Equal(new Vector2(0f, _hero.SPEED_TO_ENTER_SCENE_DOWN), _hero.rb2d.linearVelocity);
        Assert.True(_hud.activeSelf);
        // After the respawn the marker's customWakeUp flag is off again, so the fall-in applies to
        // this respawn only.
        Assert.False(marker.customWakeUp);

        // Standing on terrain at the same marker, the hero wakes up the usual way.
        Box(8, new Vector3(0f, 18.2f), new Vector2(4f, 1f));
        // The HUD is hidden again, so the check after the next death shows that the usual wake-up
        // leaves it hidden.
        _hud.SetActive(false);
        Die();
        Assert.Equal(Vector2.zero, _hero.rb2d.linearVelocity);
        Assert.False(_hud.activeSelf);
        Assert.False(marker.customWakeUp);
    }
}
