using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T143Generator : IDocGenerator
	{
		private readonly T143DataSource _dataSource;

		public T143Generator(T143DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidUl, string template, List<mgo_kli> klients) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidUl, klients);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
