/*
 * Runs a boss rush. A static entry point records the player's respawn point and items, blanks most
 * PlayerData bools, and then steps through a BossRushSequence of encounters, one scene transition
 * at a time. Each transition is a coroutine that fades to black and starts a scene load. A
 * self-removing OnFinishedEnteringScene handler then sets up the loaded encounter: it teleports
 * the player, scales boss health and hooks encounter completion to advance the rush. Hero death
 * and running out of encounters both end in AfterDeathOrCompletion, which returns the player to
 * the recorded respawn point and restores PlayerData through Reset. Instance, set in Awake, must
 * exist before SetupNewSequence is called.
 */
using System;
using GlobalSettings;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UObject = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PantheonOfPharloom;

public class BossRushController : MonoBehaviour
{
    /// <summary>
    /// Switch for teleporting. When false, OnNewEncounterLoad never moves the player, whatever each
    /// encounter's SkipTeleport or CustomSpawnPoint says.
    /// </summary>
    private static readonly bool DO_TELEPORT = true;

    private BossRushSequence _sequence;
    private bool _isActive;
    public static BossRushController Instance; // every respin we recreate the controller, we don't want to a addEventListener on this bad.

    /// <summary>
    /// UI is allowed when no sequence is running, or when _debug is set.
    /// </summary>
    public bool AllowUI => !_isActive || _debug;

    public bool IsActive => _isActive;

    /// <summary>
    /// Indexes the encounter list at the sequence's cursor, so it is meaningful only after the
    /// sequence has advanced at least once.
    /// </summary>
    public Encounter CurrentEncounter => _sequence.Current();

    private void Awake()
    {
        // Each new controller overwrites the shared Instance, and OnDestroy clears it again.
        Instance = this;
    }
    
    /// <summary>
    /// Holds the pre-patch value of each bool that PatchPlayerData overwrote, keyed by field name.
    /// The actual restore goes through CacheUtils, not through this dictionary.
    /// </summary>
    public static Dictionary<string, bool> _playerDataBools = new Dictionary<string, bool>();

    /// <summary>
    /// Entries are matched exactly and case-sensitively against PlayerData field names. Any bool
    /// field named here keeps its value for the whole rush.
    /// </summary>
    private static HashSet<string> _excludeList = new HashSet<string>
    {
        // these should be fine removed
        "hasDash", "hasBrolly", "hasSuperJump", "HasSeenEvaHeal", "hasHarpoonDash", "hasChargeSlash", "hasNeedolin",
        "hasWalljump", "hasDoubleJump", "hasNeedolinMemoryPowerup",
        "HasBoundCrestUpgrader", "UnlockedExtraBlueSlot", "UnlockedExtraYellowSlot",
        "UnlockedFastTravel", "UnlockedFastTravelTeleport", "hasQuill", "mapAllRooms",
        "HasAllMaps", "HasWhiteFlower",
        // essential
        "completedTutorial", "SeenBindPrompt",
        "seenDreamNailPrompt", "SeenToolGetPrompt", "SeenToolWeaponGetPrompt",
        "SeenToolEquipPrompt", "SeenToolUsePrompt", "LightningToolToggle"
    }; // not bool vars that might break things so not patched back

    /// <summary>
    /// Every PlayerData bool field not excluded is cached, then set false, except names starting with
    /// "encountered", which are set true. RestorePlayerData puts the cached values back.
    /// </summary>
    private static void PatchPlayerData()
    {
        // A fresh dictionary on every patch, so values from an earlier rush are dropped.
        _playerDataBools = new Dictionary<string, bool>();
        // we undo it all on the transition back
        var names = typeof(PlayerData).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic)
            .Where(x => x.FieldType == typeof(bool)).Select(x => x.Name).Where(x => !_excludeList.Contains(x)).ToArray();

