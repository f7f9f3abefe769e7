/*
 * Generates organization documents from only two inputs, the organization's UidUl and the template
 * file name, then shows the result. DocPrint maps eight tipshablon codes to printers, and each
 * printer creates a generator with its data source over the shared BellatorContext. The T2, T3,
 * T4, T143 and T144 generators take a third argument that this class always sets to null.
 * EmployeesPrintService and OhrObjPrintService pass real lists to the T2, T3 and T4 generators.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using ValmeVan.Domain.Services.Printing.DocGenerators;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Печать документов для обработки юридических лиц
    /// </summary>
    public class OrganizationPrintService : IOrganizationPrintService
    {
        private readonly BellatorContext _context;
        public OrganizationPrintService(BellatorContext context)
        {
            _context = context;
        }

        public bool DocPrint(mgo_ul org, mgo_shablons shablon)
        {
            var fileData = new FileData();

            // Codes 1 to 4 map to T1 to T4, codes 10 and 11 to T66 and T67, and codes 14 and 15 to
            // T143 and T144. For example, tipshablon 11 prints through T67Print. Unmatched codes
            // reach ShowFile with the empty FileData and the method still returns true.
            switch (shablon.tipshablon)
            {
                case 1: fileData = T1Print(org.UidUl, shablon.namefile); break;
                case 2: fileData = T2Print(org.UidUl, shablon.namefile); break;
                case 3: fileData = T3Print(org.UidUl, shablon.namefile); break;
                case 4: fileData = T4Print(org.UidUl, shablon.namefile); break;
                case 10: fileData = T66Print(org.UidUl, shablon.namefile); break;
                case 11: fileData = T67Print(org.UidUl, shablon.namefile); break;
                case 14: fileData = T143Print(org.UidUl, shablon.namefile); break;
                case 15: fileData = T144Print(org.UidUl, shablon.namefile); break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public FileData T1Print(Guid uidul, string template)
        {
            var generator = new T1Generator(new T1DataSource(_context));
            return generator.Generate(uidul, template);
        }

        public FileData T2Print(Guid uidul, string template)
        {
            var generator = new T2Generator(new T2DataSource(_context));
            // The null takes the place of the client list that EmployeesPrintService.T11Print
            // passes, so here the T2 generator runs without clients.
            return generator.Generate(uidul, template, null);
        }

        public FileData T3Print(Guid uidul, string template)
        {
            var generator = new T3Generator(new T3DataSource(_context));
            // The T3 generator also gets a null third argument here; OrganizationPrintService's
            // counterpart OhrObjPrintService.T2Print fills it with an mgo_ohrobj list instead.
            return generator.Generate(uidul, template, null);
        }

        public FileData T4Print(Guid uidul, string template)
        {
            var generator = new T4Generator(new T4DataSource(_context));
            return generator.Generate(uidul, template, null);
        }

        public FileData T66Print(Guid uidul, string template)
        {
            var generator = new T66Generator(new T66DataSource(_context));
            return generator.Generate(uidul, template);
        }

        public FileData T67Print(Guid uidul, string template)
        {
            var generator = new T67Generator(new T67DataSource(_context));
            return generator.Generate(uidul, template);
        }

        public FileData T143Print(Guid uidul, string template)
        {
            var generator = new T143Generator(new T143DataSource(_context));
            // T143 and T144 also take a third argument, and this class always passes null for it.
            return generator.Generate(uidul, template, null);
        }

        public FileData T144Print(Guid uidul, string template)
        {
            var generator = new T144Generator(new T144DataSource(_context));
            return generator.Generate(uidul, template, null);
        }
    }
}
