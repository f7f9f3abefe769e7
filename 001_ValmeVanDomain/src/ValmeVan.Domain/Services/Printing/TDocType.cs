namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum TDocType
    {
        dt143Protocol = 14
    }
}
