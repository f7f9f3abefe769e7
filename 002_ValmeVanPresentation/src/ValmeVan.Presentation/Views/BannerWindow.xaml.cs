namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для BannerWindow.xaml
	/// </summary>
	public partial class BannerWindow
	{
		public BannerWindow()
		{
			InitializeComponent();
		}
	}
}
