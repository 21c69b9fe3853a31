using System.Collections.Generic;
using System.Linq;

namespace PantheonOfPharloom;

/// <summary>
/// One shared LIFO stack per type argument. Values come back in reverse order of caching.
/// </summary>
public static class CacheStack<T>{
    private static Stack<T> _cache = new Stack<T>();

    /// <summary>
    /// Each value is pushed in turn, so the last argument is the first one returned by Get.
    /// </summary>
    public static void Cache(params T[] vals){
        foreach(T val in vals){
            _cache.Push(val);
        }
    }

    /// <summary>
    /// This can be null
    /// </summary>
    public static T Get(){
        if(_cache.Count == 0){
            PopLogger.Log("could not restore from cache");
            return default(T);
        }
        return _cache.Pop();
    }
}

public static class CacheUtils{
    private static Stack<Dictionary<string, bool>> BoolStack = new Stack<Dictionary<string, bool>>();

    /// <summary>
    /// Call this to cache the value of a player data bool before you change it so that it can be restored by calling Pop
    /// </summary>
    public static void CachePlayerDataBools(params string[] bools){
        // Pushes one snapshot per call. Each Restore pops the latest snapshot, so nested cache and
        // restore pairs unwind in order.
        BoolStack.Push(bools.ToDictionary(x => x, x => PlayerData.instance.GetBool(x)));
    }

    /// <summary>
    /// Restore the values that were cached last time with CachePlayerDataBools
    /// </summary>
    public static void Restore(){
        // Restoring with nothing cached does nothing.
        if(BoolStack.Count == 0){
            return;
        }

        foreach(var kv in BoolStack.Pop()){
            PlayerData.instance.SetBool(kv.Key, kv.Value);
        }
    }
}
