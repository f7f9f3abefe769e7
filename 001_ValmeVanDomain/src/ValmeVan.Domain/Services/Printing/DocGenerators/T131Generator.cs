using System;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T131Generator : IDocGenerator
	{
		private readonly T131DataSource _dataSource;

		public T131Generator(T131DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidKxo, string template) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidKxo);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
