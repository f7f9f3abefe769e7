namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum TipDoc
    {
        tdProverka_Vidacha_Razreshenie = 23,
        Postan = 302,
        DVU = 47,
        DVUOsv = 48,
        DVI = 49
    }

    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum tipDoc
    {
        лицензия = 8,
        скзх = 18,
        ДоговорОО = 21,
        НаделениеСЗ = 69
    }
}
