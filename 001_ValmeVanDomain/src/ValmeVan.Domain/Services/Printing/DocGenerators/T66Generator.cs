/*
 * Builds a Docx for the id uidUl: T66DataSource supplies its data, which fills the template named
 * by template, and the same string becomes the output file name.
 */
using System;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T66Generator : IDocGenerator
	{
		private readonly T66DataSource _dataSource;

		public T66Generator(T66DataSource dataSource)
		{
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidUl, string template)
		{
			var result = new FileData { FileName = template };
			// Only uidUl reaches the data source; template is used just for loading and naming.
			var data = _dataSource.GetTempladeData(uidUl);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes= doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
