namespace ValmeVan.Domain.BL.Enums
{
    /// <summary>
    /// Состояние записи (pr_status)
    /// </summary>
    public enum ESostUl
    {
        /// <summary>
        /// Действует
        /// </summary>
        Dejstv = 1,
        /// <summary>
        /// Архив
        /// </summary>
        Archive = 3
    }
}
