namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ChopBookingInfoWindow.xaml
	/// </summary>
	public partial class ChopBookingInfoWindow
	{
		public ChopBookingInfoWindow()
		{
			InitializeComponent();
		}
	}
}
