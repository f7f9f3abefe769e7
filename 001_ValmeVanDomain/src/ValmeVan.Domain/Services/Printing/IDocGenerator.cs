namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Генератор печатного документа по шаблону
    /// </summary>
    public interface IDocGenerator
    {
    }
}
