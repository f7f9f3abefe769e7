namespace ValmeVan.Domain.Entities.Enumerations
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public static class DocTypeAlias
    {
        public const short Passport = 1;
    }
}
