/*
 * Represents one series inside a graph as an entity whose values live in the nested Data struct
 * and are exposed through read-only getters. A series points to its graph and also to another
 * entity through an EntityType and EntityId pair. Save and delete are routed through delegates to
 * SaveGraphSeries and DeleteGraphSeries. Create reuses a cached instance per id, while
 * NEW_ENTITY_ID always produces a new, uncached one. Filters can narrow loading by graph id,
 * entity type or entity id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Describes a single series of data within a given graph.
    /// </summary>
    public class GraphSeriesEntity : Entity<GraphSeriesEntity, GraphSeriesEntity.Data>
    {
        protected override EntitySaveMethod<GraphSeriesEntity, GraphSeriesEntity.Data> SaveDelegate { get => new((dm, e, d) => dm.SaveGraphSeries(e, d)); }
        protected override EntityDeleteMethod<GraphSeriesEntity> DeleteDelegate { get => new((dm, e) => dm.DeleteGraphSeries(e)); }


#pragma warning disable CS8618 // Pole, ktere nejsou nullable, musi pri deklaraci obsahovat non-null hodnotu.
        public GraphEntity Graph { get => _data.Graph; }
        public GraphSeriesType Type { get => _data.Type; }
        public EntityType EntityType { get => _data.EntityType; }
        public EntityId EntityId { get => _data.EntityId; }
        public string ConfigJson { get => _data.ConfigJson; }
        public int Number { get => _data.Number; }

        public enum OrderBy { NUMBER }
#pragma warning restore CS8618

#pragma warning disable CS8601 // Possible null reference assignment. Pri prirazeni null se zkontroluje lazy inicializace entity
        public struct Data
        { 
            public Data()
            {
                _graph = null;
                Type = GraphSeriesType.LINE;
                EntityType = EntityType.INSTRUMENT;
                // EntityId starts at NEW_ENTITY_ID, the same value Create treats as an unsaved
                // entity rather than a cache key.
                EntityId = NEW_ENTITY_ID;
                ConfigJson = "{}";
                Number = 0;
            }

            private GraphEntity _graph;
            /// <summary>
            /// The first read while no graph is set creates an unsaved GraphEntity and keeps it, so
            /// later reads return that same object. Setting null brings the lazy creation back.
            /// </summary>
            public GraphEntity Graph { get => _graph ?? (_graph = GraphEntity.CreateNew()); set => _graph = value; }
            public GraphSeriesType Type { get; set; }
            public EntityType EntityType { get; set; }
            public EntityId EntityId { get; set; }
            public string ConfigJson { get; set; }
            public int Number { get; set; }
        }
#pragma warning restore CS8601

        /// <summary>
        /// Adds optional graph, entity type and entity id criteria to the base filters. Each one
        /// starts as null.
        /// </summary>
        public sealed class Filters : Entity.Filters
        {
            [AllowNull()]
            public EntityId? GraphId { get; set; } = null;
            [AllowNull()]
            public EntityType? EntityType { get; set; } = null;
            [AllowNull()]
            public EntityId? EntityId { get; set; } = null;
        }

        protected GraphSeriesEntity(EntityId id) : base(id) { }
        protected GraphSeriesEntity(GraphSeriesEntity entity) : base(entity) { }

        /// <summary>
        /// Retrieves entity corresponding to the id if one is held in memory, generates new one if not.
        /// </summary>
        /// <param name="id">Id of the entity to return.</param>
        public static new GraphSeriesEntity Create(EntityId id) {
            // An id other than NEW_ENTITY_ID is added to s_entities on its first request, and
            // later requests get that same instance.
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new GraphSeriesEntity(id));
        }

        /// <summary>
        /// Creates new empty entity.
        /// </summary>
        public static new GraphSeriesEntity CreateNew() {
            return new GraphSeriesEntity(NEW_ENTITY_ID);
        }

    }
}
