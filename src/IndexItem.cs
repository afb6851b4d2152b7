/*
 * Index records that sort ascending by their short Index: a class, and a struct that also holds a
 * stream offset.
 */
using System;

// ReSharper disable once CheckNamespace
internal class IndexBase : IComparable<IndexBase>
{
    internal short Index;

    public int CompareTo(IndexBase other)
    {
        // Both shorts widen to int before subtracting, so this cannot overflow; for example, 3 - 5
        // gives -2, which sorts this item first.
        return Index - other.Index;
    }
}

internal struct IndexItem : IComparable<IndexItem>
{
    /// <summary>
    ///     Stream Offset.
    /// </summary>
    internal int IndexPointer
    {
        readonly get => pi;
        set => pi = value;
    }

    internal short Index;
    private int pi;

    public int CompareTo(IndexItem other)
    {
        return Index - other.Index;
    }
}
