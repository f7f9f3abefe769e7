using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T124Generator : IDocGenerator
	{
		private readonly T124DataSource _dataSource;

		public T124Generator(T124DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(mgo_kli kli, string template) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(kli);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
