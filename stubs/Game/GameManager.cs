// Stand-in for the game's manager of scenes, saves and respawns.
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance { get; private set; }

    public PlayerData playerData => PlayerData.instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static GameManager UnsafeInstance => instance;

    public GlobalEnums.GameState GameState { get; set; } = GlobalEnums.GameState.PLAYING;

    public string sceneName => SceneManager.GetActiveScene().name;

    public SceneLoad LastSceneLoad { get; private set; }

    /// <summary>The hero goes through a gate: the scene it leads to loads.</summary>
    public void BeginSceneTransition(SceneLoadInfo info)
    {
        LastSceneLoad = new SceneLoad(info);
        SceneManager.LoadScene(info.SceneName);
    }

    /// <summary>Makes the current map zone the respawn's; no map zones here.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCurrentMapZoneAsRespawn()
    {
    }

    /// <summary>The temporary respawn when one is set, else the bench's.</summary>
    public void GetRespawnInfo(out string scene, out string marker)
    {
        var temporary = !string.IsNullOrEmpty(playerData.tempRespawnScene);
        scene = temporary ? playerData.tempRespawnScene : playerData.respawnScene;
        marker = temporary ? playerData.tempRespawnMarker : playerData.respawnMarkerName;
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
    }

    public class SceneLoadInfo
    {
        public string SceneName;
        public string EntryGateName;
    }
}
