/*
 * Builds a Docx from the template named by shablons.namefile, filled with data that T64DataSource
 * derives from the uvds list and the optional date bounds, and names the output after that
 * template.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
    public class T64Generator : IDocGenerator
	{
		private readonly T64DataSource _dataSource;

		public T64Generator(T64DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd) {
			var result = new FileData { FileName = shablons.namefile };
			// Null dates are not checked here and go straight to T64DataSource.
			var data = _dataSource.GetTempladeData(uvds, shablons, dateBegin, dateEnd);
			var doc = new DocumentsCreator().GetDocument(shablons.namefile);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes= doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
