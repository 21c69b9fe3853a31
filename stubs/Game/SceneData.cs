// Stand-in for the game's saved state of scene objects: per scene, values by object name.
using System.Collections.Generic;

public class SceneData
{
    public static SceneData instance { get; set; } = new();

    public PersistentItemDataCollection<bool> persistentBools = new();
    public PersistentItemDataCollection<int> persistentInts = new();
}

public class PersistentItemDataCollection<T>
{
    public Dictionary<string, Dictionary<string, PersistentItemData<T>>> scenes = new();
}

public class PersistentItemData<T>
{
    public T Value;
}
