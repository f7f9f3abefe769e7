/*
 * Builds one printable form as RTF bytes. The data source turns the given Guid into common values
 * and table rows, which fill the #key# markers of a Word template opened by name.
 */
using System;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using Syncfusion.DocIO;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
    /// <summary>
    /// Генерирующий класс формы 138
    /// </summary>
    public class T138Generator: IDocGenerator
    {
        /// <summary>
        /// Источник данных
        /// </summary>
        private readonly T138DataSource _dataSource;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="dataSource">Источник данных</param>
        public T138Generator(T138DataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public FileData Generate(Guid uidoc, string template)
        {
            var fileData = new FileData {FileName = template};
            var printData = _dataSource.GetTempladeData(uidoc);
            var document = new DocumentsCreator().GetDocument(template);
            // Common fields come before FillTables, so a common marker inside a table template row
            // reaches every copied row already replaced.
            document.ReplaceByDictionary(printData.CommonData);
            document.FillTables(printData.Tables);
            // Bytes are written as RTF whatever the template format, and FileName keeps the
            // template name.
            fileData.FileBytes = document.SaveToBytes(FormatType.Rtf);
            return fileData;
        }
    }

}
