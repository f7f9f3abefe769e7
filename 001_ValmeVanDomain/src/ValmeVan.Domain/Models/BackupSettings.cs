namespace ValmeVan.Domain.Models
{
    /// <summary>
    /// Расписание резервного копирования (настройка BackupScheduler в mgo_settings, в виде XML)
    /// </summary>
    public class BackupSettings
    {
        /// <summary>
        /// Автоматическое резервное копирование включено
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Сколько последних резервных копий хранить
        /// </summary>
        public int LastBackupsCount { get; set; }

        public bool IsMoOn { get; set; }
        public bool IsTuOn { get; set; }
        public bool IsWeOn { get; set; }
        public bool IsThOn { get; set; }
        public bool IsFrOn { get; set; }
        public bool IsSaOn { get; set; }
        public bool IsSuOn { get; set; }

        /// <summary>
        /// Час, в который делается резервная копия
        /// </summary>
        public int BackupHour { get; set; }
    }
}
