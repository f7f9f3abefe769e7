/*
 * Code-behind for a founders editor window that closes when the view model bound to it posts a
 * close notification.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views.Editors
{
    public partial class EditFoundersView : Window
    {
        public EditFoundersView()
        {
            InitializeComponent();
            // A close notification from any object other than the current DataContext is ignored.
            Messenger.Default.Register<NotificationMessage>(this, nm => {
                                                                            if (nm.Sender == DataContext) if (nm.Notification == "CloseWindowBoundToMe") Close();
                                                                        }
                );
        }
    }
}
