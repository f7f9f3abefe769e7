namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для NotificationsWindow.xaml
	/// </summary>
	public partial class NotificationsWindow
	{
		public NotificationsWindow()
		{
			InitializeComponent();
		}
	}
}
