namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Номера словарей (mgo_slov.nomsl)
    /// </summary>
    public enum Slovsp
    {
        dolgfit = 7016
    }
}
