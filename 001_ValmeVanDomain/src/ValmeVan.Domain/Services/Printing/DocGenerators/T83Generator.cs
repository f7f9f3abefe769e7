/*
 * Turns the id uidoc into a Docx: T83DataSource returns common values and tables, which are
 * written into the template named by template, and that name is used for the output.
 */
using System;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T83Generator : IDocGenerator
	{
		private readonly T83DataSource _dataSource;

		public T83Generator(T83DataSource dataSource)
		{
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidoc, string template)
		{
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidoc);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			// The whole file is returned as one byte array in FileBytes.
			result.FileBytes= doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
