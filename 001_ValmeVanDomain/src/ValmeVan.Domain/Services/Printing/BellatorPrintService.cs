/*
 * Turns a chosen mgo_shablons template into a generated document and passes it to
 * TemplatesHelper.ShowFile. Each of the three public entry points switches on tipshablon to pick
 * one TNN print method. That method pairs a new generator with a new data source built over the
 * shared BellatorContext and returns the resulting FileData. The single-record entry point, the
 * list entry point and the list-with-period entry point each accept their own set of codes, so a
 * code one of them handles is ignored by the others.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using ValmeVan.Domain.Services.Printing.DocGenerators;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Печать отчетов МГО/УВД
    /// </summary>
    public class BellatorPrintService : IBellatorPrintService
    {
        /// <summary>
        /// Every data source created by this service gets this same instance, and nothing else is
        /// kept between calls.
        /// </summary>
        private readonly BellatorContext _context;
        public BellatorPrintService(BellatorContext context)
        {
            _context = context;
        }

        public bool DocPrint(mgo_uvd uvd, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var fileData = new FileData();

            // Only codes 7, 15 and 17 are handled here. For example, tipshablon 15 falls through
            // to the 17 label, so both go to T59Print. Any other code leaves fileData as the empty
            // FileData created above.
            switch (shablons.tipshablon)
            {
                case 7: fileData = T58Print(uvd, shablons, dateBegin, dateEnd); break;
                case 15:
                case 17: fileData = T59Print(uvd, shablons, dateBegin, dateEnd); break;
            }

            // This line is reached for every code, including one that matched nothing, in which
            // case ShowFile gets the default FileData. The method returns true in every case.
            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public bool DocsPrint(List<mgo_uvd> uvds, mgo_shablons shablons)
        {
            var fileData = new FileData();

            // Codes 1 and 23 take the whole uvds list with no date range.
            switch (shablons.tipshablon)
            {
                case 1: fileData = T60Print(uvds, shablons); break;
                case 23: fileData = T62Print(uvds, shablons); break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public bool DocsPrintPeriod(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var fileData = new FileData();

            // Codes 2, 20 and 22 map to T64, T65 and T61. dateBegin and dateEnd are passed on
            // unchanged, null included, and what they mean is left to the generator.
            switch (shablons.tipshablon)
            {
                case 2: fileData = T64Print(uvds, shablons, dateBegin, dateEnd); break;
                case 20: fileData = T65Print(uvds, shablons, dateBegin, dateEnd); break;
                case 22: fileData = T61Print(uvds, shablons, dateBegin, dateEnd); break;
            }
            
            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public FileData T58Print(mgo_uvd uvd, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            // A new data source and generator pair is created on each call. The generator gets the
            // data source at construction and produces the FileData from the record, the template
            // row and the dates.
            var generator = new T58Generator(new T58DataSource(_context));
            return generator.Generate(uvd, shablons, dateBegin, dateEnd);
        }

        public FileData T59Print(mgo_uvd uvd, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var generator = new T59Generator(new T59DataSource(_context));
            return generator.Generate(uvd, shablons, dateBegin, dateEnd);
        }

        public FileData T60Print(List<mgo_uvd> uvds, mgo_shablons shablons)
        {
            var generator = new T60Generator(new T60DataSource(_context));
            return generator.Generate(uvds, shablons);
        }

        public FileData T61Print(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var generator = new T61Generator(new T61DataSource(_context));
            return generator.Generate(uvds, shablons, dateBegin, dateEnd);
        }

        public FileData T62Print(List<mgo_uvd> uvds, mgo_shablons shablons)
        {
            var generator = new T62Generator(new T62DataSource(_context));
            return generator.Generate(uvds, shablons);
        }

        public FileData T64Print(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var generator = new T64Generator(new T64DataSource(_context));
            return generator.Generate(uvds, shablons, dateBegin, dateEnd);
        }

        public FileData T65Print(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var generator = new T65Generator(new T65DataSource(_context));
            return generator.Generate(uvds, shablons, dateBegin, dateEnd);
        }
    }
}
