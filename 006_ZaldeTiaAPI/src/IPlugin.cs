/*
 * Base plugin contract, exposing an identifier and a display name.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.API
{
    public interface IPlugin
    {
        string Id { get; }
        string Name { get; }
    }
}
