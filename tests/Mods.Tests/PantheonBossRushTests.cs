/*
 * Tests the boss rush plug-in's rushes and single challenges. Each test builds a new game whose
 * hero rests at a bench, with a stub HUD and the rush controller, and hooks scene loads so that
 * every boss room gets a 100-hp boss and its gates. Rushes and challenges start through the
 * plug-in's own coroutines, reached by reflection. The tests then run the engine for fixed spans
 * and check the scene, the boss, the hero and the player data at each stage. Start must run first,
 * since it fills the fields and the scene-load hook that the helpers use, and AssertBackAtBench is
 * the end state that every finished rush must reach.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GlobalEnums;
using PantheonOfPharloom;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Mods.Tests;

public class PantheonBossRushTests
{
    /// <summary>
    /// Where the bench marker stands; AssertBackAtBench checks that the hero is placed exactly here
    /// after the rush.
    /// </summary>
    private static readonly Vector3 BenchAt = new(7f, 1f, 0f);
    private HeroController _hero;
    private PlayerData _data;

    /// <summary>A new game with act1.txt holding the names (none: the defaults), a hero with 5 health,
    /// 100 rosaries and the Last Judge defeated resting at the bench "Bench" of scene "Bench_Room", the HUD, and the rush controller the
    /// plug-in adds on the first level (its menu needs the game's HUD, so it is not built). The boss list
    /// folder is the first game's, which BossLists keeps; the file is read when the plug-in loads.</summary>
    private void Start(params string[] act1)
    {
        TestGame.Start();
        // The first start makes the plug-in log the path where it looks for act1.txt, and the
        // capture group takes that path from the log.
        var file = Regex.Match(TestGame.Log, "trying to find file path: (.*act1.txt)").Groups[1].Value;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllLines(file, act1);
        // The second start loads the plug-in again so it reads the file just written, and deleting
        // the file afterwards leaves no list behind for the next start.
        TestGame.Start();
        File.Delete(file);
        var gm = Keep("GameManager").AddComponent<GameManager>();
        gm.cameraCtrl = Keep("Camera").AddComponent<CameraController>();
        var cameras = Keep("_GameCameras").AddComponent<GameCameras>();
        cameras.hudCamera = Child(cameras.transform, "HudCamera").AddComponent<Camera>();
        // Every segment of the path becomes a nested child below the HUD camera, and the deepest
        // one gets the FSM named "Slide Out".
        Child(cameras.hudCamera.transform, "In-game/Anchor TL/Hud Canvas Offset/Hud Canvas").AddComponent<PlayMakerFSM>().FsmName = "Slide Out";
        _hero = Keep("Hero").AddComponent<HeroController>();
        _hero.gameObject.AddComponent<Rigidbody2D>();
        gm.gameObject.AddComponent<BossRushController>();
        _data = PlayerData.instance;
        _data.geo = 100;
        _data.defeatedLastJudge = true;
        _data.respawnScene = "Bench_Room";
        _data.respawnMarkerName = "Bench";
        // The hook is added before the first load, so Bench_Room itself gets its bench marker from
        // Build.
        SceneManager.sceneLoaded += (scene, _) => Build(scene.name);
        SceneManager.LoadScene("Bench_Room");
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the object alive across every LoadScene the tests trigger.
    /// </summary>
    private static GameObject Keep(string name)
    {
        var go = new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>
    /// Makes one new object per '/'-separated segment, each a child of the one before, and returns
    /// the deepest; with a null parent the first one is a root object. For example, "a/b" gives
    /// root a with child b and returns b. It always makes new objects, even when objects with those
    /// names exist.
    /// </summary>
    private static GameObject Child(Transform parent, string path)
    {
        foreach (var name in path.Split('/'))
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent);
            parent = go.transform;
        }
        return parent.gameObject;
    }

    /// <summary>What the scenes hold: the bench's marker, the rush's bench room with its exit "left1", and
    /// the boss rooms with a boss of 100 hp at its path and three gates.</summary>
    private static void Build(string scene)
    {
        // The hierarchy path of each boss room's boss; null marks a room with no boss.
        var boss = scene switch
        {
            "Tut_03" => "Black Thread States/Normal World/Battle Scene/Wave 1/Mossbone Mother",
            "Ant_19" => "Boss Control/Boss Scene/Bone Flyer Giant",
            "Bone_East_08" => "Boss Scene Beastfly/Beastfly States/Active/Bone Flyer Giant",
            _ => null
        };
        if (scene == "Bench_Room")
            Child(null, "Bench").AddComponent<RespawnMarker>().transform.position = BenchAt;
        // Boss rooms get three gates, the rush's bench room gets only its exit "left1", and every
        // other scene gets none; the trigger collider lets a test walk the hero through a gate by
        // calling OnTriggerEnter2D.
        foreach (var name in boss != null ? new[] { "left1", "right1", "door1" } : scene == "Belltown_Room_Spare" ? ["left1"] : [])
        {
            var gate = Child(null, name);
            gate.AddComponent<BoxCollider2D>().isTrigger = true;
            gate.AddComponent<TransitionPoint>();
        }
        if (boss == null) return;
        var hm = Child(null, boss).AddComponent<HealthManager>();
        hm.hp = hm.initHp = 100;
        hm.transform.position = new Vector3(30f, 4f, 0f);
    }

    /// <summary>
    /// Single throws unless exactly one HealthManager exists, so a test may call this only in a
    /// boss room.
    /// </summary>
    private static HealthManager Boss() => Object.FindObjectsOfType<HealthManager>().Single();

    private static TransitionPoint Gate(string name) => TransitionPoint.TransitionPoints.Single(x => x.name == name);

    /// <summary>
    /// Enemy damage from the left with no source object; Hit(5) uses up the 5 health that Start
    /// gives.
    /// </summary>
    private void Hit(int damage) => _hero.TakeDamage(null, CollisionSide.left, damage, HazardType.ENEMY);

    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Starts a coroutine of the plug-in's as its UI does, on the game manager.</summary>
    private static void Run(object owner, string method, params object[] args) =>
        GameManager.instance.StartCoroutine((IEnumerator)owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(owner, args));

    /// <summary>The Act 1 button of the Boss Rush pane: its action (with Extra for void), then Toggle.</summary>
    private static void StartAct1(bool isVoid)
    {
        // The button carries a PantheonSelectable, and the action type is looked up by its full
        // name in the plug-in's assembly.
        var button = new GameObject("Act 1");
        button.AddComponent<PantheonSelectable>();
        var action = button.AddComponent(typeof(BossRushController).Assembly.GetType("PantheonOfPharloom.PantheonChallengeAction"));
        if (isVoid)
        {
            Run(action, "Extra");
            // One frame runs between Extra and Toggle.
            Engine.Frame();
        }
        Run(action, "Toggle");
    }

    /// <summary>The Bosses pane's controller, whose challenges start as its Fight button starts them (the pane is hidden).</summary>
    private static BossesUIController BossesPane()
    {
        var ui = new GameObject("Bosses");
        // Because the object is inactive, Unity does not run the controller's Awake or Start, so
        // only the coroutines started through Run act.
        ui.SetActive(false);
        return ui.AddComponent<BossesUIController>();
    }

    /// <summary>Back at the bench as before the rush: scene, place, respawn point, flags and items.</summary>
    private void AssertBackAtBench()
    {
        Assert.Equal("Bench_Room", Scene);
        Assert.Equal(BenchAt, _hero.transform.position);
        Assert.Equal(("Bench_Room", "Bench"), (_data.respawnScene, _data.respawnMarkerName));
        // These are the values from Start: the rush must put them back even though the tests
        // change geo and the flags during it.
        Assert.Equal((5, 100, true), (_data.health, _data.geo, _data.defeatedLastJudge));
        Assert.False(BossRushController.Instance.IsActive);
        Assert.DoesNotContain("[Error", TestGame.Log);
    }

    [Fact]
    public void Act1RushGoesFromItsListsBenchToTheBossAndPutsEverythingBack()
    {
        // The boss list holds the bench "Bench" and then the one boss "Moss Mother".
        Start("Bench", "Moss Mother");
        _data.hasDash = true;
        StartAct1(false);

        // Starting the rush clears defeatedLastJudge and sets encounteredBellBeast, while hasDash,
        // which the test set, is left as it is.
        Assert.Equal((false, true, true), (_data.defeatedLastJudge, _data.encounteredBellBeast, _data.hasDash));
        // geo is not among the player data bools that the controller saves.
        Assert.DoesNotContain("geo", BossRushController._playerDataBools.Keys);
        Engine.Run(2f);
        Assert.Equal("Belltown_Room_Spare", Scene);
        Assert.True(_data.BelltownFurnishingDesk);
        // These changes made during the rush must be undone at its end, as AssertBackAtBench
        // checks.
        _data.respawnScene = "Belltown_Room_Spare";
        _data.geo = 0;
        Engine.Run(10f);
        // Even after 10 seconds the rush stays in its bench room until the hero leaves through
        // left1.
        Assert.Equal("Belltown_Room_Spare", Scene);

        Gate("left1").OnTriggerEnter2D(_hero.col2d);
        Engine.Run(0.5f);
        Assert.Equal("Tut_03", Scene);
        var boss = Boss();
        // The plug-in has raised the boss from the 100 hp that Build gives it to 420.
        Assert.Equal((420, 420), (boss.hp, boss.initHp));
        Assert.Equal(boss.transform.position, _hero.transform.position);
        // Only door1 stays active, and left1 also stops being a trigger, which shuts the hero in
        // the arena.
        Assert.Equal((false, false, true), (Gate("left1").activated, Gate("right1").activated, Gate("door1").activated));
        Assert.False(Gate("left1").collider.isTrigger);
        Hit(2);
        // 2 damage takes health from 5 to 3.
        Assert.Equal(3, _data.health);

        boss.Hit(new HitInstance { DamageDealt = 420 });
        // After the 420-damage kill the room holds for over 5 seconds, and the return to the bench
        // comes within the next 4.
        Engine.Run(5f);
        Assert.Equal("Tut_03", Scene);
        Engine.Run(4f);
        AssertBackAtBench();
        // Each flag is back at its value from before the rush: encounteredBellBeast false, hasDash
        // true and the desk flag false.
        Assert.Equal((false, true, false), (_data.encounteredBellBeast, _data.hasDash, _data.BelltownFurnishingDesk));
        // The plug-in's Fireworks helper still builds a particle system, whose maximum start speed
        // for these arguments is 16.
        Assert.Equal(16f, Fireworks.CreateFirework(Vector3.zero, 2f, Color.red).GetComponent<ParticleSystem>().main.startSpeed.constantMax);
    }

    [Fact]
    public void VoidRushUsesVoidEncountersWhereTheyExistAndADeathEndsIt()
    {
        Start("Savage Beastfly", "Moss Mother");
        _data.defeatedBoneFlyerGiant = _data.blackThreadWorld = true;
        StartAct1(true);

        // Savage Beastfly has a void version, so the void rush uses that one.
        Assert.Equal("Savage Beastfly (Void)", BossRushController.Instance.CurrentEncounter.Name);
        Assert.True(_data.blackThreadWorld);
        Engine.Run(2f);
        Assert.Equal("Ant_19", Scene);
        Boss().Hit(new HitInstance { DamageDealt = 100 });
        Engine.Run(5f);
        Assert.Equal("Ant_19", Scene);
        Engine.Run(2f);
        // Moss Mother has no void version, so the next encounter keeps its plain name, in Tut_03,
        // 7 seconds after the kill.
        Assert.Equal(("Tut_03", "Moss Mother"), (Scene, BossRushController.Instance.CurrentEncounter.Name));
        (_data.tempRespawnScene, _data.tempRespawnMarker, _data.geo) = ("Tut_03", "left1", 0);
        // A hit for all 5 health kills the hero during the rush, and the rush ends at the bench
        // instead of at the temporary respawn set just above.
        Hit(5);
        Engine.Run(3f);
        AssertBackAtBench();
        // Flags that were true before the rush are still true after it.
        Assert.Equal((true, true), (_data.defeatedBoneFlyerGiant, _data.blackThreadWorld));
    }

    [Fact]
    public void ADeathWhileTheNextEncounterIsPendingEndsTheRush()
    {
        Start("Savage Beastfly", "Moss Mother");
        StartAct1(false);
        Engine.Run(2f);
        Assert.Equal("Ant_19", Scene);
        Boss().Hit(new HitInstance { DamageDealt = 1000 });
        // One second after the kill, while the next encounter is still pending (it comes more than
        // 5 seconds after a kill), the hero dies.
        Engine.Run(1f);
        Hit(5);
        Engine.Run(10f);
        AssertBackAtBench();
        GameManager.instance.BeginSceneTransition(new GameManager.SceneLoadInfo { SceneName = "Tut_03", EntryGateName = "left1" });
        Engine.Run(1f);
        // A later normal visit to the boss room leaves the boss at Build's 100 hp, so nothing of
        // the ended rush still acts.
        Assert.Equal(("Tut_03", 100), (Scene, Boss().hp));
        Assert.DoesNotContain("[Error", TestGame.Log);
    }

    [Fact]
    public void ChallengeModesHoldOnlyDuringTheFight()
    {
        Start();
        var bosses = BossesPane();
        var beastfly = BossRegistry.BossInfoByName["Bone Flyer Giant"];
        _data.QuestCompletionData.SetData("Beastfly Hunt", QuestCompletionData.Completed);

        Run(bosses, "TransitionToChallenge", beastfly, 1, ChallengeMode.DoubleDamage);
        Engine.Run(2f);
        Assert.Equal("Bone_East_08", Scene);
        bool? saved = null;
        GameManager.instance.SaveGame(0, ok => saved = ok);
        // Saving during a challenge reports success but writes nothing.
        Assert.Equal((true, 0), (saved, GameManager.instance.savesWritten));
        Hit(1);
        // DoubleDamage turns 1 damage into 2, taking health from 5 to 3.
        Assert.Equal(3, _data.health);
        Boss().Hit(new HitInstance { DamageDealt = 1000 });
        Engine.Run(9f);
        AssertBackAtBench();
        Assert.True(_data.QuestCompletionData.GetData("Beastfly Hunt").IsCompleted);
        Hit(1);
        // After the fight, 1 damage takes only 1 health, 5 to 4.
        Assert.Equal(4, _data.health);

        _data.health = 5;
        Run(bosses, "TransitionToChallenge", beastfly, 1, ChallengeMode.Hitless);
        Engine.Run(2f);
        Assert.Equal("Bone_East_08", Scene);
        Hit(1);
        // Under Hitless a single point of damage drops health to 0.
        Assert.Equal(0, _data.health);
        Engine.Run(3f);
        AssertBackAtBench();
        Hit(1);
        Assert.Equal(4, _data.health);
    }

    [Fact]
    public void RefightsPutBackTheSavedStateTheyChange()
    {
        Start();
        var bosses = BossesPane();
        var judge = SceneData.instance.persistentBools.scenes["Coral_Judge_Arena"] = new() { ["Last Judge"] = new() { Value = true } };
        var shrine = SceneData.instance.persistentInts.scenes["Belltown_Shrine"] = new() { ["Bellshrine Sequence Bellhart"] = new() { Value = 3 } };
        _data.QuestCompletionData.SetData("Pinstress Battle", QuestCompletionData.Completed);

        // Each refight ends with the hero's death, which returns it to the bench within 3 seconds
        // before the next refight starts.
        foreach (var (boss, scene) in new[] { ("Last Judge", "Coral_Judge_Arena"), ("Spinner Boss", "Belltown_Shrine"), ("Pinstress Boss", "Peak_07") })
        {
            Run(bosses, "TransitionToChallenge", BossRegistry.BossInfoByName[boss], 0, ChallengeMode.Normal);
            Engine.Run(2f);
            Assert.Equal(scene, Scene);
            Hit(5);
            Engine.Run(3f);
            Assert.Equal("Bench_Room", Scene);
        }
        Assert.Equal((true, 3, true), (judge["Last Judge"].Value, shrine["Bellshrine Sequence Bellhart"].Value, _data.QuestCompletionData.GetData("Pinstress Battle").IsCompleted));
    }
}
