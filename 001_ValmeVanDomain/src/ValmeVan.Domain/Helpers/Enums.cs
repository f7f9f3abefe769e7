/*
 * Ordinal image compression and saturation levels; zero is not a member of either.
 */
namespace ValmeVan.Domain.Helpers
{
    public enum ImageCompressionLevel
    {
        Low = 1,
        Medium = 2,
        Max = 3
    }

    public enum ImageSaturatedLevel
    {
        Hight = 1,
        Medium = 2,
        Low = 3
    }
}
