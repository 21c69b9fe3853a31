/*
 * Extension that resolves each scene path to a GameObject and yields its component of type T,
 * silently skipping any path that finds no object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PantheonOfPharloom;

public static class StringUtils
{
    public static IEnumerable<T> GetComponentFromPaths<T>(this IEnumerable<string> paths)
    {
        foreach (var path in paths)
        {
            var element = GameObjectUtil.FindGameObjectFromScene(path);
            if (element != null)
            {
                yield return element.GetComponent<T>();
            }
        }
    }
}
