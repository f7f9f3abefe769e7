namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Виды документов (tipdoc)
    /// </summary>
    public enum TypeDocs
    {
        АнкетаФЛ = 5,
        ДокументРаспорядительныйОтветственногоЗаПеревозку = 17,
        Заявлениещ = 7
    }
}
