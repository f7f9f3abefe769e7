/*
 * Builds one printable form as RTF bytes from a single mgo_kli entity. The data source turns it
 * into common values and table rows, which fill the #key# markers of a Word template opened by
 * name.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using Syncfusion.DocIO;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
    /// <summary>
    /// Генерирующий класс формы 119
    /// </summary>
    public class T119Generator: IDocGenerator
    {
        /// <summary>
        /// Источник данных
        /// </summary>
        private readonly T119DataSource _dataSource;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="dataSource">Источник данных</param>
        public T119Generator(T119DataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public FileData Generate(mgo_kli kli, string template)
        {
            var fileData = new FileData {FileName = template};
            // The entity is handed to the data source as it is, and all field values are derived
            // there.
            var printData = _dataSource.GetTempladeData(kli);
            var document = new DocumentsCreator().GetDocument(template);
            // Common fields are replaced first, so a common marker in a table template row is
            // filled before FillTables copies it.
            document.ReplaceByDictionary(printData.CommonData);
            document.FillTables(printData.Tables);
            fileData.FileBytes = document.SaveToBytes(FormatType.Rtf);
            return fileData;
        }
    }

}
