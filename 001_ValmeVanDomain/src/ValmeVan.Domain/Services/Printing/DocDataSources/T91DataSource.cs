/*
 * Fills the CommonData fields for one printed document. It loads the document, the organisation it
 * belongs to, that organisation's latest active address and its head, and its most recent tipdoc 8
 * document. It also loads the first non-archived tip 4 worker of the organisation's own unit, plus
 * a tip 4 worker and an address for the unit referenced by UidUvdlicens. Each field gets a
 * placeholder or empty value when its source row is missing. The "or1" item text is built the same
 * way as in T90DataSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T91DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T91DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var ret = new PrintDataWithTables();

            // If no document has this id, an empty result is returned and none of the queries
            // below run.
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return ret;
            }

            // These stay null unless the unit referenced by UidUvdlicens exists. The k* fields
            // below test them to choose between real values and placeholder texts.
            mgo_workers dolgKomuIssue = null;
            mgo_address adresUvd = null;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);

            // This takes the latest-dateot active address of tip 1 or 3, whereas T90DataSource
            // takes tip 2 or 3.
            var adres = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var rukovoditel = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);

            // This picks the organisation's most recent tipdoc 8 document with doc_status 1. If
            // there is none, the next query takes the most recent tipdoc 8 document of any status.
            // doc1 is therefore null only when ul is missing or the organisation has no tipdoc 8
            // documents at all.
            var doc1 = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == ul.UidUl);
            if (doc1 == null)
            {
                doc1 = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 && s.ParentUid == ul.UidUl);
            }

            // doc4 is the same object as doc1 and supplies datedo, LicNum and datedoc below.
            var doc4 = doc1;

            var komuUvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Workers of the organisation's own unit are loaded into memory. The list is empty
            // when that unit is missing, so the FirstOrDefault below simply yields null.
            var workersIssueArray = komuUvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == komuUvd.UidUvd).ToList();

            // arc != true also accepts workers whose arc is null. The chosen worker fills the lrr*
            // fields.
            var nach = workersIssueArray.FirstOrDefault(s => s.tip == 4 && s.arc != true);



            var komu = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvdlicens);
            if (komu != null)
            {
                // Unlike nach, this takes the first tip 4 worker without checking arc. The address
                // is the latest active tip 16 address of that unit.
                dolgKomuIssue = _context.mgo_workers.AsNoTracking().FirstOrDefault(s => s.UidUvd == komu.UidUvd && s.tip == 4);
                adresUvd = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == 16 && s.ParentUid == komu.UidUvd && s.pr_status == 1);
            }

            var ths = "";


            ret.CommonData["kdolg"] = "Должность";
            if (dolgKomuIssue != null)
            {
                // komu cannot be null here, because dolgKomuIssue is assigned only inside the komu
                // != null branch.
                ret.CommonData["kdolg"] = dolgKomuIssue.dolg_dp + " " + komu.name_bellator;
            }

            ret.CommonData["kzvan"] = "Звание";
            if (dolgKomuIssue != null)
            {
                ret.CommonData["kzvan"] = dolgKomuIssue.zvan_dp;
            }

            ret.CommonData["kfio"] = "ФИО";
            if (dolgKomuIssue != null)
            {
                ret.CommonData["kfio"] = dolgKomuIssue.GetFamIO_DP();
            }

            ret.CommonData["kadres"] = "Не заполнено поле \"МОЛРР\" в Предприятии";
            if (adresUvd != null)
            {
                ret.CommonData["kadres"] = adresUvd.addr_full;
            }

            // A null anul_datedoc becomes DateTime.MinValue before formatting. ToShortDateString
            // and ToLongDateString follow the current culture.
            ret.CommonData["ishdate"] = doc.anul_datedoc.GetValueOrDefault().ToShortDateString();
            ret.CommonData["ishnum"] = doc.anul_nomdocstr;

            ret.CommonData["namekrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            ret.CommonData["namefull"] = ul != null ? ul.namefull : "ПРЕДПРИЯТИЕ";
            ret.CommonData["rukfio"] = rukovoditel != null ? rukovoditel.GetFIO() : "РУКОВОДИТЕЛЬ";
            ret.CommonData["uadres"] = adres != null ? adres.addr_full : "АДРЕС";
            ret.CommonData["vhod"] = doc.GetOsnDocND();
            ret.CommonData["datedo"] = "";
            if (doc4 != null)
            {
                ret.CommonData["datedo"] = doc4.datedo.GetValueOrDefault().ToShortDateString();
            }

            // These fields stay null rather than getting a placeholder when ul is missing.
            ret.CommonData["inn"] = ul?.inn;
            ret.CommonData["ogrn"] = ul?.ogrn;
            ret.CommonData["okpo"] = ul?.okpo;

            ret.CommonData["LicNum"] = doc4 != null ? doc4.nomdocstr : "";
            // Here datedoc is the date of doc4, not of the printed document, and it uses the long
            // date pattern.
            ret.CommonData["datedoc"] = doc4 == null ? "" : doc4.datedoc.GetValueOrDefault().ToLongDateString();

            ret.CommonData["lrrdolg"] = nach != null ? nach.dolg : "";
            ret.CommonData["lrrzvan"] = nach != null ? nach.zvan : "";
            ret.CommonData["lrrfio"] = nach != null ? nach.GetIOFam() : "";

            var genderMale = true;

            ths = "- ";


            // The listing uses the same two passes as T90DataSource. j is shared, so separators
            // come before every item but the first. A missing kind description leaves only the
            // name-less count, and a null kolp prints as 0.
            var vots = _context.mgo_kxo_or.AsNoTracking()
                .Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList();

            var j = 0;

            foreach (var o in vots)
            {
                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(g => g.code_gun == o.code_gun);
                var s = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7030 && d.valsl == codeGun.kindgun_code);
                if (j == 0)
                {
                    ths += s != null ? s.rdesc.ToLower() + " " + o.orname : "";
                }
                else
                {
                    ths = ths + ", " + (s != null ? s.rdesc.ToLower() + " " + o.orname : "");
                }

                j++;
                ths = ths + " в количестве " + o.kolp.GetValueOrDefault();
                ths = ths + " (" + RusNumbers.RusSpelledOut(o.kolp.GetValueOrDefault(), genderMale) + ") единиц";
            }

            // Rows with code_gun 1 are appended by name only, after all rows with code_gun above
            // 23.
            var vot2 = _context.mgo_kxo_or.AsNoTracking()
                .Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).ToList();

            foreach (var o in vot2)
            {
                if (j == 0)
                {
                    ths += o.orname;
                }
                else
                {
                    ths = ths + ", " + o.orname;
                }

                j++;
                ths = ths + " в количестве " + o.kolp.GetValueOrDefault();
                ths = ths + " (" + RusNumbers.RusSpelledOut(o.kolp.GetValueOrDefault(), genderMale) + ") единиц";
            }

            ret.CommonData["or1"] = ths;

            return ret;
        }
    }
}
