/*
 * Fills the print-template data for one person record (mgo_kli) by running read-only queries
 * against the shared context and writing every value as a string into result.CommonData; no tables
 * are filled. The person's mgo_ul row is required, and if it is missing an empty result is
 * returned. Otherwise the unit and its address, personal details, three kinds of address,
 * dictionary-decoded codes and summaries of several document kinds are gathered. Where several
 * rows can match, each lookup sorts by date descending and keeps the first.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T10DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Every query below goes through AsNoTracking, so the entities read here are never
        /// attached to this context.
        /// </summary>
        private readonly BellatorContext _context;

        public T10DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            var result =new PrintDataWithTables();

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // Returning here leaves CommonData with no keys at all, not keys holding empty
            // strings.
            if (ul == null) return result;

            var bellator = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // This unit address has no tip filter, so the row with the newest dateot of any type
            // is used.
            var bellatorAdr = bellator == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == bellator.UidUvd);
            // String concatenation treats null as empty, so namekrat "X" with a null delo_num
            // prints "X ()".
            result.CommonData["ulname"] = ul?.namekrat + " (" + ul?.delo_num + ")";
            result.CommonData["lrrname"] = bellator?.name_bellator;
            result.CommonData["lrradres"] = bellatorAdr?.addr_full;
            
            //---общие дата---
            result.CommonData["fio"] = kli.GetFIO();
            // A null birthday becomes default(DateTime) and prints that date, not an empty string.
            result.CommonData["dr"] = kli.birthday.GetValueOrDefault().ToShortDateString();
            var fadre = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip==8 && s.ParentUid == kli.UidKli);//факт адрес
            result.CommonData["mr"] = fadre?.addr_full;
            var padres = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli);//регистрация
            result.CommonData["areg"] = padres?.addr_full;
            var avp = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.tip == 4 && s.ParentUid == kli.UidKli);//проживания 
            result.CommonData["avp"] = avp?.addr_full;
            var nation = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7010 && d.valsl == kli.nation);
            result.CommonData["nation"] = (nation != null ? nation.rdescf : "");
            result.CommonData["inn"] = kli.inn;
            // The phone number comes from the registration address row, so it is null when there
            // is no such row.
            result.CommonData["tel"] = padres?.telefon;
            result.CommonData["priem"] = (kli.dateot !=null ? kli.dateot?.ToShortDateString() : "");
            result.CommonData["uvolen"] = (kli.datedo != null ? kli.datedo?.ToShortDateString() : "");
            // If pr_tipwork is neither "1" nor "2", the "tipwork" key is never set, unlike the
            // other keys, which fall back to "".
            if (kli.pr_tipwork == "1")
            {
                result.CommonData["tipwork"] = "Основное место работы";
            }
            if (kli.pr_tipwork == "2")
            {
                result.CommonData["tipwork"] = "Совместительство";
            }
            // Dictionary lookups select a dictionary by nomsl and a code within it by valsl, and
            // an unmatched code prints "".
            var status = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7035 && d.valsl==kli.pr_status);
            result.CommonData["status"] = (status != null ? status.rdescf : "");
            var tipfl = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7036 && d.valsl == kli.pr_sp);
            result.CommonData["tipfl"] = (tipfl!=null ? tipfl.rdescf : "");
            var dolg = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7016 && d.valsl == kli.dolg);
            // This lookup reads rdesc, while the neighbouring lookups read rdescf.
            result.CommonData["dolg"] = (dolg!=null ? dolg.rdesc : "");
            var predw = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.tipdoc == 205 && d.ParentUid==kli.UidKli);//предыдущее место работы
            result.CommonData["predwork"] = (predw != null ? predw.vidana : "");
            var kat = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7018 && d.valsl == kli.kodkat);
            result.CommonData["kategoria"] = (kat!=null ? kat.rdescf : "");
            var vidpp = _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == 7013 && d.valsl == kli.vidpp);
            result.CommonData["vidpp"] = (vidpp!=null ?vidpp.rdescf : "");
            result.CommonData["srokpp"] = (kli.datepp.HasValue ? kli.datepp.Value.ToShortDateString() : "");
            // The newest document matching either tipdoc value and either doc_status value wins.
            var vipaprik = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d =>  d.ParentUid == kli.UidKli && (d.tipdoc==35 || d.tipdoc==24) && (d.doc_status==1 || d.doc_status==14));
            // Parts are joined with single spaces, so a null seria leaves a leading space.
            result.CommonData["vipiskapp"] = (vipaprik !=null ? vipaprik.seria+" "+ vipaprik.nomdocstr+ " "+vipaprik.datedoc.GetValueOrDefault().ToShortDateString() + " "+ vipaprik.vidana : "");
            var pasp = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 11 && d.doc_status==1);// pasportdata        
            result.CommonData["pasport"] = (pasp != null ? pasp.GetPassportSNDVC() : "");
            var udlo = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && (d.tipdoc==17 ||d.tipdoc==15) && d.doc_status==1);// udolicn          
            // A null datedo leaves an empty slot between two spaces before vidana.
            result.CommonData["udlo"] =(udlo!=null ?udlo.seria+" " + udlo.nomdocstr + " " + udlo.datedoc.GetValueOrDefault().ToShortDateString() + " " + (udlo.datedo !=null ? udlo.datedo.Value.ToShortDateString():"") + " " + udlo.vidana : "");
            // Every matching document is taken, not only the newest, and no sort order is applied.
            var rsla = _context.mgo_doc.AsNoTracking().Where(s => s.ParentUid==kli.UidKli && s.tipdoc==16 && s.doc_status==1).ToList();
            string sla = "";
            foreach (mgo_doc item in rsla)
            {
                // Each entry starts as "number date end". Its optional suffix comes from two more
                // queries per document: mgo_dg by uidoc, then mgo_kxo_or by UidKxoor.
                sla += item.nomdocstr + " " + item.datedoc.GetValueOrDefault().ToShortDateString()+ " " + (item.datedo !=null ? item.datedo.Value.ToShortDateString():"");                
                var keyor = _context.mgo_dg.AsNoTracking().FirstOrDefault(dg => dg.uidoc==item.uidoc);
                if(keyor !=null)
                {
                    var keylist = _context.mgo_kxo_or.AsNoTracking().FirstOrDefault(s => s.UidKxoor == keyor.UidKxoor);
                    if (keylist != null)
                    {
                        sla += ", " + keylist.orseria + " " + keylist.ornomer + " " + keylist.orname;
                    }
                }
                // Every entry ends with "; ", including the last one, so two documents give "A
                // ...; B ...; ". With no documents the value is "".
                sla += "; ";
            }
            result.CommonData["rsla"] = sla;
            var diplom = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc==40 && (d.doc_status==1 || d.doc_status==14));
            result.CommonData["diplom"] = (diplom != null ? diplom.seria + " " + diplom.nomdocstr + " " + diplom.datedoc.GetValueOrDefault().ToShortDateString() + " " + diplom.vidana : "");
            var vkval = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 55 && (d.doc_status == 1 || d.doc_status == 14));
            // This summary ends with osn_vidana, while the other document summaries end with
            // vidana.
            result.CommonData["svidkvalif"] = (vkval != null ? vkval.seria + " " + vkval.nomdocstr + " " + vkval.datedoc.GetValueOrDefault().ToShortDateString() + " " + vkval.osn_vidana : "");
            var lcard = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 14 && (d.doc_status == 1 || d.doc_status == 14));
            result.CommonData["personalcard"] = (lcard != null ? lcard.seria + " " + lcard.nomdocstr + " " + lcard.datedoc.GetValueOrDefault().ToShortDateString() + " " + lcard.vidana : "");
            return result;
        }
    }
}
