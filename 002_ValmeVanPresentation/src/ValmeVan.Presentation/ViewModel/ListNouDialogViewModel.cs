/*
 * Dialog view model with a single close command. CloseCommand sends a "CloseWindowBoundToMe"
 * notification, with this view model as sender, through the default messenger, for whichever
 * receiver closes the bound window.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight.Command;
    using System.Windows;
    using GalaSoft.MvvmLight.Messaging;
    using ValmeVan.Domain.Services;
    using ValmeVan.Presentation.Services;
    using ValmeVan.Domain.Entities;

    public class ListNouDialogViewModel : ScalableViewModel {
        public RelayCommand CloseCommand { get; private set; }
        public ListNouDialogViewModel() {
            CloseCommand = new RelayCommand(() => {
                Messenger.Default.Send(new NotificationMessage(this, "CloseWindowBoundToMe"));
            });
        }
    }
}
