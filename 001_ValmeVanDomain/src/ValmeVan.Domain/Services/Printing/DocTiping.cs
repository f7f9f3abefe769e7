namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum DocTiping
    {
        Paport = 1,
        Svidet = 68,
        PolisNOU = 69,
        DopAkt = 35
    }
}
