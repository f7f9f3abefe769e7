namespace ValmeVan.Presentation.ViewModel
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Threading;
    using ValmeVan.Domain.Facade;
    using ValmeVan.Domain.Helpers;
    using ValmeVan.Domain.Repository;
    using ValmeVan.Domain.Services;
    using ValmeVan.Domain.Services.DbUpdates;
    using ValmeVan.Presentation.Infrastructure;
    using ValmeVan.Presentation.Services;
    using ValmeVan.Presentation.Views;

    /// <summary>
    /// Вход в программу: обновление БД, проверка пользователя, проверка версии сервиса, открытие главного окна
    /// </summary>
    public class LoginViewModel : ScalableViewModel
    {
        private readonly WorkersFacade _workersFacade;
        private readonly IUvdRepository _uvdRepository;

        public const string LoginPropertyName = "Login";
        private string _login;

        public string Login
        {
            get { return _login; }
            set
            {
                if (_login == value)
                    return;
                _login = value;
                RaisePropertyChanged(LoginPropertyName);
            }
        }

        public const string ErrorMessagePropertyName = "ErrorMessage";
        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(ErrorMessagePropertyName);
            }
        }

        public const string IsBusyPropertyName = "IsBusy";
        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(IsBusyPropertyName);
            }
        }

        /// <summary>
        /// Вход; параметр - PasswordBox окна входа
        /// </summary>
        public RelayCommand<object> LoginCommand { get; private set; }

        public LoginViewModel(WorkersFacade workersFacade, IUvdRepository uvdRepository)
        {
            _workersFacade = workersFacade;
            _uvdRepository = uvdRepository;

            try
            {
                Login = ConfigHelper.GetLastLogin(DatabaseHelper.GetDatabaseServerAddress(), DatabaseHelper.GetDatabaseServerPort());
            }
            catch (Exception)
            {
                // последнего входа ещё не было
            }

            LoginCommand = new RelayCommand<object>(p =>
            {
                var passwordBox = p as PasswordBox;
                var password = passwordBox != null ? passwordBox.Password : p as string;
                IsBusy = true;
                var loginWindow = Application.Current.MainWindow as LoginWindow;
                new Thread(() => LoginAsync(password, loginWindow)) { IsBackground = true }.Start();
            }, p => !IsBusy && !string.IsNullOrWhiteSpace(Login));
        }

        private void LoginAsync(string password, LoginWindow loginWindow)
        {
            try
            {
                // обновления БД показываем в окне обновлений
                if (loginWindow != null)
                {
                    DbUpdatesService.Updating += loginWindow.ShowUpdatesWindow;
                    DbUpdatesService.Updated += loginWindow.CloseUpdatesWindow;
                }
                string updateErrors;
                try
                {
                    updateErrors = DbUpdatesService.ApplyUpdates();
                }
                finally
                {
                    if (loginWindow != null)
                    {
                        DbUpdatesService.Updating -= loginWindow.ShowUpdatesWindow;
                        DbUpdatesService.Updated -= loginWindow.CloseUpdatesWindow;
                    }
                }
                if (!string.IsNullOrEmpty(updateErrors))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => App.CurrentApp.WndManager.ShowErrorMessage("Ошибка(и) применения обновлений к базе данных: " + updateErrors));
                    return;
                }

                if (!Authenticate(password))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => App.CurrentApp.WndManager.ShowWarningMessage(ErrorMessage));
                    return;
                }

                var versionMessage = new CheckProgramAndLicenseServiceVersionService().Check();

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (!string.IsNullOrEmpty(versionMessage))
                        App.CurrentApp.WndManager.ShowWarningMessage(versionMessage);
                    App.CurrentApp.WndManager.ShowMainWindowAfterLogin();
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString(), "");
                DispatcherHelper.CheckBeginInvokeOnUI(() => App.CurrentApp.WndManager.ShowErrorMessage("Ошибка входа: " + ex.Message));
            }
            finally
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => IsBusy = false);
            }
        }

        /// <summary>
        /// Проверить логин и пароль; при успехе заполнить контекст программы
        /// </summary>
        /// <returns>true - вход выполнен</returns>
        public bool Authenticate(string password)
        {
            ErrorMessage = null;
            var user = _workersFacade.LoginUser(Login, password);
            if (user == null)
            {
                ErrorMessage = "Неверное имя пользователя или пароль";
                return false;
            }

            ProgramContext.CurrentUser = user;
            ProgramContext.ProgramType = user.ProgramType;
            ProgramContext.CurrentUvd = _uvdRepository.Entities.FirstOrDefault(u => u.UidUvd == user.UidUvd);

            // отпечаток сервера от службы лицензий (как AboutViewModel); служба недоступна - отпечаток остаётся пустым
            try
            {
                var fingerprintGuid = Guid.NewGuid();
                KeyAlg.SetFingerPrint(LicenseService.GetServerFingerprint(fingerprintGuid) + fingerprintGuid);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString(), "");
            }

            try
            {
                ConfigHelper.SaveLastLogin(Login, DatabaseHelper.GetDatabaseServerAddress(), DatabaseHelper.GetDatabaseServerPort());
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString(), "");
            }
            return true;
        }
    }
}
