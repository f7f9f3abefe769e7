using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T3Generator : IDocGenerator
	{
		private readonly T3DataSource _dataSource;

		public T3Generator(T3DataSource dataSource) {
			_dataSource = dataSource;
		}

		public FileData Generate(Guid uidUl, string template, List<mgo_ohrobj> ohrobjs) {
			var result = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidUl, ohrobjs);
			var doc = new DocumentsCreator().GetDocument(template);

			doc.ReplaceByDictionary(data.CommonData);
			doc.FillTables(data.Tables);
			result.FileBytes = doc.SaveToBytes(Syncfusion.DocIO.FormatType.Docx);

			return result;
		}
	}
}
