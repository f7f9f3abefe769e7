using System.Windows;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для EditClientWindow.xaml
	/// </summary>
	public partial class EditClientWindow : Window
	{
		public EditClientWindow()
		{
			InitializeComponent();
		}
	}
}
