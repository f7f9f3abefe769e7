/*
 * Contract for results that carry a settable file name.
 */
namespace ValmeVan.Domain.Services
{
    public interface IResultWithFileName
    {
        string FileName { get; set; }
    }
}
