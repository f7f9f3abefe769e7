namespace ValmeVan.Domain.Services.Notifications
{
    /// <summary>
    /// Статусы ЮЛ (pr_status) для удаления архивных записей
    /// </summary>
    public static class statusLic5y
    {
        /// <summary>
        /// Архив
        /// </summary>
        public const short Archive = 3;
    }
}
