/*
 * Base types for persistent entities: an id where -1 marks an unsaved instance, reference
 * equality, and a generic layer holding the field struct, a per-type cache of saved instances, and
 * save and delete through an editable data manager. UpdateOriginal saves an edited copy's data
 * into the original, which, if new, then takes the returned id and enters the cache.
 */
using System.Collections.Generic;

namespace ZaldeTia.API.Entity
{
    public abstract class Entity
    {
        public abstract class Filters
        {
            public EntityId? Id { get; set; } = default;
        }
        public abstract void Delete( IDataManager dataManager );

        private EntityId _id;

        public static readonly EntityId NEW_ENTITY_ID = -1;
        public virtual EntityId Id {
            get => _id;
            protected set {
                // Example: 0 and 7 pass, -1 passes as the new marker, -2 throws.
                if( value < 0 && value != NEW_ENTITY_ID )
                    throw new System.InvalidOperationException( "Id must not be negative except " + NEW_ENTITY_ID.ToString() );
                _id = value;
            }
        }

        public bool IsNew => _id == NEW_ENTITY_ID;

        protected Entity(EntityId id) {
            Id = id;
        }

        public override bool Equals( object obj ) => base.Equals(obj);
        public override int GetHashCode( ) => base.GetHashCode( );
        /// <summary>
        /// object.Equals returns true for two nulls and false when only one is null, before any
        /// Equals override runs.
        /// </summary>
        public static bool operator ==( Entity lhs, Entity rhs ) => object.Equals( lhs, rhs );
        public static bool operator !=( Entity lhs, Entity rhs ) => !( lhs == rhs );
    }

    public abstract class Entity<T, Data> : Entity where T : Entity<T, Data> where Data : struct {
        internal Data EntityData {
            get => _data;
            set => _data = value;
        }

        protected abstract EntitySaveMethod<T, Data> SaveDelegate { get; }
        protected abstract EntityDeleteMethod<T> DeleteDelegate { get; }

        protected Data _data = new Data();

        protected Entity(EntityId id) : base(id) {
        }

        protected Entity(Entity<T, Data> entity) : base(entity.Id) {
            _data = entity._data;
        }

        void Update( IDataManager dataManager, T modifiedEntity ) {
            var editableDm = dataManager as IEditableDataManager ?? throw new System.ArgumentException( "Data manager has to implement IEditableDataManager interface" );
            if( modifiedEntity.Id != Id )
                throw new System.InvalidOperationException( "Ids does not match" );

            // Saving comes before _data is replaced, so a throwing save leaves this entity
            // unchanged; the returned id matters only when this entity was new.
            EntityId newEntityId = SaveDelegate.Invoke( editableDm, (T)this, modifiedEntity._data );
            _data = modifiedEntity._data;
            if( IsNew ) {
                Id = newEntityId;
                // Dictionary.Add throws if that id is already cached.
                s_entities.Add( newEntityId, (T)this );
            }
        }

        protected void UpdateOriginal( IDataManager dataManager, T originalEntity ) {
            // Update demands matching ids, so this copy must carry the original's id.
            originalEntity.Update( dataManager, (T)this );
            if( IsNew ) {
                Id = originalEntity.Id;
            }
        }

        public override void Delete( IDataManager dataManager ) {
            var editableDm = dataManager as IEditableDataManager ?? throw new System.ArgumentException( "Data manager has to implement IEditableDataManager interface" );
            // Without an IEditableDataManager the cast above throws even for a new entity; a new
            // one is then left untouched since nothing was stored.
            if( IsNew ) {
                // Entity hasn't been stored into repository
            }
            else {
                DeleteDelegate.Invoke( editableDm, (T)this );
                s_entities.Remove( Id );
            }
        }

        internal void RevertEntityCreation() {
            s_entities.Remove( Id );
            Id = Entity.NEW_ENTITY_ID;
        }
        internal void RestoreEntity() {
            if( IsNew ) {
                return;
            }
            else {
                s_entities.Add( Id, (T)this );
            }
        }

        public override bool Equals( object obj ) {
            if( obj is System.IEquatable<T> && this is not System.IEquatable<T> )
                return object.Equals( obj, this );

            // obj is typed object here, so the user-defined == does not apply and this is a
            // reference comparison.
            return obj == this;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public T CopyAsNew() {
            // MemberwiseClone is shallow: the Data struct is copied, but reference-typed members
            // inside it stay shared; the copy is not in s_entities.
            var copy = (T)MemberwiseClone();
            copy.Id = NEW_ENTITY_ID;
            return copy;
        }

        /// <summary>
        /// Static in a generic class, so each entity type T has its own dictionary.
        /// </summary>
        protected static readonly Dictionary<EntityId, T> s_entities = new();
    }
}
