/*
 * Produces the RTF bytes of one form from uidUl and an optional klients list. The data source
 * combines them into common values and table rows, which fill the #key# markers of a Word template
 * loaded by name.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using Syncfusion.DocIO;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
    /// <summary>
    /// Генерирующий класс формы 139
    /// </summary>
    public class T139Generator: IDocGenerator
    {
        /// <summary>
        /// Источник данных
        /// </summary>
        private readonly T139DataSource _dataSource;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="dataSource">Источник данных</param>
        public T139Generator(T139DataSource dataSource)
        {
            _dataSource = dataSource;
        }

        /// <summary>
        /// klients defaults to null when omitted and is passed on to the data source unchanged, so
        /// any handling of a missing or empty list happens there.
        /// </summary>
        public FileData Generate(Guid uidUl, string template, List<mgo_kli> klients = null)
        {
            var fileData = new FileData {FileName = template};
            var printData = _dataSource.GetTempladeData(uidUl, klients);
            var document = new DocumentsCreator().GetDocument(template);
            // Common markers are replaced before FillTables, so a common marker inside a table
            // template row is filled before the row is copied.
            document.ReplaceByDictionary(printData.CommonData);
            document.FillTables(printData.Tables);
            // The output is RTF regardless of the template's format, and FileName stays the
            // template name.
            fileData.FileBytes = document.SaveToBytes(FormatType.Rtf);
            return fileData;
        }
    }

}
