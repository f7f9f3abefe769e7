namespace ValmeVan.Domain.Models
{
    public enum DownloadResult
    {
        Donwloaded,
        Error,
        CancelledByUser
    }
}

namespace ValmeVan.Domain.Models.Enums
{
    public enum ProgramTypes : byte
    {
        Bellator = 0,
        Chop = 1,
        /// <summary>
        /// при обновлении приложения "Лицензии" запускаем это
        /// </summary>
        Licenses = 2,
        /// <summary>
        /// при обновлении приложения "Управление-Участковый" запускаем это
        /// </summary>
        PoliceDepartment = 3
    }
}
