using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Документы организаций подразделений за период по видам
    /// </summary>
    public class T64DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T64DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var r = new PrintDataWithTables();
            DateTime datebegin = dateBegin.Value;
            DateTime dateend = dateEnd.Value;

            if (!uvds.Any()) return r;

            List<Guid> lUvds = uvds.Select(a => a.UidUvd).ToList();

            r.CommonData["period"] = "с " + datebegin.ToShortDateString() + " по " + dateend.ToShortDateString();
            r.CommonData["uvd"] = uvds.Select(a => a.name_uvd).FirstOrDefault();
            if (lUvds.Count > 1) r.CommonData["uvd"] = "РЕГИОН";

            var uls = _context.mgo_ul.AsNoTracking().Where(w => lUvds.Contains(w.UidUvd)).Select(s => s.UidUl).ToList();
            var kli = _context.mgo_kli.AsNoTracking().Where(w => uls.Contains(w.UidUl)).Select(s => s.UidKli).ToList();
            var counts = _context.mgo_doc.AsNoTracking()
                .Where(k => k.datedoc >= datebegin && k.datedoc <= dateend && (uls.Contains(k.ParentUid) || kli.Contains(k.ParentUid)))
                .GroupBy(k => k.tipdoc)
                .Select(g => new { tipdoc = g.Key, count = g.Count() })
                .ToList();
            var tipdocs = _context.mgo_slov.AsNoTracking().Where(s => s.nomsl == 7003).ToList();

            var table = new PrintDataTable();
            r.Tables["T1c1"] = table;
            int n = 1;
            foreach (var c in counts.OrderBy(o => o.tipdoc))
            {
                var row = new PrintDataRow();
                row["T1c1"] = n++;
                row["c2"] = tipdocs.FirstOrDefault(s => s.valsl == c.tipdoc)?.rdesc;
                row["c3"] = c.count;
                table.Rows.Add(row);
            }
            r.CommonData["sum"] = counts.Sum(c => c.count).ToString();
            r.CommonData["insp"] = ProgramContext.CurrentUser.GetIOFam() + ", " + DateTime.Now.ToString();

            return r;
        }
    }
}
