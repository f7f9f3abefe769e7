/*
 * Code-behind for a documents editor window that subscribes to the default messenger and closes on
 * a close notification. Only a notification sent by its bound view model closes it.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views.Editors
{
    public partial class EditDocumentsView : Window
    {
        public EditDocumentsView()
        {
            InitializeComponent();
            // The registration uses this window as recipient, so DataContext is evaluated each
            // time a message arrives. A later change of DataContext therefore changes which sender
            // can close the window.
            Messenger.Default.Register<NotificationMessage>(this, nm =>
                                                                { if(nm.Sender == DataContext) 
                                                                    if (nm.Notification == "CloseWindowBoundToMe") 
                                                                        Close(); 
                                                                }
                                                                );
        }
    }
}
