/*
 * Declares a read-only Guid CurrentKey that implementers expose to callers.
 */
namespace ValmeVan.Presentation.ViewModel.Details
{
    public interface IDetailsWithKey
    {
        System.Guid CurrentKey { get; }
    }
}
