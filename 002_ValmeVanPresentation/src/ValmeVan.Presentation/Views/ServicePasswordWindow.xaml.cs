namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ServicePasswordWindow.xaml
	/// </summary>
	public partial class ServicePasswordWindow
	{
		public ServicePasswordWindow()
		{
			InitializeComponent();
		}
	}
}
