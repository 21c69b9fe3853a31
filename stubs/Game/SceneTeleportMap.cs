// Stand-in for the game's map of scenes and the respawn points each one has.
using System.Collections.Generic;

public class SceneTeleportMap
{
    private static readonly Dictionary<string, SceneInfo> Map = new();

    public static Dictionary<string, SceneInfo> GetTeleportMap() => Map;

    public static void AddRespawnPoint(string sceneName, string respawnPoint)
    {
        if (!Map.TryGetValue(sceneName, out var info))
            Map[sceneName] = info = new SceneInfo();
        info.RespawnPoints.Add(respawnPoint);
    }

    public class SceneInfo
    {
        public List<string> RespawnPoints = new();
    }
}
