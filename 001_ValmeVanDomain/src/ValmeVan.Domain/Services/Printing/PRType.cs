namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Состояние записи (pr_status)
    /// </summary>
    public enum PRType
    {
        prPrimary = 1
    }
}
