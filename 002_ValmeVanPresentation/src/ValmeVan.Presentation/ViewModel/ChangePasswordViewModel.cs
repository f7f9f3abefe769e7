/*
 * Backs a password-change dialog with two bound password fields. ConfirmCommand is enabled only
 * when both fields are non-empty and equal. It then passes UserForPassword and the new password to
 * WorkersFacade.ChangeUserPassword and closes the active dialog.
 */
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using System.Windows;

namespace ValmeVan.Presentation.ViewModel
{
    public class ChangePasswordViewModel:ScalableViewModel
    {
        private WorkersFacade _facade;

        /// <summary>
        /// The caller must set this before confirming; the constructor never assigns it.
        /// </summary>
        public mgo_workers UserForPassword { get; set; }

        public const string PasswordPropertyName = "Password";

        private string _password = "";

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password == value)
                    return;
                _password = value;
                RaisePropertyChanged(PasswordPropertyName);
            }
        }

        public const string ConfirmPasswordPropertyName = "ConfirmPassword";

        private string _confirmPassword = "";

        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                if (_confirmPassword == value)
                    return;
                _confirmPassword = value;
                RaisePropertyChanged(ConfirmPasswordPropertyName);
            }
        }

        public RelayCommand ConfirmCommand { get; private set; }

        public ChangePasswordViewModel(WorkersFacade facade)
        {
            _facade = facade;
            
            // Equality uses ordinal string comparison. "abc" with "abc" enables the command, "abc"
            // with "Abc" does not, and two empty fields do not.
            ConfirmCommand = new RelayCommand(() =>
                                                  {
                                                        _facade.ChangeUserPassword(UserForPassword, Password);
                                                        ((App) Application.Current).WndManager.CloseCurrentActiveDialog();
                                                  }, () => (!string.IsNullOrEmpty(Password) &&
                                                            !string.IsNullOrEmpty(ConfirmPassword) && 
                                                            Password == ConfirmPassword));

            RefreshScaleFactor();
        }
    }
}
