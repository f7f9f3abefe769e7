/*
 * Loads the template through DocumentsCreator, fills its placeholders and tables with the data
 * source's values for the given id, and returns the saved bytes.
 */
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using Syncfusion.DocIO.DLS;
using System;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T1Generator : IDocGenerator
	{
		private readonly T1DataSource _dataSource;
		public T1Generator(T1DataSource dataSource)
		{

			_dataSource = dataSource;
		}
		public FileData Generate(Guid uidUl, string template)
		{
			// FileName is the template string as passed, not an output name derived from it.
			var res = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidUl);
			var document = new DocumentsCreator().GetDocument(template);
			document.ReplaceByDictionary(data.CommonData)
				.FillTables(data.Tables);
			res.FileBytes = document.SaveToBytes();
			return res;
		}
	}
}
