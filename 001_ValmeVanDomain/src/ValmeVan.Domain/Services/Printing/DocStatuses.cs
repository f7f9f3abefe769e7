namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Состояния документов (doc_status)
    /// </summary>
    public enum DocStatuses
    {
        Utverjden = 1
    }
}
