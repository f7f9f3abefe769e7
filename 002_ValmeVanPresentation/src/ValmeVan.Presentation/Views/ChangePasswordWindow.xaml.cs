using System.Windows;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Логика взаимодействия для ChangePasswordWindow.xaml
	/// </summary>
	public partial class ChangePasswordWindow
	{
		public ChangePasswordWindow()
		{
			InitializeComponent();
		}

		// PasswordBox не привязывается: пароль передаётся в ChangePasswordViewModel (Password, ConfirmPassword)
		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			((dynamic)DataContext).Password = PasswordBox.Password;
		}

		private void ConfirmPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			((dynamic)DataContext).ConfirmPassword = ConfirmPasswordBox.Password;
		}
	}
}
