namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы лицензий
    /// </summary>
    public enum LicType
    {
        База = 1
    }
}
