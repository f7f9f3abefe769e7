using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Организации, работники и объекты охраны по подразделениям за период
    /// </summary>
    public partial class T61DataSource
    {
        public PrintDataWithTables GetTempladeData(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd)
        {
            var r = new PrintDataWithTables();
            DateTime datebegin = dateBegin.Value;
            DateTime dateend = dateEnd.Value;

            if (!uvds.Any()) return r;

            r.CommonData["period"] = "с " + datebegin.ToShortDateString() + " по " + dateend.ToShortDateString();
            r.CommonData["uvd"] = uvds.Select(a => a.name_uvd).FirstOrDefault();
            if (uvds.Count > 1) r.CommonData["uvd"] = "РЕГИОН";

            var table = new PrintDataTable();
            r.Tables["T1c1"] = table;
            int n = 1, ulSum = 0, kliSum = 0, objSum = 0;
            foreach (var uvd in uvds)
            {
                var uls = _context.mgo_ul.AsNoTracking().Where(w => w.UidUvd == uvd.UidUvd).Select(s => s.UidUl).ToList();
                int ulNew = _context.mgo_ul.AsNoTracking().Count(w => w.UidUvd == uvd.UidUvd && w.dateot >= datebegin && w.dateot <= dateend);
                int kliNew = _context.mgo_kli.AsNoTracking().Count(w => uls.Contains(w.UidUl) && w.dateot >= datebegin && w.dateot <= dateend);
                int objNew = _context.mgo_ohrobj.AsNoTracking().Count(w => uls.Contains(w.UidUl) && w.dateot >= datebegin && w.dateot <= dateend);

                var row = new PrintDataRow();
                row["T1c1"] = n++;
                row["c2"] = uvd.name_uvd;
                row["c3"] = ulNew;
                row["c4"] = kliNew;
                row["c5"] = objNew;
                table.Rows.Add(row);
                ulSum += ulNew;
                kliSum += kliNew;
                objSum += objNew;
            }
            r.CommonData["ulsum"] = ulSum.ToString();
            r.CommonData["klisum"] = kliSum.ToString();
            r.CommonData["objsum"] = objSum.ToString();
            r.CommonData["insp"] = ProgramContext.CurrentUser.GetIOFam() + ", " + DateTime.Now.ToString();

            return r;
        }
    }
}
