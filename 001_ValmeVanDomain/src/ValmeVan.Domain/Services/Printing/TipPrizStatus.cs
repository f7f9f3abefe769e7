namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Состояние записи (pr_status)
    /// </summary>
    public enum TipPrizStatus
    {
        Active = 1
    }
}
