namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ListNouInternetWindow.xaml
	/// </summary>
	public partial class ListNouInternetWindow
	{
		public ListNouInternetWindow()
		{
			InitializeComponent();
		}
	}
}
