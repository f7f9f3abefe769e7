namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Номера словарей (mgo_slov.nomsl)
    /// </summary>
    public enum NomslType
    {
        UlDolg = 7016,
        UlPoResult = 7033
    }
}
