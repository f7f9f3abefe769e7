namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Источник данных шаблона печатного документа
    /// </summary>
    public interface ITemplateDataSource
    {
    }
}
