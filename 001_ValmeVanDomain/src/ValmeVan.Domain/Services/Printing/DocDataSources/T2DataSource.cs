using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Список работников организации
    /// </summary>
    public class T2DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T2DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidUl, List<mgo_kli> klients)
        {
            var data = new PrintDataWithTables();

            var org = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            if (org == null)
                return data;

            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == org.NachUidKli);
            var address = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s =>
                s.ParentUid == org.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var dolgs = _context.mgo_slov.AsNoTracking().Where(w => w.nomsl == (int)NomslType.UlDolg).ToList();

            data.CommonData["date"] = DateTime.Today.ToShortDateString();
            data.CommonData["ulname"] = org.namekrat;
            data.CommonData["ogrn"] = org.ogrn;
            data.CommonData["inn"] = org.inn;
            data.CommonData["uladres"] = address?.addr_full;
            data.CommonData["rukfio"] = ruk?.GetIOFam();

            if (klients == null)
                klients = _context.mgo_kli.AsNoTracking().Where(w => w.UidUl == org.UidUl && w.pr_status == 1).OrderBy(o => o.f).ToList();

            var table = new PrintDataTable();
            data.Tables["T1c1"] = table;
            int i = 1;
            foreach (var klient in klients)
            {
                var row = new PrintDataRow();
                row["T1c1"] = i++;
                row["c2"] = klient.GetFIO();
                row["c3"] = klient.birthday?.ToShortDateString();
                row["c4"] = dolgs.FirstOrDefault(w => w.valsl == klient.dolg)?.rdesc;
                row["c5"] = klient.dateot?.ToShortDateString();
                row["c6"] = klient.pr_oruzh == true ? "да" : "";
                table.Rows.Add(row);
            }
            data.CommonData["count"] = klients.Count.ToString();

            return data;
        }
    }
}
