namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Номера словарей (mgo_slov.nomsl)
    /// </summary>
    public enum NomSprav
    {
        s7016_DolgKli = 7016,
        s7047_vid_uslug = 7047
    }
}
