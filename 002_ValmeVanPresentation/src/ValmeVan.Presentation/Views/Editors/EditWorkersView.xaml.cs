/*
 * Closes the workers editor window when the view model bound to it asks, via the default
 * messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views.Editors
{
    /// <summary>
    /// Interaction logic for EditWorkersView.xaml
    /// </summary>
    public partial class EditWorkersView : Window
    {
        public EditWorkersView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, nm =>
                {
                    // The check runs when a message arrives, so it uses whatever DataContext is
                    // set then, not at construction.
                    if (nm.Sender == DataContext && nm.Notification == "CloseWindowBoundToMe")
                    {
                        this.Close();
                    }
                });
        }
    }
}
