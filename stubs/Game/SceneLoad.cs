// Stand-in for the game's record of a scene load: what was loaded and by which gate.
public class SceneLoad
{
    public SceneLoad(GameManager.SceneLoadInfo sceneLoadInfo)
    {
        SceneLoadInfo = sceneLoadInfo;
    }

    public GameManager.SceneLoadInfo SceneLoadInfo { get; }
}
