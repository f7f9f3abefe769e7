/*
 * Builds the placeholder values for one print template from a document id. It loads the document,
 * then walks to its parent organisation, that organisation's head person and their newest matching
 * address, and the organisation's uvd record with its workers. Each missing link falls back to an
 * empty string or a fixed placeholder word, so a partial chain still fills every key. The current
 * user's fields are read from the static ProgramContext.CurrentUser, which must be set before
 * GetTempladeData runs.
 */
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T95DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Used only for reads; every query goes through AsNoTracking, so nothing loaded here is
        /// tracked for saving.
        /// </summary>
        private readonly BellatorContext _context;

        public T95DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// When the id matches no document the result has no CommonData keys at all; otherwise the
        /// same fixed set of keys is always written.
        /// </summary>
        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            var res = new PrintDataWithTables();

            //Get ADOC
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);


            if (doc == null) return res;
            //GET UL

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            //GET RUK

            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            mgo_address urrukadr = null;

            // Runs only when a head person was found; ordering by dateot descending makes
            // FirstOrDefault return the newest address with tip 5 and pr_status 1.
            if (ruk != null)
                urrukadr =
                    _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(
                        s => s.tip == 5 && s.ParentUid == ruk.UidKli && s.pr_status == 1);
            //GET UVD

            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // With no uvd record this list is empty rather than null, so the two lookups below get
            // null and their keys fall back to empty strings.
            var searcuvd = uvd != null
                ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList()
                : _context.mgo_workers.Local.Take(0).ToList();
            // The test is != true, so a worker whose arc is null counts as not archived, while arc
            // true is skipped.
            var lrrdp = searcuvd.FirstOrDefault(s => s.tip == 19 && s.arc != true);
            var bellator = searcuvd.FirstOrDefault(s => s.tip == 20 && s.arc != true);
            // These defaults reach the output when pr_task is null or not one of the four handled
            // codes; for example, pr_task 5 leaves all three unchanged.
            string act1 = "ДЕЙСТВИЕ1";
            string act2 = "ДЕЙСТВИЕ2";
            string act3 = "ДЕЙСТВИЕ3";

            if (doc.pr_task != null)
                switch (doc.pr_task)
                {
                    case 2:
                        act1 =
                            "о возможности предоставления лицензии на частную детективную (сыскную) деятельность";
                        act2 = "предоставлении";
                        act3 = "предоставить лицензию";
                        break;
                    case 3:
                        act1 =
                            "о продлении срока действия лицензии на осуществление частной детективной (сыскной) деятельности";
                        act2 = "продлении";
                        act3 = "продлить лицензию";
                        break;
                    case 4:
                        act1 =
                            "о переоформлении лицензии на осуществление частной детективной (сыскной) деятельности";
                        act2 = "переоформлении";
                        act3 = "переоформить лицензию";
                        break;
                    case 8:
                        act1 = "о выдаче дубликата лицензии на осуществление частной детективной (сыскной) деятельности";
                        act2 = "выдаче дубликата";
                        act3 = "выдать дубликат лицензии";
                        break;
                }


            res.CommonData["act1"] = act1;
            res.CommonData["act2"] = act2;
            res.CommonData["act3"] = act3;
            res.CommonData["namelrr"] = uvd != null ? uvd.name_bellator : "";
            res.CommonData["lrrdolg"] = lrrdp != null ? lrrdp.dolg : "";
            res.CommonData["lrrzvan"] = lrrdp != null ? lrrdp.zvan : "";
            res.CommonData["lrrfio"] = lrrdp != null ? lrrdp.GetIOFam() : "";
            // A null datedoc is formatted as default(DateTime) rather than left blank.
            res.CommonData["datedoc"] = doc.datedoc.GetValueOrDefault().GetDateQuoteDay();
            res.CommonData["idolgdp"] = ProgramContext.CurrentUser.dolg_dp;
            res.CommonData["izvandp"] = ProgramContext.CurrentUser.zvan_dp;
            res.CommonData["ifamiodp"] = ProgramContext.CurrentUser.GetFamIO_DP();
            res.CommonData["idolg"] = ProgramContext.CurrentUser.dolg;
            res.CommonData["izvan"] = ProgramContext.CurrentUser.zvan;
            res.CommonData["ifamio"] = ProgramContext.CurrentUser.GetFamIO();
            res.CommonData["iiofam"] = ProgramContext.CurrentUser.GetIOFam();
            // The fixed words stand in for a missing organisation, person or address, so the gap
            // shows in the printed text.
            res.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            res.CommonData["zfio"] = ruk != null ? ruk.GetFIO() : "ГРАЖДАНИН";
            res.CommonData["zadres"] = urrukadr != null ? urrukadr.addr_full : "АДРЕС";
            res.CommonData["vhod"] = doc.GetOsnDocND();
            return res;
        }
    }
}
