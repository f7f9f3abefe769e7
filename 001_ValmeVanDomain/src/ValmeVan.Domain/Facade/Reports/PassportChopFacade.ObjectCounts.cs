using System;
using System.Linq;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {
        // объекты охраны со статусом status организаций с типом из tipsOrg и статусом orgStatus
        private int CountOtherByOrg(short?[] tipsOrg, short orgStatus, short status)
        {
            var objQuery = _context.mgo_ohrobj.Where(w => w.pr_status == status);
            var ulQuery = _context.mgo_ul.Where(w => tipsOrg.Contains(w.tiporg) && w.pr_status == orgStatus);
            return objQuery.Join(ulQuery, k => k.UidUl, u => u.UidUl, (k, u) => new { k.UidOhrobj }).Count();
        }

        // то же, с окончанием (datedo) раньше date
        private int CountOtherByOrgBefore(short?[] tipsOrg, short orgStatus, short status, DateTime date)
        {
            var objQuery = _context.mgo_ohrobj.Where(w => w.pr_status == status && w.datedo.HasValue && w.datedo < date);
            var ulQuery = _context.mgo_ul.Where(w => tipsOrg.Contains(w.tiporg) && w.pr_status == orgStatus);
            return objQuery.Join(ulQuery, k => k.UidUl, u => u.UidUl, (k, u) => new { k.UidOhrobj }).Count();
        }
    }
}
