namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum TipDocType
    {
        UlProv = 23,
        PSO = 19
    }
}
