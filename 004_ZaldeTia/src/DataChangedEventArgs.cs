/*
 * Collects changed entities, grouped first by the generic type argument they were added under and
 * then by kind of change, so handlers of a data-change event can ask which entity types were
 * touched and fetch those entities. The nested sets are created on first use, so a type shows up
 * as changed only after something was recorded for it.
 */
using ZaldeTia.API.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeTia
{
    public class DataChangedEventArgs
    {
        /// <summary>
        /// Keyed by typeof(T) at add time, not by the entity's runtime type, so an entity added
        /// under a base type is found only when queried with that same base type.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<DataChangeType, HashSet<Entity>>> _changedEntities = new();

        private HashSet<Entity> GetCollectionForEntityAndChangeType<T>(DataChangeType changeType)
        {
            if (!_changedEntities.TryGetValue(typeof(T), out Dictionary<DataChangeType, HashSet<Entity>>? typeTable))
            {
                typeTable = new Dictionary<DataChangeType, HashSet<Entity>>();
                _changedEntities[typeof(T)] = typeTable;
            }

            if (!typeTable.TryGetValue(changeType, out HashSet<Entity>? typeChangeTable))
            {
                typeChangeTable = new HashSet<Entity>();
                typeTable[changeType] = typeChangeTable;
            }

            return typeChangeTable;
        }

        public void AddChangedEntity<T>(T entity, DataChangeType changeType) where T : Entity
        {
            GetCollectionForEntityAndChangeType<T>(changeType)
                .Add(entity);
        }

        public void AddChangedEntities<T>(IEnumerable<T> entities, DataChangeType changeType) where T : Entity
        {
            // Returning early keeps an empty batch from creating the nested sets, which would
            // otherwise make IsEntityTypeChanged report the type as changed with nothing in it.
            if (!entities.Any())
            {
                return;
            }

            HashSet<Entity> typeChangeTable = GetCollectionForEntityAndChangeType<T>(changeType);

            foreach (T entity in entities)
            {
                typeChangeTable.Add(entity);
            }
        }

        public bool IsEntityTypeChanged<T>()
        {
            return IsEntityTypeChanged(typeof(T));
        }

        public bool IsEntityTypeChanged(Type type)
        {
            return _changedEntities.ContainsKey(type);
        }

        public IEnumerable<T> GetChangedEntities<T>() where T : Entity
        {
            // Results come as additions, then modifications, then removals; an entity recorded
            // under several change types appears once for each.
            return GetChangedEntities<T>(DataChangeType.ADDITION)
                .Concat(GetChangedEntities<T>(DataChangeType.MODIFICATION))
                .Concat(GetChangedEntities<T>(DataChangeType.REMOVAL));
        }

        public IEnumerable<T> GetChangedEntities<T>(DataChangeType changeType) where T : Entity
        {
            // A missing type or change type yields an empty sequence rather than null; the Cast
            // succeeds because only entities added under T are stored under typeof(T).
            return _changedEntities
                .GetValueOrDefault(typeof(T))?
                .GetValueOrDefault(changeType)?
                .Cast<T>() ?? Array.Empty<T>();
        }
    }
}
