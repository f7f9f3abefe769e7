/*
 * Backup settings dialog that closes on its view model's "CloseWindowBoundToMe" message, but
 * vetoes any close, including that one, while the BackupSetupDialogViewModel reports it cannot
 * close.
 */
using System;
using System.Windows;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для BackupSetupDialogWindow.xaml
	/// </summary>
	public partial class BackupSetupDialogWindow : Window
	{
		#region Конструктор

		public BackupSetupDialogWindow()
		{
			InitializeComponent();
			Messenger.Default.Register<NotificationMessage>(this, nm =>
			{
				if (nm.Sender == DataContext && nm.Notification == "CloseWindowBoundToMe")
				{
					Close();
				}
			});
		}

		private void Window_Closing(Object sender, CancelEventArgs e)
		{
			// With any other DataContext type, or none, closing is never blocked.
			var model = DataContext as ViewModel.Other.BackupSetupDialogViewModel;
			if(model != null)
			{
				e.Cancel = false == model.CanClose;
			}
		}

		#endregion
	}
}
