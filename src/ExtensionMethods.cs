using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// In the global namespace, so its extension methods reach every file. Text comparisons are ordinal
/// and ignore case; a null string matches nothing but, in EqualsIgnoreCase, another null.
/// </summary>
internal static class ExtensionMethods
{
    internal static bool EqualsIgnoreCase(this string value, string other)
    {
        return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
    }

    internal static bool ContainsIgnoreCase(this string value, string part)
    {
        return value != null && part != null && value.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    internal static bool StartsWithIgnoreCase(this string value, string part)
    {
        return value != null && part != null && value.StartsWith(part, StringComparison.OrdinalIgnoreCase);
    }

    internal static bool EndsWithIgnoreCase(this string value, string part)
    {
        return value != null && part != null && value.EndsWith(part, StringComparison.OrdinalIgnoreCase);
    }

    internal static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
            collection.Add(item);
    }

    internal static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
    {
        set.UnionWith(items);
    }

    /// <summary>
    /// Adds the pair unless the key is already there; the first value of a key stays.
    /// </summary>
    internal static void AddSafe<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        if (!dictionary.ContainsKey(key))
            dictionary.Add(key, value);
    }

    /// <summary>
    /// Like ToDictionary, but a repeated key keeps the first item's value instead of throwing.
    /// </summary>
    internal static Dictionary<TKey, TValue> ToDictionarySafe<T, TKey, TValue>(this IEnumerable<T> source,
        Func<T, TKey> keySelector, Func<T, TValue> valueSelector, IEqualityComparer<TKey> comparer = null)
    {
        var dictionary = new Dictionary<TKey, TValue>(comparer);
        foreach (var item in source)
            dictionary.AddSafe(keySelector(item), valueSelector(item));
        return dictionary;
    }

    /// <summary>
    /// Called by name, not as an extension, so it never competes with Enumerable.ToHashSet.
    /// </summary>
    internal static HashSet<T> ToHashSet<T>(IEnumerable<T> source, IEqualityComparer<T> comparer)
    {
        return new HashSet<T>(source, comparer);
    }
}
