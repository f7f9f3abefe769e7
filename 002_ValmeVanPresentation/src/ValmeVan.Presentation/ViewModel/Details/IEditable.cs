/*
 * Implementers expose ItemEditCommand, a settable MVVM Light relay command taking mouse-button
 * event arguments.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;

namespace ValmeVan.Presentation.ViewModel.Details
{
    public interface IEditable
    {
        RelayCommand<MouseButtonEventArgs> ItemEditCommand { get; set; }
    }
}
