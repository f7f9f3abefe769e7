/*
 * Shows a six-character service password kept in the settings store and lets the user replace it
 * with a new random one. The constant ServicePasswordPropertyName doubles as the settings key, so
 * renaming it changes which stored setting is read and written. Init runs from the constructor and
 * creates and stores a password when none exists yet.
 */
using System;
using GalaSoft.MvvmLight.Command;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Misc;
using ValmeVan.Domain.Other;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.ViewModel.Other
{
    public class ServicePasswordViewModel : ScalableViewModel
    {
        #region Fields
        private readonly SettingsService _settingsService;
        private ISettingsRepository _settingsRepository;
        #endregion

        #region Properties
        /// <summary>
        /// The <see cref="ServicePassword" /> property's name.
        /// </summary>
        public const string ServicePasswordPropertyName = "ServicePassword";

        private string _servicePassword = "";

        /// <summary>
        /// Sets and gets the ServicePassword property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string ServicePassword
        {
            get
            {
                return _servicePassword;
            }

            set
            {
                if (_servicePassword == value)
                {
                    return;
                }

                _servicePassword = value;
                RaisePropertyChanged(ServicePasswordPropertyName);
            }
        }
        #endregion

        #region Команды

        /// <summary>
        /// Closes whichever dialog the application's window manager reports as currently active.
        /// </summary>
        public RelayCommand CloseCommand { get; private set; }

        public RelayCommand UpdateServicePasswordCommand { get; private set; }
        #endregion

        #region Конструкторы
        public ServicePasswordViewModel(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
            _settingsService = new SettingsService(_settingsRepository);

            // Команда закрытия окна
            CloseCommand = new RelayCommand(() =>
            {
                ((App)System.Windows.Application.Current).WndManager.CloseCurrentActiveDialog();
            });

            // The new password is stored before the property changes, so when SetSetting returns
            // normally the displayed value matches what was saved.
            UpdateServicePasswordCommand = new RelayCommand(() =>
                {
                    string servicePwd = RandomString.GetRandomString(6);
                    _settingsService.SetSetting(ServicePasswordPropertyName, servicePwd);
                    ServicePassword = servicePwd;
                });

            Init();
        }
        #endregion

        #region Методы
        /// <summary>
        /// A null, empty or whitespace-only stored value counts as no password. In that case a
        /// fresh six-character password is generated and saved before it is shown.
        /// </summary>
        public void Init()
        {
            string servicePwd = _settingsRepository.GetSettingBySettingType(ServicePasswordPropertyName);
            if (String.IsNullOrWhiteSpace(servicePwd))
            {
                servicePwd = RandomString.GetRandomString(6);
                _settingsService.SetSetting(ServicePasswordPropertyName, servicePwd);
            }
            ServicePassword = servicePwd;
        }
        #endregion
    }
}
