using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Действующие организации, работники, объекты охраны и КХО по подразделениям
    /// </summary>
    public partial class T62DataSource
    {
        public PrintDataWithTables GetTempladeData(List<mgo_uvd> uvds, mgo_shablons shablons)
        {
            var data = new PrintDataWithTables();
            if (!uvds.Any())
                return data; //делать выборку не по чему.

            data.CommonData["datesost"] = DateTime.Now.ToString();
            data.CommonData["uvd"] = uvds.Select(a => a.name_uvd).FirstOrDefault();
            if (uvds.Count > 1)
                data.CommonData["uvd"] = "РЕГИОН";

            var table = new PrintDataTable();
            data.Tables["T1c1"] = table;
            int n = 1;
            foreach (var uvd in uvds)
            {
                var uls = _context.mgo_ul.AsNoTracking().Where(w => w.UidUvd == uvd.UidUvd && w.pr_status == 1).Select(s => s.UidUl).ToList();
                var row = new PrintDataRow();
                row["T1c1"] = n++;
                row["c2"] = uvd.name_uvd;
                row["c3"] = uls.Count;
                row["c4"] = _context.mgo_kli.AsNoTracking().Count(w => uls.Contains(w.UidUl) && w.pr_status == 1);
                row["c5"] = _context.mgo_ohrobj.AsNoTracking().Count(w => uls.Contains(w.UidUl) && w.pr_status == 1);
                row["c6"] = _context.mgo_kxo.AsNoTracking().Count(w => uls.Contains(w.UidUl) && w.pr_status == 1);
                table.Rows.Add(row);
            }

            return data;
        }
    }
}
