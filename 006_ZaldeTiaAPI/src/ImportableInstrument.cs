/*
 * Carries an instrument's short name, name and description as read-only values fixed by the
 * constructor, with no entity id attached.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.API
{
    /// <summary>
    /// Instrument retrieved from source of instrument data.
    /// </summary>
    public class ImportableInstrument
    {
        public string ShortName { get; }
        public string Name { get; }
        public string Description { get; }

        public ImportableInstrument( string shortName, string name, string description )
        {
            ShortName = shortName;
            Name = name;
            Description = description;
        }
    }
}
