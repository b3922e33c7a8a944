/*
 * Wraps a long id; the two implicit conversions let -1 literals and comparisons such as id ==
 * NEW_ENTITY_ID work on plain long values.
 */
namespace ZaldeTia.API.Entity
{
    public struct EntityId {
        public long Id;
        public static implicit operator long( EntityId entityId ) {
            return entityId.Id;
        }
        public static implicit operator EntityId( long id ) {
            return new EntityId{ Id = id };
        }
        public override string ToString() {
            return Id.ToString();
        }
    }
}
