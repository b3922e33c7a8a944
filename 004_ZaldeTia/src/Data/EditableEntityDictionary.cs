/*
 * Wraps a Dictionary keyed by the broad entity type so that entries can only be added or
 * overwritten through keys of the narrower editable type, while lookups, membership tests and
 * removals also accept base-typed keys. Because every insertion path takes an editable key, each
 * stored key can be cast back to the editable type when the pairs or the key view are enumerated
 * or copied. The nested key view shares the same underlying dictionary, so it follows later
 * changes but refuses to be modified itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using ZaldeTia.API.Entity;

namespace ZaldeTia.Data;

/// <summary>
/// Mostly read-only dictionary that requires keys to have a type that extends <typeparamref name="EntityType"/>
/// and can only be indexed by keys with a type that extends <typeparamref name="EditableEntityType"/>.
/// 
/// Intended to map entity objects to control values (<typeparamref name="TValue"/>)
/// while restricting forbiding creating new mappings that can't be modified.
/// </summary>
/// <typeparam name="EditableEntityType">The base type for indexing the dictionary.</typeparam>
/// <typeparam name="EntityType">The base type for all keys.</typeparam>
/// <typeparam name="TValue">The value describing an entity.</typeparam>
internal class EditableEntityDictionary<EditableEntityType, EntityType, TValue>
    : IDictionary<EditableEntityType, TValue>, IReadOnlyDictionary<EditableEntityType, TValue>
    where EditableEntityType : EntityType
    where EntityType : Entity
{
    /// <summary>
    /// Keys are held under the base type so base-typed lookups need no cast; writes still go only
    /// through editable-typed members.
    /// </summary>
    private readonly Dictionary<EntityType, TValue> _dictionary = new();

    private readonly KeyCollection _keys;

    public EditableEntityDictionary()
    {
        // The view is built once over this same dictionary instance, so Keys returns one live
        // object rather than a snapshot.
        _keys = new KeyCollection(_dictionary);
    }

    /// <summary>
    /// The setter overwrites an existing entry, unlike Add, which throws for a duplicate key; the
    /// getter throws KeyNotFoundException for a missing key.
    /// </summary>
    public TValue this[EditableEntityType key]
        { get => _dictionary[key]; set => _dictionary[key] = value; }

    /// <summary>
    /// Read-only overload so a base-typed key can be looked up; an editable-typed argument picks
    /// the more specific indexer above, which reads the same entry.
    /// </summary>
    public TValue this[EntityType key]
        => _dictionary[key];

    public ICollection<EditableEntityType> Keys => _keys;

    public ICollection<TValue> Values => _dictionary.Values;

    public int Count => _dictionary.Count;

    bool ICollection<KeyValuePair<EditableEntityType, TValue>>.IsReadOnly => false;

    IEnumerable<EditableEntityType> IReadOnlyDictionary<EditableEntityType, TValue>.Keys => Keys;
    IEnumerable<TValue> IReadOnlyDictionary<EditableEntityType, TValue>.Values => Values;

    public void Add(EditableEntityType key, TValue value)
        => _dictionary.Add(key, value);

    /// <summary>
    /// The pair is rebuilt with the base key type so the inner dictionary's own pair-add can be
    /// used; a duplicate key throws as in Add.
    /// </summary>
    void ICollection<KeyValuePair<EditableEntityType, TValue>>.Add(KeyValuePair<EditableEntityType, TValue> item)
        => ((ICollection<KeyValuePair<EntityType, TValue>>)_dictionary).Add(
            new KeyValuePair<EntityType, TValue>(item.Key, item.Value));

    public void Clear()
        => _dictionary.Clear();

    /// <summary>
    /// Matches only when the key is present and its stored value equals the given one under the
    /// default equality for TValue.
    /// </summary>
    bool ICollection<KeyValuePair<EditableEntityType, TValue>>.Contains(KeyValuePair<EditableEntityType, TValue> item)
        => ((ICollection<KeyValuePair<EntityType, TValue>>)_dictionary).Contains(
            new KeyValuePair<EntityType, TValue>(item.Key, item.Value));

    public bool ContainsKey(EditableEntityType key)
        => _dictionary.ContainsKey(key);

    public bool ContainsKey(EntityType key)
        => _dictionary.ContainsKey(key);

    void ICollection<KeyValuePair<EditableEntityType, TValue>>.CopyTo(KeyValuePair<EditableEntityType, TValue>[] array, int arrayIndex)
    {
        // arrayIndex may equal the array length, which passes only when Count is zero; e.g. length
        // 5, index 3 and Count 3 leave room for 2, so it throws.
        if (arrayIndex < 0 || arrayIndex > array.Length)
            throw new ArgumentOutOfRangeException(nameof(arrayIndex));
        if ((array.Length - arrayIndex) < Count)
            throw new ArgumentException("Given array is too small.", nameof(array));

        // Copy the dictionary to the array after arrayIndex managing type conversions
        var index = arrayIndex;
        foreach (var entry in _dictionary)
        {
            // The cast holds because every key was inserted through an editable-typed member.
            array[index] = new KeyValuePair<EditableEntityType, TValue>((EditableEntityType)entry.Key, entry.Value);
            ++index;
        }
    }

    /// <summary>
    /// Pairs are produced lazily per step, so changing the dictionary while enumerating makes the
    /// inner enumerator throw.
    /// </summary>
    public IEnumerator<KeyValuePair<EditableEntityType, TValue>> GetEnumerator()
    {
        foreach (var pair in _dictionary)
            yield return new KeyValuePair<EditableEntityType, TValue>((EditableEntityType)pair.Key, pair.Value);
    }

    public bool Remove(EditableEntityType key)
        => _dictionary.Remove(key);

    public bool Remove(EntityType key)
        => _dictionary.Remove(key);

    /// <summary>
    /// Removes only when both key and value match, so a key mapped to a different value is kept and
    /// false is returned.
    /// </summary>
    bool ICollection<KeyValuePair<EditableEntityType, TValue>>.Remove(KeyValuePair<EditableEntityType, TValue> item)
        => ((ICollection<KeyValuePair<EntityType, TValue>>)_dictionary).Remove(
            new KeyValuePair<EntityType, TValue>(item.Key, item.Value));

    public bool TryGetValue(EditableEntityType key, [MaybeNullWhen(false)] out TValue value)
        => _dictionary.TryGetValue(key, out value);

    public bool TryGetValue(EntityType key, [MaybeNullWhen(false)] out TValue value)
        => _dictionary.TryGetValue(key, out value);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Mostly read-only key view of an <see cref="EditableEntityDictionary{EditableEntityType, EntityType, TValue}"/>
    /// </summary>
    private class KeyCollection : ICollection<EditableEntityType>
    {
        /// <summary>
        /// The owning dictionary's instance, not a copy, so Count and membership follow its
        /// changes.
        /// </summary>
        private readonly Dictionary<EntityType, TValue> _dictionary;
         
        public KeyCollection(Dictionary<EntityType, TValue> dictionary)
            => _dictionary = dictionary;

        public int Count => _dictionary.Keys.Count;
        bool ICollection<EditableEntityType>.IsReadOnly => true;

        /// <summary>
        /// Keys can only enter or leave through the owning dictionary, so every mutator here
        /// throws.
        /// </summary>
        public void Add(EditableEntityType item)
            => throw new NotSupportedException();

        public void Clear()
            => throw new NotSupportedException();
        public bool Contains(EditableEntityType item)
            => _dictionary.ContainsKey(item);

        public void CopyTo(EditableEntityType[] array, int arrayIndex)
        {
            if (arrayIndex < 0 || arrayIndex > array.Length)
                throw new ArgumentOutOfRangeException(nameof(arrayIndex));
            if ((array.Length - arrayIndex) < Count)
                throw new ArgumentException("Given array is too small.", nameof(array));

            // Copy the keys to the array after arrayIndex managing type conversions
            var i = 0;
            foreach (var key in _dictionary.Keys)
            {
                // Writes start at arrayIndex from a zero-based counter, giving the same layout as
                // the outer CopyTo.
                array[i + arrayIndex] = (EditableEntityType)key;
                ++i;
            }
        }

        public IEnumerator<EditableEntityType> GetEnumerator()
        {
            foreach (var key in _dictionary.Keys)
                yield return (EditableEntityType)key;
        }

        public bool Remove(EditableEntityType item)
            => throw new NotSupportedException();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
