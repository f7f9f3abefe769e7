namespace ValmeVan.Domain.Entities.Enumerations
{
    /// <summary>
    /// Состояния документов (doc_status)
    /// </summary>
    public static class DocStatus
    {
        public const short DocumentDataRelevant = 1;
    }
}
