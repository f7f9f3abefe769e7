/*
 * Closes this divisions editor window when its own view model sends a close notification through
 * the shared MVVM Light messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views.Editors
{
    /// <summary>
    /// Interaction logic for EditBellatorDivisionsView.xaml
    /// </summary>
    public partial class EditBellatorDivisionsView : Window
    {
        public EditBellatorDivisionsView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, nm =>
                {
                    // Sender is compared by reference to DataContext, so other windows' view
                    // models or any other notification text leave this window open.
                    if (nm.Sender == DataContext && nm.Notification == "CloseWindowBoundToMe")
                    {
                        this.Close();
                    }
                });
        }
    }
}
