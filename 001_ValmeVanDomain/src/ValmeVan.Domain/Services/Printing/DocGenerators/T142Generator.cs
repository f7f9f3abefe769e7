using System;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T142Generator : IDocGenerator
	{
		private readonly T142DataSource _dataSource;

		public T142Generator(T142DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidoc, string template) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidoc);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
