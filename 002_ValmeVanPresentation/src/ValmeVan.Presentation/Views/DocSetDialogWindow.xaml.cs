namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для DocSetDialogWindow.xaml
	/// </summary>
	public partial class DocSetDialogWindow
	{
		public DocSetDialogWindow()
		{
			InitializeComponent();
		}
	}
}
