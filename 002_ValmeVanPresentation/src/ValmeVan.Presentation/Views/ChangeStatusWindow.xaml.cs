namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ChangeStatusWindow.xaml
	/// </summary>
	public partial class ChangeStatusWindow
	{
		public ChangeStatusWindow()
		{
			InitializeComponent();
		}
	}
}
