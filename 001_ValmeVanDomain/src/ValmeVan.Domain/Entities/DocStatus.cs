namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Статус документа (doc_status)
    /// </summary>
    public enum DocStatus
    {
        /// <summary>
        /// Подписан (действует)
        /// </summary>
        Signed = 1,
        /// <summary>
        /// Приостановлен (лицензия действует, приостановлена)
        /// </summary>
        Действует_приостановлена = 2,
        /// <summary>
        /// Аннулирован
        /// </summary>
        Действует_аннулирована = 3,
        /// <summary>
        /// Отказано
        /// </summary>
        Refused = 20,
        /// <summary>
        /// Прекращен
        /// </summary>
        Terminated = 36,
        Действует_прекращена = 36
    }
}
