namespace ValmeVan.Domain.Models.General
{
    using System.Collections.Generic;

    /// <summary>
    /// Строка таблицы печатной формы: метка - значение
    /// </summary>
    public class PrintDataRow : Dictionary<string, object>
    {
    }
}
