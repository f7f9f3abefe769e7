namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для DirectionForSaleDialogWindow.xaml
	/// </summary>
	public partial class DirectionForSaleDialogWindow
	{
		public DirectionForSaleDialogWindow()
		{
			InitializeComponent();
		}
	}
}
