namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ListKliScansWindow.xaml
	/// </summary>
	public partial class ListKliScansWindow
	{
		public ListKliScansWindow()
		{
			InitializeComponent();
		}
	}
}
