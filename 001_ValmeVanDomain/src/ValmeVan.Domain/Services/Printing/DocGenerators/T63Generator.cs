using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T63Generator : IDocGenerator
	{
		private readonly T63DataSource _dataSource;

		public T63Generator(T63DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(mgo_uch uch, string template) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uch);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
