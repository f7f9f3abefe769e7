/*
 * Window that uses one stored portal address both as the link target and as the visible text. Both
 * the hyperlink and a button hand that address to Process.Start, and another button just closes
 * the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для PortalWindow.xaml
	/// </summary>
	public partial class PortalWindow : Window
	{
		/// <summary>
		/// Single source for both the link target and the displayed text, so the two cannot differ.
		/// </summary>
		readonly string _siteUrl = "https://portal.example";

		#region Конструктор

		public PortalWindow()
		{
			InitializeComponent();
			PortalLink.NavigateUri = new Uri(_siteUrl);
			PortalLinkText.Text = _siteUrl;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}

		private void Button_Click_GoToPortal(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo(PortalLink.NavigateUri.AbsoluteUri));
			e.Handled = true;
		}

		#endregion
	}
}
