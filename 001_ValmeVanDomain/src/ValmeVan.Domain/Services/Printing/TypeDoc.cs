namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum TypeDoc
    {
        DocOrgOtv = 10
    }
}
