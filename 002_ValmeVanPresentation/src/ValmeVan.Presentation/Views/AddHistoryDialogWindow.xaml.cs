/*
 * Dialog that closes itself when its own view model broadcasts "CloseWindowBoundToMe" on the
 * default MVVM Light messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для AddHistoryDialogWindow.xaml
	/// </summary>
	public partial class AddHistoryDialogWindow : Window
	{
		#region Конструктор

		public AddHistoryDialogWindow()
		{
			InitializeComponent();
			Messenger.Default.Register<NotificationMessage>(this, nm =>
			{
				// Checking Sender against DataContext stops other dialogs from closing on the same
				// broadcast.
				if (nm.Sender == DataContext && nm.Notification == "CloseWindowBoundToMe")
				{
					Close();
				}
			});
		}

		#endregion
	}
}
