namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для HintDialogWindow.xaml
	/// </summary>
	public partial class HintDialogWindow
	{
		public HintDialogWindow()
		{
			InitializeComponent();
		}
	}
}
