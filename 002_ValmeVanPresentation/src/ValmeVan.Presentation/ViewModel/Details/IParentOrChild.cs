/*
 * Implementers carry an IsParentView flag plus untyped ParentVm and ChildVm references.
 */
namespace ValmeVan.Presentation.ViewModel.Details
{
    public interface IParentOrChild
    {
        bool IsParentView { get; set; }
        object ParentVm { get; set; }
        object ChildVm { get; set; }
    }
}
