using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PantheonOfPharloom;

public static class GameObjectUtil
{
    /// <summary>
    /// An object by name or '/'-path from the root objects of the active scene, inactive ones
    /// included; null when there is none.
    /// </summary>
    public static GameObject FindGameObjectFromScene(string path)
    {
        var parts = path.Split('/', 2);
        var root = SceneManager.GetActiveScene().GetRootGameObjects().FirstOrDefault(x => x.name == parts[0]);
        if (root == null || parts.Length == 1)
            return root;

        var child = root.transform.Find(parts[1]);
        return child != null ? child.gameObject : null;
    }
}
