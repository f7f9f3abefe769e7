namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для TemplatesWindow.xaml
	/// </summary>
	public partial class TemplatesWindow
	{
		public TemplatesWindow()
		{
			InitializeComponent();
		}
	}
}
