// Stand-in for the game's manager of scenes, saves and respawns.
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using GlobalEnums;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance { get; private set; }

    public static GameManager UnsafeInstance => instance;

    public PlayerData playerData => PlayerData.instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public enum SceneLoadVisualizations
    {
        Default,
        Dream
    }

    public class SceneLoadInfo
    {
        public string SceneName;
        public string EntryGateName;
        public SceneLoadVisualizations Visualization;
        public bool PreventCameraFadeOut;
        public bool AlwaysUnloadUnusedAssets;
    }

    public event Action OnFinishedEnteringScene;

    public InputHandler inputHandler = new();

    public CameraController cameraCtrl;

    public GameState GameState { get; set; } = GameState.PLAYING;

    public string sceneName => SceneManager.GetActiveScene().name;

    public SceneLoad LastSceneLoad { get; private set; }

    public bool isPaused;

    public bool RespawningHero;

    public int savesWritten;

    public bool hasFinishedEnteringScene { get; private set; } = true;

    public bool IsInSceneTransition { get; private set; }

    public bool IsLoadingSceneTransition { get; private set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveGame(int saveSlot, Action<bool> ogCallback, bool withAutoSave = false, AutoSaveName autoSaveName = AutoSaveName.NONE)
    {
        savesWritten++;
        ogCallback?.Invoke(true);
    }

    /// <summary>The game is ready to put the hero in the level, the first one of a game or a later one.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReadyForRespawn(bool isFirstLevelForPlayer)
    {
        RespawningHero = true;
    }

    /// <summary>The temporary respawn point when one is set, else the bench's.</summary>
    public void GetRespawnInfo(out string scene, out string marker)
    {
        var temp = !string.IsNullOrEmpty(playerData.tempRespawnScene);
        scene = temp ? playerData.tempRespawnScene : playerData.respawnScene;
        marker = temp ? playerData.tempRespawnMarker : playerData.respawnMarkerName;
    }

    /// <summary>Makes the current map zone the respawn's; no map zones here.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCurrentMapZoneAsRespawn()
    {
    }

    /// <summary>After a death: the hero comes back at the respawn marker (a temporary one is used once),
    /// entering the respawn scene by it.</summary>
    public IEnumerator RespawnPlayer()
    {
        GetRespawnInfo(out var scene, out var marker);
        playerData.tempRespawnScene = playerData.tempRespawnMarker = null;
        LastSceneLoad = new SceneLoad(new SceneLoadInfo { SceneName = scene, EntryGateName = marker });
        if (scene != sceneName)
        {
            SceneManager.LoadScene(scene);
            yield return null;
        }
        var hero = HeroController.instance;
        yield return hero.Respawn(GameObject.Find(marker).transform);
        hero.FinishedEnteringScene(true, false);
        OnFinishedEnteringScene?.Invoke();
    }

    public void SetTimeScale(float newTimeScale) => Time.timeScale = newTimeScale;

    public void SetIsInventoryOpen(bool value) => playerData.isInventoryOpen = value;

    /// <summary>Fades the screen in from the black of a transition.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FadeSceneIn() => ScreenFaderUtils.Fade(ScreenFaderUtils.GetColour(), new Color(0f, 0f, 0f, 0f), 0.5f);

    /// <summary>Loads the scene, puts the hero at the entry gate (respawning: at the respawn marker of that
    /// name), fades in, and the hero and the listeners are told it has entered.</summary>
    public void BeginSceneTransition(SceneLoadInfo info)
    {
        LastSceneLoad = new SceneLoad(info);
        StartCoroutine(TransitionScene(info));
    }

    private IEnumerator TransitionScene(SceneLoadInfo info)
    {
        IsInSceneTransition = IsLoadingSceneTransition = true;
        hasFinishedEnteringScene = false;
        yield return SceneManager.LoadSceneAsync(info.SceneName);
        IsLoadingSceneTransition = false;
        var gate = TransitionPoint.TransitionPoints.FirstOrDefault(x => x.name == info.EntryGateName);
        if (gate != null && HeroController.instance != null)
            HeroController.instance.transform.position = gate.transform.position;
        if (RespawningHero)
        {
            RespawningHero = false;
            yield return HeroController.instance.Respawn(GameObject.Find(info.EntryGateName).transform);
        }
        IsInSceneTransition = false;
        hasFinishedEnteringScene = true;
        FadeSceneIn();
        if (HeroController.instance != null) HeroController.instance.FinishedEnteringScene(true, false);
        OnFinishedEnteringScene?.Invoke();
    }
}
