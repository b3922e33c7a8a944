/*
 * Entity kinds, listed by downloader plugins in SupportedEntityTypes.
 */
namespace ZaldeTia.API.Entity
{
    public enum EntityType
    {
        INSTRUMENT,
        CURRENCY,
        PORTFOLIO,
        POSITION,
    }
}
