using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T56Generator : IDocGenerator
	{
		private readonly T56DataSource _dataSource;

		public T56Generator(T56DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidoc, mgo_shablons shablons) {
			var result = new FileData { FileName = shablons.namefile };
			var data = _dataSource.GetTempladeData(uidoc, shablons);
			var doc = new DocumentsCreator().GetDocument(shablons.namefile);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
