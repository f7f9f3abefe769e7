namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum ValmeVanDocTypes
    {
        Z1 = 5,
        Z2 = 7,
        Postanovlenie_Kli = 302,
        Postanovlenie_UL = 303
    }
}
