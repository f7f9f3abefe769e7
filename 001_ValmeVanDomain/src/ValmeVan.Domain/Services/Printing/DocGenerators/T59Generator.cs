using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T59Generator : IDocGenerator
	{
		private readonly T59DataSource _dataSource;

		public T59Generator(T59DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(mgo_uvd uvd, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd) {
			var result = new FileData { FileName = shablons.namefile };
			var data = _dataSource.GetTempladeData(uvd, shablons, dateBegin, dateEnd);
			var doc = new DocumentsCreator().GetDocument(shablons.namefile);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