        // The whole filtered name list is handed to CacheUtils before any field is changed.
        CacheUtils.CachePlayerDataBools(names);
        // The two visited flags skipped below keep their current value. Every other name is
        // recorded and then overwritten.
        foreach (var name in names)
        {
            // I'm sorry
            if (name == "visitedGreymoor" || name == "visitedCoral")
                continue;
                
            _playerDataBools[name] = PlayerData.instance.GetBool(name);
            // The new value comes from the name alone: a field whose name starts with
            // "encountered" becomes true, and any other field becomes false.
            PlayerData.instance.SetBool(name, name.StartsWith("encountered", StringComparison.InvariantCulture));
        }
    }

    private static void RestorePlayerData()
    {
        // When PlayerData.instance is null, no restore is attempted.
        if (PlayerData.instance != null)
            CacheUtils.Restore();
    }

    /// <summary>
    /// Respawn scene, marker and hero items captured at setup. They are set only when
    /// SetupNewSequence runs with recordState true.
    /// </summary>
    private UserState _userState;
    private readonly bool _debug;
    /// <summary>
    /// The most recent encounter-load handler, kept so that death and Reset can unsubscribe it from
    /// OnFinishedEnteringScene.
    /// </summary>
    private Action _pendingEncounterLoad;

    /// <summary>
    /// Runs once the respawn scene has been entered at the end of a rush. Previous() is the last
    /// encounter here, because the failed TryGetNext moved the cursor one past the end. It waits
    /// one frame before spawning fireworks at the hero.
    /// </summary>
    private System.Collections.IEnumerator FinishSequence()
    {
        _sequence.Previous().AfterExit?.Invoke();
        
        AfterDeathOrCompletion();
        yield return null;
        
        Fireworks.CreateFirework(HeroController.instance.transform.position, 1f, Color.white);
        PopLogger.Log("created fireworks");
    }

    /// <summary>
    /// Points both the permanent and the temporary respawn data back at the recorded location, so
    /// the game's own respawn returns the player there.
    /// </summary>
    private void RestoreSpawnScene()
    {
        PlayerData.instance.respawnScene = _userState.Scene;
        PlayerData.instance.respawnMarkerName = _userState.Marker;
        PlayerData.instance.tempRespawnScene = "";
        PlayerData.instance.tempRespawnMarker = "";

        PopLogger.Log("restoring scene and stuff: " + PlayerData.instance.respawnScene + ", " +
                      PlayerData.instance.respawnMarkerName + ", " + PlayerData.instance.tempRespawnScene + ", " +
                      PlayerData.instance.tempRespawnMarker);
    }

    /// <summary>
    /// Shared teardown for death and completion. Cleanup is read from _sequence before Reset nulls
    /// it. Reset also restores PlayerData, and only then are the recorded respawn point and items
    /// re-applied.
    /// </summary>
    private void AfterDeathOrCompletion()
    {
        if (_sequence == null)
        {
            PopLogger.LogError("Sequence was null here should never happen");
        }

        _sequence.Cleanup?.Invoke();
        Reset();
        
        PlayerData.instance.respawnScene = _userState.Scene;
        PlayerData.instance.respawnMarkerName = _userState.Marker;
        PopLogger.Log("Setting after death or completion: " + PlayerData.instance.respawnScene + ", " +
                      PlayerData.instance.respawnMarkerName);
        // Gives back the hero items recorded at setup, on top of the PlayerData that Reset just
        // restored.
        _userState.Items.Apply(HeroController.instance);
    }

    /// <summary>
    /// Death handler. It points respawn at the recorded scene, runs the current encounter's OnExit
    /// and cancels this controller's pending transition. Teardown is deferred until the respawn
    /// scene has finished entering.
    /// </summary>
    private void OnHornetDeath()
    {
        // Runs on the first scene entry after death, then unsubscribes itself. If a corpse scene
        // is set, the corpse is broken through CocoonBroken and the BreakHeroCorpse event.
        void Once()
        {
            PopLogger.Log("called once...");
            AfterDeathOrCompletion();
            
            if (!string.IsNullOrEmpty(PlayerData.instance.HeroCorpseScene))
            {
                HeroController.instance.CocoonBroken();
                EventRegister.SendEvent(EventRegisterEvents.BreakHeroCorpse);
            }
            
            GameManager.instance.OnFinishedEnteringScene -= Once;
        }
        
        // should always be set.
        if (_userState != null)
            RestoreSpawnScene();

        CurrentEncounter.OnExit?.Invoke();
        // Stops a pending transition to the next encounter and removes its encounter-load handler,
        // so neither fires for the respawn scene.
        StopAllCoroutines();
        GameManager.instance.OnFinishedEnteringScene -= _pendingEncounterLoad;
        GameManager.instance.OnFinishedEnteringScene += Once;
    }

    /// <summary>
    /// Entry point. An empty list does nothing. An already active rush is reset first. With
    /// transition false the sequence is armed, but no scene load starts here.
    /// </summary>
    public static void SetupNewSequence(List<Encounter> encounters, bool transition = true, bool recordState = true, Action beforeEncounter = null, Action cleanup = null)
    {
        if (encounters.Count == 0)
        {
            PopLogger.LogError("Cannot start boss rush with 0 encounters.");
            return;
        }

        if (Instance._isActive)
        {
            Instance.Reset();
            PopLogger.LogError("Active sequence already exists, thsi should not happen...");
        }

        // With recordState false, _userState keeps whatever value it had before this call.
        if (recordState)
        {
            PopLogger.Log("recording: " + PlayerData.instance.respawnScene + ", " +
                          PlayerData.instance.respawnMarkerName);
            Instance._userState = new UserState
                {
                    Scene = PlayerData.instance.respawnScene,
                    Marker = PlayerData.instance.respawnMarkerName,
                    Items = HeroItemsState.Record(HeroController.instance)
            };
        }
        
        PopLogger.Log($"Starting new boss sequence of length {encounters.Count}");

        // Subscribed on every setup; Reset with patch true removes it.
        HeroController.instance.OnDeath += Instance.OnHornetDeath;
        
        // No afterEncounter is passed, so AfterEncounter stays null for rushes started through
        // this method.
        Instance._sequence = new BossRushSequence(encounters, beforeEncounter,  cleanup: cleanup);
        Instance._isActive = true;
        
        PatchPlayerData();
        // The fade hook is enabled for the rush. BeginBossRushCompletion disables it and Reset
        // unloads it.
        FadeSceneInHook.Init();
        FadeSceneInHook.SetEnabled(true);
        
        if (transition)
            Instance.NextBoss();
    }

    /// <summary>
    /// Called when no encounters remain. It turns the fade hook off, puts the respawn data back,
    /// and after delay seconds loads the game's respawn scene and gate. The load is flagged as a
    /// hero respawn just before it begins, and FinishSequence runs once that scene has been
    /// entered.
    /// </summary>
    private void BeginBossRushCompletion(float delay)
    {
        PopLogger.Log("end reached");
        PopLogger.Log("Completed boss rush!");
        FadeSceneInHook.SetEnabled(false);
        
        // we need to patch stuff back so that the game doesn't become corrupt
        if (_userState != null)
            RestoreSpawnScene();
        
        GameManager.instance.GetRespawnInfo(out var sceneName, out var entryGate);
        StartTransitionWithCoroutine(new GameManager.SceneLoadInfo
        {
            SceneName = sceneName,
            EntryGateName = entryGate,
            PreventCameraFadeOut=true,
            AlwaysUnloadUnusedAssets=true
        }, delay, FinishSequence(), () => { GameManager.instance.RespawningHero = true; });
    }
    
    /// <summary>
    /// Advances to the next encounter. Per transition the order is: previous OnExit, sequence
    /// AfterEncounter, sequence BeforeEncounter, next BeforeEnter, then the scene load after the
    /// previous encounter's TransitionDelay (0 for the first encounter). The exit hooks are guarded
    /// because Previous() has no element while the cursor is at 0.
    /// </summary>
    private void NextBoss()
    {
        // On exhaustion Previous() is the last encounter. For example, with 3 encounters the
        // cursor becomes 3 and Previous returns index 2.
        if (!_sequence.TryGetNext(out var encounter))
        {
            _sequence.Previous().OnExit?.Invoke();
            BeginBossRushCompletion(_sequence.Previous().TransitionDelay);
            return;
        }

        PopLogger.Log("calling NextBoss.");
        if (!_sequence.IsFirstInSequence)
        {
            _sequence.Previous().OnExit?.Invoke();
            _sequence.AfterEncounter?.Invoke();
        }

        _sequence.BeforeEncounter?.Invoke();
        encounter.BeforeEnter?.Invoke();
        
        PopLogger.Log($"Starting next boss scene: {encounter.SceneInfo}");
        // The predicate makes the handler ignore any scene entry other than the encounter's own
        // scene. The handler stays subscribed until that scene is the active one.
        StartTransitionWithCallback(encounter.SceneInfo, _sequence.IsFirstInSequence ? 0f : _sequence.Previous().TransitionDelay, OnNewEncounterLoad, predicate: () => {
            return CurrentEncounter.SceneInfo.SceneName == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        });
    }
    
    /// <summary>
    /// Completion path for bench encounters. doTransition is false, so no load is started here;
    /// this only waits for the next scene to be entered. Unlike NextBoss, the sequence-level
    /// BeforeEncounter and AfterEncounter hooks are not run.
    /// </summary>
    private void TransitionFromBench()
    {
        if (!_sequence.TryGetNext(out var encounter))
        {
            BeginBossRushCompletion(_sequence.Previous().TransitionDelay);
            return;
        }
        if (!_sequence.IsFirstInSequence)
        {
            _sequence.Previous().OnExit?.Invoke();
        }

        encounter.BeforeEnter?.Invoke();
        StartTransitionWithCallback(encounter.SceneInfo, 0f, OnNewEncounterLoad, false);
    }

    /// <summary>
    /// Called after each encounter load: forces the time scale back to 1, sends "IN" to the HUD
    /// canvas's "Slide Out" FSM and sends the SHOW HP event.
    /// </summary>
    private void PatchBadStates()
    {
        GameManager.instance.SetTimeScale(1f);
        FSMUtility.LocateMyFSM(
            Bindings.HudCanvas.gameObject, "Slide Out")
            .SendEvent("IN");
        EventRegister.SendEvent("SHOW HP");
    }

    /// <summary>
    /// Moves the hero in 2D, then snaps the camera straight to the resulting position instead of
    /// leaving it where the scene was entered.
    /// </summary>
    private void TeleportPlayerToCustomSpawn(Vector3 position)
    {
        HeroController.instance.transform.SetPosition2D(position);
        var pos = HeroController.instance.transform.position;
        GameManager.instance.cameraCtrl.SnapTo(pos.x, pos.y);
    }

    /// <summary>
    /// Runs when an encounter scene has been entered. It fires the previous AfterExit and the
    /// current AfterEnter, applies the HUD fixes and attaches a completion handler on a new
    /// GameObject. Bench encounters stop there. All other encounters go on to teleport, health
    /// scaling and locked exits.
    /// </summary>
    private void OnNewEncounterLoad()
    {
        PopLogger.Log("Encounter loaded...");
        if (!_sequence.IsFirstInSequence)
        {
            _sequence.Previous().AfterExit?.Invoke();
        }
        CurrentEncounter.AfterEnter?.Invoke();
        PatchBadStates(); // thanks team cherry!

        var encounterHandler = EncounterCompletionRegistry.AddEncounterCompletion(
            Instantiate(new GameObject("BossRushController")), 
            CurrentEncounter
        );
        
        if (encounterHandler is BenchTransitionNotification benchNotif)
        {
            // If the bench is the last encounter, no next scene is set and no completion handler
            // is attached.
            if (_sequence.TryPeekNext(out var next))
            {
                benchNotif.nextScene = next.SceneInfo.SceneName;
                benchNotif.nextGate = next.SceneInfo.EntryGateName;
                encounterHandler.OnEncounterCompleted += () =>
                {
                    PopLogger.Log("Transitioning from bench....");
                    TransitionFromBench();
                };
            }
            
            // we wait for a sec to allow for the file load, this is a hack.
            GameManager.instance.StartCoroutine(WaitAndCall(0.1f));
            
            return;
        }

        // Health managers found under the encounter's BossPathFromRoot. The first one is the
        // teleport target when no custom spawn point is set.
        var newHealthManagers = BossEncounterCompleteNotification.GetHealthManagers(CurrentEncounter.BossPathFromRoot)
            .ToArray();

        // Order of choice: SkipTeleport, then CustomSpawnPoint, then the ground under the first
        // boss. Otherwise an error is logged and the player stays at the entry point.
        if (DO_TELEPORT && !CurrentEncounter.SkipTeleport)
        {
            if (CurrentEncounter.CustomSpawnPoint.HasValue)
            {
                TeleportPlayerToCustomSpawn(CurrentEncounter.CustomSpawnPoint.Value);
            }
            else if (newHealthManagers.Length > 0)
            {
                var boss = newHealthManagers[0];
                var groundPoint = HeroController.instance.FindGroundPoint(boss.transform.position);
                TeleportPlayerToCustomSpawn(groundPoint);
            }
            else
            {
                PopLogger.LogError("Could not find boss to teleport to, set custom spawn point");
            }
        }
        else
        {
            PopLogger.Log("skipping teleport");
        }

        foreach (var newHealthManager in newHealthManagers)
        {
            CurrentEncounter.ScaleHealth?.Invoke(newHealthManager);
            PopLogger.LogWarning($"Scaled HP for {newHealthManager}");
        }

        // Each transition whose name lacks "door" (case-sensitive) is deactivated and its collider
        // made solid, so the arena cannot be left through it. Doors are left unchanged.
        if (TransitionPoint.TransitionPoints != null)
        {
            foreach (var transition in TransitionPoint.TransitionPoints)
            {
                if (transition != null && !transition.name.Contains("door"))
                {
                    transition.activated = false;
                    if (transition.collider != null)
                    {
                        transition.collider.isTrigger = false;
                    }

                    PopLogger.Log($"patched transition: {transition}");
                }
            }
        }

        // Completing a normal encounter advances the rush through NextBoss.
        encounterHandler.OnEncounterCompleted += () =>
        {
            PopLogger.Log("calling current encounte exit....");
            NextBoss();
        };
        
        GameManager.instance.StartCoroutine(WaitAndCall(0.3f)); // HACK!! DO NOT REMOVE!!
    }

    /// <summary>
    /// Waits delay seconds, then forces the fade hook's call. Callers start it on the GameManager,
    /// so StopAllCoroutines on this controller does not cancel it.
    /// </summary>
    internal static System.Collections.IEnumerator WaitAndCall(float delay)
    {
        yield return new WaitForSeconds(delay);
        FadeSceneInHook.ForceCall();
    }

    // can't just use GameController.BeginSceneTransition, it gets messes up due to HeroController.UnlockPlayer not existing yet
    private void StartTransitionWithCallback(GameManager.SceneLoadInfo info, float delay = 0f,
        Action callback = null, bool doTransition=true, Func<bool> predicate = null)
    {
        if (doTransition)
        {
            StartCoroutine(DoTransition(info, delay));
        }

        // Checked on every scene entry. Only when the predicate passes (or there is none) does it
        // unsubscribe, run the callback and re-enable input that DoTransition switched off.
        void Once()
        {
            if (predicate != null && !predicate.Invoke())
            {
                PopLogger.Log("did not satisfy condition....");
                
                return;
            }
            GameManager.instance.OnFinishedEnteringScene -= Once;
            
            callback?.Invoke();
            HeroController.instance.acceptingInput = true;

        }

        // Overwritten by each call, so OnHornetDeath and Reset unsubscribe only the most recently
        // registered handler.
        _pendingEncounterLoad = Once;
        GameManager.instance.OnFinishedEnteringScene += Once;
    }
    
    // can't just use GameController.BeginSceneTransition, it gets messes up due to HeroController.UnlockPlayer not existing yet
    private void StartTransitionWithCoroutine(GameManager.SceneLoadInfo info, float delay = 0f,
        System.Collections.IEnumerator callback = null, Action beforeTransition=null)
    {
        StartCoroutine(DoTransition(info, delay, beforeTransition));
        
        // No predicate here, so the first scene entry after subscribing fires it. The callback
        // coroutine is started on the GameManager, not on this controller.
        void Once()
        {
            GameManager.instance.OnFinishedEnteringScene -= Once;

            if (callback != null)
            {
                GameManager.instance.StartCoroutine(callback);
            }
            
            HeroController.instance.acceptingInput = true;
        }

        GameManager.instance.OnFinishedEnteringScene += Once;
    }
    
    /// <summary>
    /// Waits delay, fades from the current colour to black over 1.5 seconds and waits those 1.5
    /// seconds. It then waits until no scene transition or load is in progress, locks input, runs
    /// beforeTransition and begins the load. For example, a delay of 2 means at least 3.5 seconds
    /// pass before the load starts.
    /// </summary>
    private System.Collections.IEnumerator DoTransition(GameManager.SceneLoadInfo info, float delay = 0f, Action beforeTransition = null)
    {
        yield return new WaitForSeconds(delay);
        ScreenFaderUtils.Fade(ScreenFaderUtils.GetColour(), Color.black, 1.5f);
        yield return new WaitForSeconds(1.5f);
        yield return new WaitUntil(() => !GameManager.instance.IsInSceneTransition && !GameManager.instance.IsLoadingSceneTransition);
        HeroController.instance.acceptingInput = false;
        beforeTransition?.Invoke();
        
        GameManager.instance.BeginSceneTransition(info);
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// With patch false, it only clears the sequence and unloads the fade hook; PlayerData, the
    /// OnDeath handler and the pending entry handler stay as they are. Removing a delegate that is
    /// not subscribed has no effect.
    /// </summary>
    public void Reset(bool patch = true)
    {
        _sequence = null;
        _isActive = false;
        FadeSceneInHook.Unload();
        
        if (patch)
        {
            RestorePlayerData();
            HeroController.instance.OnDeath -= OnHornetDeath;
            GameManager.instance.OnFinishedEnteringScene -= _pendingEncounterLoad;
        }
    }
}
