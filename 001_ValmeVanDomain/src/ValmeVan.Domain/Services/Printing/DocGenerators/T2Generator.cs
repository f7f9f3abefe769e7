/*
 * Fills a template the same way as T1Generator, but also passes an optional client list to the
 * data source together with the id before filling the placeholders and tables.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using Syncfusion.DocIO.DLS;
using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
	public class T2Generator : IDocGenerator
	{
		private readonly T2DataSource _dataSource;
		public T2Generator(T2DataSource dataSource)
		{

			_dataSource = dataSource;
		}
		/// <summary>
		/// klients defaults to null and is forwarded unchanged, so T2DataSource decides what a
		/// missing list means.
		/// </summary>
		public FileData Generate(Guid uidUl, string template, List<mgo_kli> klients = null)
		{
			var res = new FileData { FileName = template };
			var data = _dataSource.GetTempladeData(uidUl, klients);
			var document = new DocumentsCreator().GetDocument(template);
			document.ReplaceByDictionary(data.CommonData)
				.FillTables(data.Tables);
			res.FileBytes = document.SaveToBytes();
			return res;
		}
	}
}
