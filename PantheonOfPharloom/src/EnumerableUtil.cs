/*
 * Extension methods that build new sequences lazily, plus dictionary builders that accept
 * duplicate keys. RemoveFirst, Append and Insert are iterators, so they do no work until
 * enumerated and they re-read the source on each enumeration. ToDistinctDictionary reads the whole
 * source at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PantheonOfPharloom;

public static class EnumerableUtil
{
    /// <summary>
    /// Yields items until the first one that matches f, drops that one, then yields the rest
    /// without testing them. For example, [1,2,3,2] with x==2 gives [1,3,2]. If nothing matches,
    /// the output equals the input.
    /// </summary>
    public static IEnumerable<T> RemoveFirst<T>(this IEnumerable<T> source, Func<T, bool> f)
    {
        using (IEnumerator<T> enumerator = source.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                if (!f(enumerator.Current))
                {
                    yield return enumerator.Current;
                    continue;
                }

                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current;
                }

                yield break;
            }
        }
    }

    public static IEnumerable<T> Append<T>(this IEnumerable<T> source, T elem)
    {
        foreach (T item in source)
        {
            yield return item;
        }        
        
        yield return elem;
    }

    /// <summary>
    /// index counts positions in the output. With [a,b], index 0 gives elem,a,b and index 2 gives
    /// a,b,elem. A negative index, or one past the source length, never yields elem.
    /// </summary>
    public static IEnumerable<T> Insert<T>(this IEnumerable<T> source, int index, T elem)
    {
        var i = 0;
        foreach (T item in source)
        {
            if (i == index)
            {
                yield return elem;
            }
            yield return item;
            i++;
        }

        if (i == index)
        {
            yield return elem;
        }
    }
    
    public static Dictionary<TKey, TSource> ToDistinctDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
        // GroupBy keeps keys in order of first appearance, so the first item for each key wins.
        // This avoids the exception ToDictionary throws on duplicate keys. For example,
        // [("x",1),("x",2)] keyed on Item1 keeps ("x",1).
        return source.GroupBy(keySelector).Select(g => g.First())
            .ToDictionary(keySelector, x => x);
    }

    public static Dictionary<TKey, TSource> ToDistinctDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
    {
        // The same comparer is used for both grouping and the dictionary, so keys that count as
        // duplicates while grouping also collide in the dictionary.
        return source.GroupBy(keySelector, comparer).Select(g => g.First())
            .ToDictionary(keySelector, x => x, comparer);
    }
}
