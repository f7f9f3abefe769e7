/*
 * Lets the organizations editor's view model close this window by sending a notification on the
 * default messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views.Editors
{
    /// <summary>
    /// Interaction logic for EditOrganizationsView.xaml
    /// </summary>
    public partial class EditOrganizationsView
    {
        public EditOrganizationsView()
        {
            InitializeComponent();
            // Every open window receives each NotificationMessage, so the handler itself must
            // filter for messages aimed at this window.
            Messenger.Default.Register<NotificationMessage>(this, nm =>
                {
                    if (nm.Sender == DataContext && nm.Notification == "CloseWindowBoundToMe")
                    {
                        this.Close();
                    }
                });
        }
    }
}
