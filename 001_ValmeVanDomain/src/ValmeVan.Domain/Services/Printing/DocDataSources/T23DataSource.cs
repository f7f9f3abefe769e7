/*
 * Gathers the values a print template needs for one document, walking from the mgo_doc row to its
 * parent kxo, then to the linked ul, and from the ul to its addresses, its ruk client, its uvd and
 * that uvd's workers. Every value lands in CommonData under a fixed key. A missing document or kxo
 * ends the walk early with an empty result. Lookups below that point tolerate a missing link and
 * leave the affected keys empty or null. All reads use AsNoTracking, so nothing is attached to the
 * context.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T23DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T23DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables rez = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return rez;
            }

            var kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (kxo == null)
            {
                return rez;
            }

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kxo.UidUl);
            // Takes the newest active address (pr_status 1, latest dateot) of tip 1 or 3. The next
            // line takes tip 2 or 3, so one tip-3 record can fill both uladresu and uladresf.
            var fulladr = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var endadr = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            var ruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var adrlrr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The always-false filter gives an empty list rather than null, so the two lookups
            // below need no null check.
            var listworkers = (uvd == null ? _context.mgo_workers.AsNoTracking().Where(s => false) : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd)).ToList();
            // Because arc is compared with true, workers whose arc is false or null both count as
            // not archived.
            var work = listworkers.FirstOrDefault(s => s.tip == 4 && !(s.arc==true));
            var kad = listworkers.FirstOrDefault(s => s.tip == 7 && !(s.arc==true));

            // The date is formatted with the current culture's short date pattern.
            rez.CommonData["date"] = DateTime.Today.ToShortDateString();
            rez.CommonData["naspunkt"] = adrlrr != null ? adrlrr.obl : "";
            // These are the default phrasings. A pr_task of 4 replaces all three together, so the
            // template always gets a matching set.
            string act1 = "о выдаче разрешения", act2 = "на оформление разрешения", act3 = "выдать разрешение";
            if(doc.pr_task == 4)
            {
                act1 = "о внесении изменений в разрешение";
                act2 = "внесение изменений в разрешение";
                act3 = "внести изменения в разрешение";
            }
            rez.CommonData["act1"] = act1;
            rez.CommonData["act2"] = act2;
            rez.CommonData["act3"] = act3;
            rez.CommonData["vhod"] = doc.GetOsnDocND();
            rez.CommonData["osnovanie"] = doc.osn_vidana;
            // If a worker is found but uvd is null, the text ends in a trailing space.
            rez.CommonData["uvddolg"] = work != null ? work.dolg + " " + uvd?.name_uvd : "";
            rez.CommonData["uvdzvan"] = work?.zvan;
            rez.CommonData["uvdfio"] = work?.GetIOFam();
            rez.CommonData["lrrdolg"] = kad != null ? kad.dolg + " " + uvd?.name_uvd : "";
            rez.CommonData["lrrzvan"] = kad?.zvan;
            rez.CommonData["lrrfio"] = kad?.GetIOFam();
            // ProgramContext.CurrentUser is dereferenced directly, so a current user must be set
            // before this runs.
            rez.CommonData["inspektor"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator+" "+ ProgramContext.CurrentUser.zvan + " " + ProgramContext.CurrentUser.GetIOFam();
            rez.CommonData["inspdolg"] = ProgramContext.CurrentUser.dolg + " " + uvd?.name_bellator;
            rez.CommonData["inspzvan"] = ProgramContext.CurrentUser.zvan;
            rez.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            rez.CommonData["ulname"] = ul?.namekrat;
            rez.CommonData["rukfio"] = ruk != null ? ruk.GetFIO() : "";
            rez.CommonData["rukfio1"] = ruk != null ? ruk.GetIOFam() : "";
            rez.CommonData["uladresu"] = fulladr?.addr_full;
            rez.CommonData["uladresf"] = endadr?.addr_full;
            // Counts clients of the ul with pr_status 1. With no ul the count is 0, not null.
            var kolsotr = ul == null ? 0 : _context.mgo_kli.AsNoTracking().Where(w => w.UidUl == ul.UidUl && (w.pr_status == 1)).Count();
            rez.CommonData["kolsotr"] = kolsotr;
            rez.CommonData["kxoadres"] = kxo?.kxo_name;

            return rez;
        }
    }
}
