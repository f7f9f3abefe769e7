using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T40Generator : IDocGenerator
	{
		private readonly T40DataSource _dataSource;

		public T40Generator(T40DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(mgo_kli kli, string template, mgo_kxo_or or) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(kli, or);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
