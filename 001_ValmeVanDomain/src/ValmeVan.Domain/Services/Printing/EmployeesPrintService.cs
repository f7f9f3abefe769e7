/*
 * Builds documents about clients from templates and shows them through TemplatesHelper.ShowFile.
 * There are three dispatchers, each switching on tipshablon: DocPrintKli for a single mgo_kli,
 * DocPrintKliOr for a client together with an mgo_kxo_or record, and DocPrint for an organization
 * plus a list of clients. The chosen TNN print method builds a new generator over a new data
 * source that shares this service's BellatorContext, and returns FileData. Only the template's
 * namefile is passed down, not the whole mgo_shablons row. Codes belong to one dispatcher: 22
 * means T130Print in DocPrint but matches nothing in DocPrintKli.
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
    /// Печать документов для обработки служащих
    /// </summary>
    public class EmployeesPrintService : IEmployeesPrintService
    {
        /// <summary>
        /// This context is shared by every data source created in this class. No other state is
        /// kept, so calls do not depend on the order they are made in.
        /// </summary>
        private readonly BellatorContext _context;
        public EmployeesPrintService(BellatorContext context)
        {
            _context = context;
        }

        public bool DocPrintKliOr(mgo_kli kli, mgo_shablons shablon, mgo_kxo_or or)
        {
            var fileData = new FileData();

            // Only code 10 is handled. Any other code leaves fileData as the empty default, which
            // ShowFile still receives, and true is still returned.
            switch (shablon.tipshablon)
            {
                case 10: fileData = T40Print(kli, shablon.namefile, or); break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public bool DocPrint(mgo_ul org, mgo_shablons shablon, List<mgo_kli> klients)
        {
            var fileData = new FileData();

            // The organization is reduced to its UidUl before dispatch. Codes 21 and 22 also pass
            // org.prim as the comissName argument; the other codes pass only the id, the file name
            // and the client list.
            switch (shablon.tipshablon)
            {
                // Code 11 goes to T11Print and code 12 to T12Print, but their generators are T2
                // and T5, so the method numbers here do not match the generator numbers.
                case 11: fileData = T11Print(org.UidUl, shablon.namefile, klients); break;
                case 12: fileData = T12Print(org.UidUl, shablon.namefile, klients); break;
                case 21: fileData = T211Print(org.UidUl, shablon.namefile, org.prim, klients); break;
                case 22: fileData = T130Print(org.UidUl, shablon.namefile, org.prim, klients); break;
                case 25: fileData = T139Print(org.UidUl, shablon.namefile, klients); break;
            }

            // This line is reached for every code, including unmatched ones, and the method
            // reports true regardless.
            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public bool DocPrintKli(mgo_kli kli, mgo_shablons shablon)
        {
            var fileData = new FileData();

            // There are eighteen single-client codes, and 10, 11, 12, 21, 22 and 23 are not among
            // them. For example, tipshablon 5 routes to T10Print and 9 to T7Print, so neither the
            // codes nor their order follow the method numbers.
            switch (shablon.tipshablon)
            {
                case 1: fileData = T6Print(kli, shablon.namefile); break;
                case 2: fileData = T35Print(kli, shablon.namefile); break;
                case 3: fileData = T37Print(kli, shablon.namefile); break;
                case 4: fileData = T38Print(kli, shablon.namefile); break;
                case 5: fileData = T10Print(kli, shablon.namefile); break;
                case 6: fileData = T32Print(kli, shablon.namefile); break;
                case 7: fileData = T8Print(kli, shablon.namefile); break;
                case 8: fileData = T9Print(kli, shablon.namefile); break;
                case 9: fileData = T7Print(kli, shablon.namefile); break;
                case 13: fileData = T119Print(kli, shablon.namefile); break;
                case 14: fileData = T120Print(kli, shablon.namefile); break;
                case 15: fileData = T121Print(kli, shablon.namefile); break;
                case 16: fileData = T123Print(kli, shablon.namefile); break;
                case 17: fileData = T124Print(kli, shablon.namefile); break;
                case 18: fileData = T125Print(kli, shablon.namefile); break;
                case 19: fileData = T126Print(kli, shablon.namefile); break;
                case 20: fileData = T127Print(kli, shablon.namefile); break;
                case 24: fileData = T132Print(kli, shablon.namefile); break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        /// <summary>
        /// Every single-client printer below has this shape: a new TNN data source over _context, a
        /// generator wrapping it, and Generate(kli, template) producing the FileData.
        /// </summary>
        public FileData T6Print(mgo_kli kli, string template)
        {
            var generator = new T6Generator(new T6DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T7Print(mgo_kli kli, string template)
        {
            var generator = new T7Generator(new T7DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T8Print(mgo_kli kli, string template)
        {
            var generator = new T8Generator(new T8DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T9Print(mgo_kli kli, string template)
        {
            var generator = new T9Generator(new T9DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T10Print(mgo_kli kli, string template)
        {
            var generator = new T10Generator(new T10DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T11Print(Guid uidul, string template, List<mgo_kli> klients)
        {
            // This uses the T2 generator and data source with a real client list.
            // OrganizationPrintService.T2Print uses the same pair but passes null for the list, so
            // the same Generate is reached both with and without clients.
            var generator = new T2Generator(new T2DataSource(_context));
            return generator.Generate(uidul, template, klients);
        }

        public FileData T211Print(Guid uidul, string template, string comissName, List<mgo_kli> klients)
        {
            // comissName comes from org.prim in DocPrint and is passed unchanged to the generator,
            // together with the organization id and the clients.
            var generator = new T211Generator(new T211DataSource(_context));
            return generator.Generate(uidul, template, comissName, klients);
        }

        public FileData T130Print(Guid uidul, string template, string comissName, List<mgo_kli> klients)
        {
            // Same argument shape as T211Print, but with its own generator and data source pair.
            var generator = new T130Generator(new T130DataSource(_context));
            return generator.Generate(uidul, template, comissName, klients);
        }

        public FileData T12Print(Guid uidul, string template, List<mgo_kli> klients)
        {
            // Built on the T5 generator and data source, not on a T12 pair as the method name
            // might suggest.
            var generator = new T5Generator(new T5DataSource(_context));
            return generator.Generate(uidul, template, klients);
        }

        public FileData T32Print(mgo_kli kli, string template)
        {
            var generator = new T32Generator(new T32DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T35Print(mgo_kli kli, string template)
        {
            var generator = new T35Generator(new T35DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T37Print(mgo_kli kli, string template)
        {
            var generator = new T37Generator(new T37DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T38Print(mgo_kli kli, string template)
        {
            var generator = new T38Generator(new T38DataSource(_context));
            return generator.Generate(kli, template);
        }

        /// <summary>
        /// Печать протокола
        /// </summary>
        /// <param name="kli"></param>
        /// <param name="template"></param>
        /// <param name="or"></param>
        /// <returns></returns>
        public FileData T40Print(mgo_kli kli, string template, mgo_kxo_or or)
        {
            var generator = new T40Generator(new T40DataSource(_context));
            // The mgo_kxo_or record received by DocPrintKliOr goes straight to Generate alongside
            // the client and the file name.
            return generator.Generate(kli, template, or);
        }

        public FileData T119Print(mgo_kli kli, string template)
        {
            var generator = new T119Generator(new T119DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T120Print(mgo_kli kli, string template)
        {
            var generator = new T120Generator(new T120DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T121Print(mgo_kli kli, string template)
        {
            var generator = new T121Generator(new T121DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T123Print(mgo_kli kli, string template)
        {
            var generator = new T123Generator(new T123DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T124Print(mgo_kli kli, string template)
        {
            var generator = new T124Generator(new T124DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T125Print(mgo_kli kli, string template)
        {
            var generator = new T125Generator(new T125DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T126Print(mgo_kli kli, string template)
        {
            var generator = new T126Generator(new T126DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T127Print(mgo_kli kli, string template)
        {
            var generator = new T127Generator(new T127DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T132Print(mgo_kli kli, string template)
        {
            var generator = new T132Generator(new T132DataSource(_context));
            return generator.Generate(kli, template);
        }

        public FileData T139Print(Guid uidul, string template, List<mgo_kli> klients)
        {
            // Reached through code 25 in DocPrint. Like T11Print and T12Print it takes the
            // organization id and the client list, but it uses its own T139 pair.
            var generator = new T139Generator(new T139DataSource(_context));
            return generator.Generate(uidul, template, klients);
        }
    }
}
