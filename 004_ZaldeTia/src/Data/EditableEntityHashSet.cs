/*
 * Wraps a HashSet of the base element type whose adding, union and comparison methods accept only
 * editable elements, while Contains, Remove and TryGetValue also take base-typed values. Since
 * every insertion path takes editable items, each stored element is cast back to the editable type
 * on enumeration, copying and TryGetValue. Set operations forward straight to the inner set and
 * use its default equality for the base type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ZaldeTia.Data;

/// <summary>
/// Mostly read-only hash set that only allows modification on elements of <typeparamref name="TEditable"/>.
/// 
/// Intended for transparently hiding immutable elements while reducing the need to distinguish
/// between mutable and immutable sets.
/// </summary>
/// <typeparam name="TEditable">The type of modifiable entries.</typeparam>
/// <typeparam name="TBase">The base type of all entries.</typeparam>
internal class EditableEntityHashSet<TEditable, TBase>
    : ISet<TEditable>
    where TEditable : class, TBase
    where TBase : class
{
    /// <summary>
    /// Holding elements as TBase lets the base-typed lookups and removals run without a cast.
    /// </summary>
    private readonly HashSet<TBase> _hashSet = new();

    public int Count => _hashSet.Count;
    bool ICollection<TEditable>.IsReadOnly => false;

    /// <summary>
    /// Returns false and leaves the set unchanged when an equal element is already present.
    /// </summary>
    public bool Add(TEditable item)
        => _hashSet.Add(item);

    public void Clear()
        => _hashSet.Clear();

    public bool Contains(TEditable item)
        => _hashSet.Contains(item);

    public bool Contains(TBase item)
        => _hashSet.Contains(item);

    public void CopyTo(TEditable[] array, int arrayIndex)
    {
        // arrayIndex may equal the array length only for an empty set; e.g. length 4, index 2 and
        // Count 3 leave room for 2, so it throws.
        if (arrayIndex < 0 || arrayIndex > array.Length)
            throw new ArgumentOutOfRangeException(nameof(arrayIndex));
        if ((array.Length - arrayIndex) < Count)
            throw new ArgumentException("Given array is too small.", nameof(array));

        // Copy the hash set to the array after arrayIndex managing type conversions
        var index = arrayIndex;
        foreach (var entry in _hashSet)
        {
            array[index] = (TEditable)entry;
            ++index;
        }
    }

    /// <summary>
    /// Elements of other that are not in the set are ignored.
    /// </summary>
    public void ExceptWith(IEnumerable<TEditable> other)
        => _hashSet.ExceptWith(other);

    public IEnumerator<TEditable> GetEnumerator()
    {
        foreach (var item in _hashSet)
            yield return (TEditable)item;
    }

    public void IntersectWith(IEnumerable<TEditable> other)
        => _hashSet.IntersectWith(other);

    public bool IsProperSubsetOf(IEnumerable<TEditable> other)
        => _hashSet.IsProperSubsetOf(other);

    public bool IsProperSupersetOf(IEnumerable<TEditable> other)
        => _hashSet.IsProperSupersetOf(other);

    public bool IsSubsetOf(IEnumerable<TEditable> other)
        => _hashSet.IsSubsetOf(other);

    public bool IsSupersetOf(IEnumerable<TEditable> other)
        => _hashSet.IsSupersetOf(other);

    public bool Overlaps(IEnumerable<TEditable> other)
        => _hashSet.Overlaps(other);

    public bool Remove(TEditable item)
        => _hashSet.Remove(item);

    public bool Remove(TBase item)
        => _hashSet.Remove(item);

    public bool SetEquals(IEnumerable<TEditable> other)
        => _hashSet.SetEquals(other);

    /// <summary>
    /// Adds items of other missing from the set and removes those present, so every element added
    /// here is still editable.
    /// </summary>
    public void SymmetricExceptWith(IEnumerable<TEditable> other)
        => _hashSet.SymmetricExceptWith(other);

    public void UnionWith(IEnumerable<TEditable> other)
        => _hashSet.UnionWith(other);

    /// <summary>
    /// The explicit ICollection form discards the bool telling whether the item was new.
    /// </summary>
    void ICollection<TEditable>.Add(TEditable item)
        => _hashSet.Add(item);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool TryGetValue(TBase equalValue, [MaybeNullWhen(false)] out TEditable actualValue)
    {
        // When no equal element is found, value is null and the cast below yields null, matching
        // the false result.
        var result = _hashSet.TryGetValue(equalValue, out var value);
        // For a found element the cast holds because only editable items are ever stored.
        actualValue = (TEditable)value!;
        return result;
    }
}
