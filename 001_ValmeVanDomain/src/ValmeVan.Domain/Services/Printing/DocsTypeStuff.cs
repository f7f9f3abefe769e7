namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы организаций (tiporg)
    /// </summary>
    public enum DocsTypeStuff
    {
        Detective = 2,
        Secure = 107
    }
}
