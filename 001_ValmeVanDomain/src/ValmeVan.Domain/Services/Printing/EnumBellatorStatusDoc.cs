namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Состояния документов (doc_status)
    /// </summary>
    public enum EnumBellatorStatusDoc
    {
        Closed = 36,
        Refused = 20
    }
}
