/*
 * Dialog that closes itself when the view model bound as its DataContext sends
 * "CloseWindowBoundToMe" via the default MVVM Light messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для UpdateHistoryDialogWindow.xaml
	/// </summary>
	public partial class UpdateHistoryDialogWindow : Window
	{
		#region Конструктор

		public UpdateHistoryDialogWindow()
		{
			InitializeComponent();
			Messenger.Default.Register<NotificationMessage>(this, nm =>
			{
				// Messages from any other sender or with other text are ignored.
				if (nm.Sender == DataContext && nm.Notification == "CloseWindowBoundToMe")
				{
					Close();
				}
			});
		}

		#endregion
	}
}
