/*
 * View model for a dialog whose only command closes it. CloseCommand broadcasts a
 * "CloseWindowBoundToMe" notification with this instance as sender through the default messenger.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight.Command;
    using System.Windows;
    using GalaSoft.MvvmLight.Messaging;
    using ValmeVan.Domain.Services;

    public class DeleteHistoryDialogViewModel : ScalableViewModel {
        public RelayCommand CloseCommand { get; private set; }
        public DeleteHistoryDialogViewModel() {
            CloseCommand = new RelayCommand(() => {
                Messenger.Default.Send(new NotificationMessage(this, "CloseWindowBoundToMe"));
            });
        }
    }
}
