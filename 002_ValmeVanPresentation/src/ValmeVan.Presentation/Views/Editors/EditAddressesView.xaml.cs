/*
 * Code-behind for an editor window that closes itself when its own view model sends a close
 * notification. Once the window is loaded, it runs the start-tracking command on an
 * EditAddressesViewModel data context.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using ValmeVan.Presentation.ViewModel.Editors;

namespace ValmeVan.Presentation.Views.Editors
{
    public partial class EditAddressesView : Window
    {
        public EditAddressesView()
        {
            InitializeComponent();
            // DataContext is read when each message arrives, and the sender is compared to it by
            // reference, so close notifications sent by other windows' view models are ignored.
            Messenger.Default.Register<NotificationMessage>(this, nm => { 
                                                                            if (nm.Sender == DataContext) 
                                                                                if (nm.Notification == "CloseWindowBoundToMe") Close(); }
                                                                        );
            this.Loaded += new System.Windows.RoutedEventHandler(EditAddressesView_Loaded);
        }
        void EditAddressesView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The command runs from Loaded, after the bound view model is in place; a null
            // DataContext or one of another type skips it.
            var vm = DataContext as EditAddressesViewModel;
            if (vm != null)
            {
                vm.StartTrackingFullAddress.Execute(null);
            }
        }
    }
}
