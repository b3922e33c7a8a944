/*
 * Builds an instrument importer from the global configuration.
 */
namespace ZaldeTia.API
{
    public interface IInstrumentImporterProvider
    {
        IInstrumentImporter GetInstrumentImporter(IConfig globalConfig);
    }
}
