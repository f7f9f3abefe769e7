namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы шаблонов (tipshablon) с особой обработкой в клиенте
    /// </summary>
    public enum TemplateTypes
    {
        /// <summary>
        /// Документ Word
        /// </summary>
        Word = 1,
        /// <summary>
        /// Документ RTF
        /// </summary>
        RTF = 2,
        /// <summary>
        /// Отчет по документам (сокращенный)
        /// </summary>
        ExcelAldazaReportDocSokr = 51,
        /// <summary>
        /// Отчет по документам (полный)
        /// </summary>
        ExcelAldazaReportDocFull = 52,
        /// <summary>
        /// Отчет по документам (РС)
        /// </summary>
        ExcelAldazaReportDocRS = 53,
        /// <summary>
        /// Отчет ЧОД по документам (сокращенный)
        /// </summary>
        ExcelChodReportDocSokr = 54,
        /// <summary>
        /// Отчет ЧОД по документам (полный)
        /// </summary>
        ExcelChodReportDocFull = 55
    }
}
