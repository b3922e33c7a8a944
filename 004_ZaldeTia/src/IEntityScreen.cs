/*
 * Screens that display an entity and hold a link to the screen shown before them.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia
{
    public interface IEntityScreen : IScreen
    {
        public IScreen PreviousScreen { get; set; }
    }

    public interface IEntityScreen<T> : IEntityScreen where T : Entity
    {
        T DisplayedEntity { get; }
    }
}
