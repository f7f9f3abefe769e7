/*
 * Shows an error message and exposes, through MustClose, how the window was dismissed; a third
 * button opens the log path.
 */
using System.Windows;
using System.Windows.Controls;
using ValmeVan.Domain.Models.Otchetnost;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ErrorWindow.xaml
	/// </summary>
	public partial class ErrorWindow
	{
		private readonly string _message;
		private readonly string _logPath;

		public bool MustClose { get; set; }

		public ErrorWindow(string message, string logPath)
		{
			_message = message;
			_logPath = logPath;
			InitializeComponent();
			// Starts as true, so closing from the title bar or any route other than Button_Click
			// leaves it true.
			MustClose = true;
			MainMessage.Text = message;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			MustClose = false;
			Close();
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			MustClose = true;
			Close();
		}

		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start(_logPath);
		}
	}
}
