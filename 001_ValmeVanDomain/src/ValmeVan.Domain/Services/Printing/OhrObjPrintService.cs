/*
 * Builds a document from an organization and a list of mgo_ohrobj records and shows it through
 * TemplatesHelper.ShowFile. DocPrint picks the printer from tipshablon, and each printer creates
 * its generator and data source over the shared context.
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
    /// Печать документов для обработки охраняемых объектов
    /// </summary>
    public class OhrObjPrintService : IOhrObjPrintService
    {
        private readonly BellatorContext _context;
        public OhrObjPrintService(BellatorContext context)
        {
            _context = context;
        }

        public bool DocPrint(mgo_ul org, mgo_shablons shablon, List<mgo_ohrobj> ohrobjs)
        {
            var fileData = new FileData();

            // Code 1 goes to T1Print, which uses the T4 pair, and code 2 goes to T2Print, which
            // uses the T3 pair. OrganizationPrintService reaches the same T4 and T3 pairs with
            // null in place of ohrobjs. Any other code leaves fileData empty, and true is still
            // returned.
            switch (shablon.tipshablon)
            {
                case 1: fileData = T1Print(org.UidUl, shablon.namefile, ohrobjs); break;
                case 2: fileData = T2Print(org.UidUl, shablon.namefile, ohrobjs); break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public FileData T1Print(Guid uidul, string template, List<mgo_ohrobj> ohrobjs)
        {
            var generator = new T4Generator(new T4DataSource(_context));
            return generator.Generate(uidul, template, ohrobjs);
        }

        public FileData T2Print(Guid uidul, string template, List<mgo_ohrobj> ohrobjs)
        {
            var generator = new T3Generator(new T3DataSource(_context));
            return generator.Generate(uidul, template, ohrobjs);
        }
    }
}
