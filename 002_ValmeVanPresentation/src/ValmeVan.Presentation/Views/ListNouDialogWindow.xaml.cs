using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ListNouDialogWindow.xaml
	/// </summary>
	public partial class ListNouDialogWindow
	{
		public ListNouDialogWindow()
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
	}
}
