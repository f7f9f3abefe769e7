/*
 * Copies a person's name parts, birth date, sex, INN and SNILS into template fields, plus the full
 * text of their newest tip 8 address. It reads no parent record and sets every key on each call.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System.Data.Entity;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T120DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T120DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables pdata = new PrintDataWithTables();
            pdata.CommonData["f"] = kli.f;
            pdata.CommonData["i"] = kli.i;
            pdata.CommonData["o"] = kli.o;
            // A null birthday becomes DateTime.MinValue and prints as that date.
            pdata.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();
            mgo_address adr = (from s in _context.mgo_address.AsNoTracking()
                               where s.tip == 8 && s.ParentUid == kli.UidKli
                               orderby s.dateot descending
                               select s).FirstOrDefault();
            // The field is null when the person has no tip 8 address.
            pdata.CommonData["mr"] = adr?.addr_full;
            // Only an exact "Ж" yields "ЖЕН."; any other value, including null, yields "МУЖ.".
            pdata.CommonData["pol"] = kli.pr_pol == "Ж" ? "ЖЕН." : "МУЖ.";
            pdata.CommonData["inn"] = kli.inn;
            pdata.CommonData["snils"] = kli.snils;
            return pdata;
        }
    }
}
