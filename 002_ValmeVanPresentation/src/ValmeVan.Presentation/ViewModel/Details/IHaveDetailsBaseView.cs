/*
 * Implementers expose settable CenterContent and FocusedItem properties typed only as object.
 */
using GalaSoft.MvvmLight;

namespace ValmeVan.Presentation.ViewModel.Details
{
    public interface IHaveDetailsBaseView
    {
        object CenterContent
        { get; set; }
        object FocusedItem { get; set; }
    }
}
