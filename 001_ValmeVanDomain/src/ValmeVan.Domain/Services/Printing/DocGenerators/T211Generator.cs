using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T211Generator : IDocGenerator
	{
		private readonly T211DataSource _dataSource;

		public T211Generator(T211DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidUl, string template, string comissName, List<mgo_kli> klients) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidUl, comissName, klients);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
