namespace ValmeVan.Presentation
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight.Threading;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Helpers;
    using ValmeVan.Domain.Services;
    using ValmeVan.Presentation.Infrastructure;
    using ValmeVan.Presentation.Views;

    /// <summary>
    /// Приложение: менеджер окон, текущие организация и подразделение, выбранные записи, окно входа при старте
    /// </summary>
    public partial class App : Application
    {
        public static App CurrentApp
        {
            get { return (App)Current; }
        }

        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        public WindowsManager WndManager { get; private set; }

        /// <summary>
        /// Текущая организация (общая с контекстом программы)
        /// </summary>
        public mgo_ul CurrentOrganization
        {
            get { return ProgramContext.CurrentOrganization; }
            set { ProgramContext.CurrentOrganization = value; }
        }

        /// <summary>
        /// Текущее подразделение ЛРР (общее с контекстом программы)
        /// </summary>
        public mgo_uvd CurrentUvd
        {
            get { return ProgramContext.CurrentUvd; }
            set { ProgramContext.CurrentUvd = value; }
        }

        public bool IsAppInShuttingDownProcess { get; set; }

        public List<mgo_ohrobj> SelectedSecuredObjects { get; set; }

        public List<mgo_ohrobj_other> SelectedSecuredObjectsOther { get; set; }

        public List<mgo_clients> SelectedClients { get; set; }

        public mgo_kxo CurrentWeaponRoom { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherHelper.Initialize();
            ValmeVan.Domain.Services.FileExchangeServices.ExchangeMappingConfig.Configure();

            // службы (WcfLicenseService, ExchangeService, FileService) работают на сервере БД
            DatabaseHelper.DbAddress = DatabaseHelper.GetDatabaseServerAddress();
            DatabaseHelper.DbPort = DatabaseHelper.GetDatabaseServerPort();

            WndManager = new WindowsManager();
            DispatcherUnhandledException += App_DispatcherUnhandledException;

            var loginWindow = new LoginWindow();
            MainWindow = loginWindow;
            loginWindow.Show();
        }

        /// <summary>
        /// Заголовок главного окна: программа, версия, пользователь и текущая организация (mgo_ul) или подразделение (mgo_uvd)
        /// </summary>
        public void RefreshMainWindowTitle(string entityName)
        {
            if (MainWindow == null)
                return;

            var title = "Беллатор " + ProgramContext.ProgramTypeName + " " + AssemblyHelper.GetProgramVersion();
            if (ProgramContext.CurrentUser != null)
                title += " - " + ProgramContext.CurrentUser.GetFamIO();

            if (entityName == typeof(mgo_ul).Name && CurrentOrganization != null)
                title += " - " + CurrentOrganization.NameKratOrFull;
            else if (entityName == typeof(mgo_uvd).Name && CurrentUvd != null)
                title += " - " + CurrentUvd.name_uvd;

            // SetCurrentValue не снимает привязку Title к MainViewModel.MainTitle (ход операций через SetMainTitle)
            MainWindow.SetCurrentValue(Window.TitleProperty, title);
        }

        /// <summary>
        /// Необработанная ошибка: в журнал и в окно ошибки; "Продолжить" оставляет программу работать
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.WriteLog(e.Exception.ToString(), "Error");
            e.Handled = WndManager.ShowErrorDialog(e.Exception.Message, PathHelper.GetLogsDir());
        }
    }
}
