/*
 * Code-behind for a dialog that closes itself once its DataContext sends "CloseWindowBoundToMe"
 * through the default messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views
{
	public partial class ManageWorkersDialogWindow
	{
		public ManageWorkersDialogWindow()
		{
			InitializeComponent();
			Messenger.Default.Register<NotificationMessage>(this, nm =>
			{
				if (nm.Sender == DataContext && nm.Notification == "CloseWindowBoundToMe")
					Close();
			});
		}
	}
}
