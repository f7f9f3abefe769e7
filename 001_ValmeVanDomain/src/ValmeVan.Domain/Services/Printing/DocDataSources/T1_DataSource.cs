/*
 * Gathers the values for one printed form about the organisation whose UidUl matches the argument,
 * reading related people, documents, addresses and sub-records through the shared context. Every
 * query runs first and the results are then copied into CommonData and four tables, though the T2
 * and T4 steps and the licence status lookup still query the context while filling. Values also
 * come from ProgramContext (the current unit's name and the current user). When no organisation
 * matches, an empty PrintDataWithTables is returned at once.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T1DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Every read in this class goes through this context with AsNoTracking, so the entities
        /// loaded here are not tracked by it.
        /// </summary>
        private readonly BellatorContext _context;

        public T1DataSource(BellatorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Apart from the early return, every CommonData key is assigned. A missing related record
        /// gives an empty string, and sometimes null (uladres, licdate, licsrok).
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidUl)
        {
            var data = new PrintDataWithTables();

            var org = _context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == uidUl);
            if(org == null)
                return data;

            // The head person is found through org.NachUidKli. The newest tipdoc 11 document with
            // doc_status 1 is looked up only when that person exists, so rukprikaz stays null
            // otherwise and rukpasp becomes empty.
            var ruk = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == org.NachUidKli);
            mgo_doc rukprikaz = null;
            if (ruk != null)
                rukprikaz = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc)
                    .FirstOrDefault(s => s.tipdoc == 11 && s.doc_status == 1 && s.ParentUid == ruk.UidKli);

            // Takes the address with the latest dateot among those with pr_status 1 and tip 1 or
            // 3. When there is none, region and ultel are empty and uladres is null.
            var address = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s =>
                s.ParentUid == org.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);

            // The newest tipdoc 8 document with doc_status 1 is preferred. The fallback drops the
            // status filter, so a document with another status can be chosen, and the licence text
            // then appends that status.
            var doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == org.UidUl);
            if(doc==null)
                doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == org.UidUl);

            var lic = doc;
            var prmgo = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(w => w.ParentUid == org.UidUl && w.tipdoc == 10 && w.doc_status == 1);
            var otvvoor = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == org.VoorUidKli);
            var otvvoortip = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7027 && s.valsl == org.tiporg);
            
            var kxos = _context.mgo_kxo.AsNoTracking().Where(w=>w.UidUl==org.UidUl && w.pr_status==1).ToList();
            var uches = _context.mgo_uch.AsNoTracking().Where(w => w.UidUl == org.UidUl && w.pr_status == 1).ToList();
            // Count() is done by the query itself, so no rows are loaded for these two totals.
            var servCount = _context.mgo_ohrobj.AsNoTracking().Where(w => w.UidUl == org.UidUl && w.pr_status == 1).Count();
            var erCount = _context.mgo_kli.AsNoTracking().Where(w => w.UidUl == org.UidUl && w.pr_status == 1).Count();


            int pred = 0;
            string predtext = "";
            // Documents are walked oldest first, and each one whose mgo_po record has rezult_cd 3
            // is counted, so predtext ends with the date of the latest counted one. For example,
            // matching documents dated in January and March give pred 2, with predtext set to the
            // March date. Each document costs one extra query.
            foreach (var prd in _context.mgo_doc.AsNoTracking().OrderBy(d => d.datedoc).Where(s => s.tipdoc == 23 && s.ParentUid == org.UidUl).ToList())
            {
                var predData = _context.mgo_po.AsNoTracking().FirstOrDefault(s => s.uidoc == prd.uidoc);
                if(predData!=null)
                    if (predData.rezult_cd == 3)
                    {
                        pred++;
                        predtext = prd.datedoc.GetValueOrDefault().ToShortDateString();
                    }
            }

            string licnomdoc = "";


            data.CommonData["date"] = DateTime.Today.ToShortDateString();
            data.CommonData["ulname"] = org.namekrat;
            // Joins address.obl with the current unit's name_ao, separated by a comma.
            data.CommonData["region"] = address != null
                ? address.obl + ", " + ProgramContext.CurrentUvd.name_ao
                : "";
            data.CommonData["ultip"] = otvvoortip != null ? otvvoortip.rdescf : "";
            data.CommonData["ogrn"] = org.ogrn;
            data.CommonData["inn"] = org.inn;

            licnomdoc = "";
            if (lic != null)
            {
                licnomdoc = lic.nomdocstr + ", " + "выдана " + lic.vidana;
                // A licence with a status other than 1 gets a suffix in parentheses: its label
                // from dictionary 7008 matching doc_status, then dt_status as a short date.
                // Concatenation turns a null label or date into an empty piece.
                if (lic.doc_status != 1)
                    licnomdoc += " (" + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7008 && r.valsl == lic.doc_status).Select(s => s.rdesc).FirstOrDefault() + ", " + lic.dt_status?.ToShortDateString() + ")";
            }
            data.CommonData["licnum"] = licnomdoc;
            // The ?. yields null when dateot is unset, so this key holds null rather than an empty
            // string; the same holds for licsrok.
            data.CommonData["licdate"] = lic != null ? lic.dateot?.ToShortDateString() : "";
            data.CommonData["licsrok"] = lic != null ? lic.datedo?.ToShortDateString() : "";
            data.CommonData["uladres"] = address?.addr_full;

            var t = new PrintDataTable();
            data.Tables["T1c1"] = t;
            int i=1;
            // Rows are numbered from 1 in the order the uches query returned them, because that
            // query has no OrderBy.
            foreach (var u in uches)
            {
                var pr = new PrintDataRow();
                pr["T1c1"] = i++;
                pr["c2"] = u.rname;

                t.Rows.Add(pr);
            }


            data.CommonData["ultel"] = address != null ? address.telefon : "";

            string rk = "";
            if (ruk != null)
                rk = ruk.GetFIO();
            string rkprikaz = "";
            if (rukprikaz != null)
                rkprikaz = rukprikaz.GetPassportSND();

            data.CommonData["ruk"] = rk;
            data.CommonData["rukpasp"] = rkprikaz;
            data.CommonData["ruktel"] = "";

            data.CommonData["otvvoor"] = otvvoor!=null ? otvvoor.GetFIO() : "";
            data.CommonData["otvvoorprikaz"] = prmgo!=null ? prmgo.GetDocSND() : "";
            data.CommonData["otvvoortel"] = "";


            var t2 = new PrintDataTable();
            data.Tables["T2c1"] = t2;
            int j = 1;
            foreach (var ko in kxos)
            {
                var pr = new PrintDataRow();
                // Each KXO gets the newest active tipdoc 19 document. Without one, the label ends
                // in empty parentheses, such as "1. Name ()".
                var doc2 = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 19 && s.doc_status == 1 && s.ParentUid == ko.UidKxo);
                string docc = "";
                if (doc2 != null)
                    docc = doc2.GetDocSND() + " до " + doc2.datedo.GetValueOrDefault().ToShortDateString();
                pr["T2c1"] = j + ". " + ko.kxo_name + " (" + docc + ")"; j++;
                t2.Rows.Add(pr);
            }

            var t3 = new PrintDataTable();
            data.Tables["T3c1"] = t3;
            // Groups this organisation's mgo_kxo_or rows with sostor 0 by orname, sorted by name,
            // and c3 sums kolp per group. For example, two rows named "A" with kolp 2 and 3 give
            // one row with c2 "A" and c3 "5".
            var kxoss = (from o in _context.mgo_kxo_or.AsNoTracking().Where(o => o.mgo_kxo.UidUl == org.UidUl && o.sostor == 0) group o by o.orname into g orderby g.Key select g).Select(g => new { OrName = g.Key, CurentGroup = g });
            int n = 1;
            foreach(var or in kxoss)
            {
                var pr = new PrintDataRow();
                pr["T3c1"] = n++;
                pr["c2"] = or.OrName;
                pr["c3"] = or.CurentGroup.Sum(k => k.kolp).ToString();
                t3.Rows.Add(pr);
            }

            data.CommonData["sotrcount"] = erCount.ToString();
            data.CommonData["ohrobjcount"] = servCount.ToString();
            // With pred 0 this is just "0". With pred 2 it becomes "2" followed by the latest
            // counted date in parentheses.
            data.CommonData["kolpred"] = pred + (pred> 0 ? " (последнее " + predtext+")" : "");


            var t4 = new PrintDataTable();
            data.Tables["T4c1"] = t4;
            // Each chodservice flag that equals true adds one row, numbered 1 to 7 in flag order,
            // labelled from dictionary 7050 with the same value. Without a licence, T4c1 is still
            // registered but empty.
            if (lic != null)
            {
                if (lic.chodservice1 == true)
                {
                    var pr = new PrintDataRow();
                    pr["T4c1"] = "1 " + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7050 && r.valsl == 1).Select(s => s.rdescf).FirstOrDefault();
                    t4.Rows.Add(pr);
                }
                if (lic.chodservice2 == true)
                {
                    var pr = new PrintDataRow();
                    pr["T4c1"] = "2 " + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7050 && r.valsl == 2).Select(s => s.rdescf).FirstOrDefault();
                    t4.Rows.Add(pr);
                }
                if (lic.chodservice3 == true)
                {
                    var pr = new PrintDataRow();
                    pr["T4c1"] = "3 " + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7050 && r.valsl == 3).Select(s => s.rdescf).FirstOrDefault();
                    t4.Rows.Add(pr);
                }
                if (lic.chodservice4 == true)
                {
                    var pr = new PrintDataRow();
                    pr["T4c1"] = "4 " + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7050 && r.valsl == 4).Select(s => s.rdescf).FirstOrDefault();
                    t4.Rows.Add(pr);
                }
                if (lic.chodservice5 == true)
                {
                    var pr = new PrintDataRow();
                    pr["T4c1"] = "5 " + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7050 && r.valsl == 5).Select(s => s.rdescf).FirstOrDefault();
                    t4.Rows.Add(pr);
                }
                if (lic.chodservice6 == true)
                {
                    var pr = new PrintDataRow();
                    pr["T4c1"] = "6 " + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7050 && r.valsl == 6).Select(s => s.rdescf).FirstOrDefault();
                    t4.Rows.Add(pr);
                }
                if (lic.chodservice7 == true)
                {
                    var pr = new PrintDataRow();
                    pr["T4c1"] = "7 " + _context.mgo_slov.AsNoTracking().Where(r => r.nomsl == 7050 && r.valsl == 7).Select(s => s.rdescf).FirstOrDefault();
                    t4.Rows.Add(pr);
                }
            }


            // Appends DateTime.Now in its default string form, which includes the time, unlike the
            // date-only "date" key at the top.
            data.CommonData["insp"] = ProgramContext.CurrentUser.GetIOFam() + ", " + DateTime.Now;
            return data;

        }
    }
}
