using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T60Generator : IDocGenerator
	{
		private readonly T60DataSource _dataSource;

		public T60Generator(T60DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(List<mgo_uvd> uvds, mgo_shablons shablons) {
			var result = new FileData { FileName = shablons.namefile };
			var data = _dataSource.GetTempladeData(uvds, shablons);
			var doc = new DocumentsCreator().GetDocument(shablons.namefile);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
