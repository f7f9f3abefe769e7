namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Настройки документов (tip)
    /// </summary>
    public enum TypeDocumentSet
    {
        Postindex = 1,
        PlaceSetTip1 = 2,
        PlaceSetTip2 = 3,
        PlaceSetTip3 = 4,
        OsnovanieRazmeshenia = 5,
        InfoRequestAbout = 6
    }
}
