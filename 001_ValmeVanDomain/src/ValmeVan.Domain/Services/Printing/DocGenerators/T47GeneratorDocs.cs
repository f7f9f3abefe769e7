using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T47GeneratorDocs : IDocGenerator
	{
		private readonly T47DataSourceDocs _dataSource;

		public T47GeneratorDocs(T47DataSourceDocs dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(List<mgo_doc> docs, string template) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(docs);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
