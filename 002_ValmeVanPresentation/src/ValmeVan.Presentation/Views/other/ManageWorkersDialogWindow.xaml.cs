using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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

		// выделенные строки передаются в SelectionChangedCommand списка работников (Tag таблицы)
		private void WorkersGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var grid = (DataGrid)sender;
			var command = grid.Tag as ICommand;
			if (command != null)
				command.Execute(grid.SelectedItems);
		}
	}
}
