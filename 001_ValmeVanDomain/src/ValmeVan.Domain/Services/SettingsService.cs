using System;
using System.Globalization;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Настройки программы в таблице mgo_settings
    /// </summary>
    public class SettingsService
    {
        public enum ProgramTypeEnum : byte
        {
            Bellator = 0,
            Chop = 1,
            Lc = 2,
            Dd = 3
        }

        private const string ProgramTypePropertyName = "ProgramType";
        private const string LastTaskRunDatetimePropertyName = "LastTaskRunDatetime";
        private const string IsNotificationsEnabledPropertyName = "IsNotificationsEnabled";
        private const string ChopAutoRefreshedLicensePropertyName = "ChopAutoRefreshedLicense_";

        private readonly ISettingsRepository _settingsRepository;

        public SettingsService(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        public string GetSetting(string propertyName)
        {
            return _settingsRepository.GetSettingBySettingType(propertyName);
        }

        public void SetSetting(string propertyName, string value)
        {
            _settingsRepository.SaveSetting(propertyName, value);
        }

        public ProgramTypeEnum ProgramType
        {
            get
            {
                byte value;
                return byte.TryParse(GetSetting(ProgramTypePropertyName), out value) ? (ProgramTypeEnum)value : ProgramTypeEnum.Bellator;
            }
            set { SetSetting(ProgramTypePropertyName, ((byte)value).ToString()); }
        }

        /// <summary>
        /// Время последнего запуска задач
        /// </summary>
        public DateTime LastTaskRunDatetime
        {
            get
            {
                DateTime value;
                return DateTime.TryParse(GetSetting(LastTaskRunDatetimePropertyName), CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                    ? value : DateTime.MinValue;
            }
            set { SetSetting(LastTaskRunDatetimePropertyName, value.ToString("s", CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// Отметка запуска задач: начало текущего дня, задачи выполняются не чаще раза в сутки
        /// </summary>
        public DateTime DefaultLastTaskRunDatetime
        {
            get { return DateTime.Today; }
        }

        public bool IsNotificationsEnabled()
        {
            return GetSetting(IsNotificationsEnabledPropertyName) != "0";
        }

        public void IsNotificationsEnabled(bool value)
        {
            SetSetting(IsNotificationsEnabledPropertyName, value ? "1" : "0");
        }

        public bool IsChopAutoRefreshedLicense(Guid uidUl)
        {
            return GetSetting(ChopAutoRefreshedLicensePropertyName + uidUl) == "1";
        }

        public void SetChopAutoRefreshedLicense(Guid uidUl)
        {
            SetSetting(ChopAutoRefreshedLicensePropertyName + uidUl, "1");
        }
    }
}
