/*
 * Password prompt that compares the typed password with the string given to the constructor and
 * reports the match through Result and DialogResult.
 */
using System;
using System.Windows;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для PassWindow.xaml
	/// </summary>
	public partial class PassWindow : Window
	{
		public bool Result { get; private set; }

		private readonly String _pass;

		#region Конструктор

		public PassWindow(String pass)
		{
			this._pass = pass;
			InitializeComponent();
			PassBox.Focus();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			String val = PassBox.Password;
			Result = val == _pass;
			DialogResult = Result;
			Close();
		}

		#endregion

		/// <summary>
		/// Closing here leaves Result false and DialogResult unset, which ShowDialog reports as
		/// false.
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
