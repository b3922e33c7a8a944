/*
 * Stores a graph's settings as an entity whose values sit in the nested Data struct and are read
 * through getters over the inherited _data. Saving and deleting go through delegates that pass the
 * entity, and for saving its data, to the matching data manager method. Create looks ids up in
 * s_entities and adds an instance on a miss, so one id maps to one object. NEW_ENTITY_ID bypasses
 * that lookup and always yields a fresh, uncached instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Describes a graph.
    /// </summary>
    public class GraphEntity : Entity<GraphEntity, GraphEntity.Data>
    {
        /// <summary>
        /// The getter builds a new delegate on every read; the lambda only forwards the entity and
        /// its data to SaveGraph.
        /// </summary>
        protected override EntitySaveMethod<GraphEntity, GraphEntity.Data> SaveDelegate { get => new((dm, e, d) => dm.SaveGraph(e, d)); }
        protected override EntityDeleteMethod<GraphEntity> DeleteDelegate { get => new((dm, e) => dm.DeleteGraph(e)); }
        public string Name { get => _data.Name; }
        public GraphType Type { get => _data.Type; }
        public GraphInterval Interval { get => _data.Interval; }
        public DateTime? RangeEnd { get => _data.RangeEnd; }
        public double RangeLength { get => _data.RangeLength; }
        public string ConfigJson { get => _data.ConfigJson; }

        public struct Data
        {
            /// <summary>
            /// A new graph starts with an empty name, no range end, a range length of 30 and an
            /// empty JSON object as its config.
            /// </summary>
            public Data()
            {
                Name = "";
                Type = GraphType.PRICE;
                Interval = GraphInterval.MINUTE;
                RangeEnd = null;
                RangeLength = 30;
                ConfigJson = "{}";
            }
#pragma warning disable CS8618 // Pole, ktere nejsou nullable, musi pri deklaraci obsahovat non-null hodnotu.
            public string Name {get; set;}
            public GraphType Type {get; set;}
            public GraphInterval Interval {get; set;}
            public DateTime? RangeEnd {get; set;}
            public double RangeLength {get; set;}
            public string ConfigJson {get; set;}
#pragma warning restore CS8618
        }

        public sealed class Filters : Entity.Filters
        {
        }


        public enum OrderBy { NAME }

        /// <summary>
        /// Returns the stored name, which is an empty string for a graph built with default Data.
        /// </summary>
        public override string ToString() => Name;

        protected GraphEntity(EntityId id) : base(id) { }
        protected GraphEntity(GraphEntity entity) : base(entity) { }

        /// <summary>
        /// Retrieves entity corresponding to the id if one is held in memory, generates new one if not.
        /// </summary>
        /// <param name="id">Id of the entity to return.</param>
        public static new GraphEntity Create(EntityId id) {
            // Calling Create(5) twice returns the same object, because the first call stores it
            // under 5. Two calls with NEW_ENTITY_ID return two distinct objects that are never
            // stored.
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new GraphEntity(id));
        }

        /// <summary>
        /// Creates new empty entity.
        /// </summary>
        public static new GraphEntity CreateNew() {
            return new GraphEntity(NEW_ENTITY_ID);
        }
    }
}
