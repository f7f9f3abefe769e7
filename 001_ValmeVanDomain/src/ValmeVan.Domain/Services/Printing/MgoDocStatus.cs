namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Состояния документов (doc_status)
    /// </summary>
    public enum MgoDocStatus
    {
        Исполнено = 1,
        Отказано = 20
    }
}
