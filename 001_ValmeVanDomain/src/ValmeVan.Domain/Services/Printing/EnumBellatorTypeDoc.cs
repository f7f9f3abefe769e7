namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum EnumBellatorTypeDoc
    {
        Dopusk = 10
    }
}
