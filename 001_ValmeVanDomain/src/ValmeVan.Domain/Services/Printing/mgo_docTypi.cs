namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum mgo_docTypi
    {
        choplic = 8,
        lprzvmax = 10,
        lmendoctemp = 40,
        lprups40temps = 55,
        lprzddtemps = 217
    }
}
