/*
 * Fills print data for a template addressed to an organization: its short name, its head and its
 * address, plus the executor from ProgramContext.CurrentUser and an orname sentence listing the
 * document's mgo_kxo_or rows. The organization comes from the document's ParentUid. Its address is
 * the newest actual one of type FactAdr or YurAdrIndividual, and its head is the mgo_kli record
 * named by NachUidKli. In the item list, rows with code_gun above 23 come first with a lowercased
 * description from dictionary 7030, then rows with code_gun 1 follow by name only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T89DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;
        public T89DataSource(BellatorContext context)
        {
            _context = context;
        }


        /// <summary>
        /// Получение данных для печати
        /// </summary>
        /// <param name="uidoc">Id документа</param>
        /// <returns>База данных для печати</returns>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables returnedPrintData = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            // An unknown id returns an empty PrintDataWithTables, with no keys set.
            if (doc == null) return returnedPrintData;
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            // Unlike the YurAdr lookups, this one accepts FactAdr or YurAdrIndividual, and among
            // matches the latest dateot is chosen.
            var adresUl = ul == null ? null : _context.mgo_address.AsNoTracking()
                .OrderByDescending(s => s.dateot)
                .FirstOrDefault(s =>
                    s.ParentUid == ul.UidUl
                    && (s.tip == (int)FwkLists.mgoAdressList.FactAdr || s.tip == (int)FwkLists.mgoAdressList.YurAdrIndividual)
                    && s.pr_status == (int)FwkLists.prAddrType.actual);
            // The head is looked up only when the organization exists; otherwise the Руководитель
            // placeholder is printed.
            var ulnach = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);


            returnedPrintData.CommonData["ulnamekrat"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            returnedPrintData.CommonData["ulrukfamio"] = (ulnach != null) ? ulnach.GetFamIO() : "Руководитель";
            returnedPrintData.CommonData["uladres"] = (adresUl != null) ? adresUl.addr_full : "АДРЕС";
            // These values depend on whoever is signed in, not on the document.
            returnedPrintData.CommonData["ispfamio"] = ProgramContext.CurrentUser.GetFamIO();
            returnedPrintData.CommonData["isptelefon"] = ProgramContext.CurrentUser.telefon;

            var isTrue = true;


            var orname = "";

            // One counter spans both loops, so commas separate entries from either loop and only
            // the first entry overall has none.
            var i = 0;
            foreach (var o in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun > 23).ToList())
            {

                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == o.code_gun);
                // Each listed row issues two more queries: its code row, then the dictionary 7030
                // entry whose valsl equals that code's kindgun_code.
                var slovGun = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && (int)(s.valsl) == codeGun.kindgun_code);
                if (i == 0)
                {
                    // A row without a dictionary entry contributes no name text, but its quantity
                    // text is still added below.
                    orname += $"{(slovGun != null ? $"{slovGun.rdesc.ToLower()} {o.orname}" : "")}";
                }
                else
                {
                    orname += $", {(slovGun != null ? $"{slovGun.rdesc.ToLower()} {o.orname}" : "")}";
                }

                i++;
                // A null kolp is printed as 0 both in digits and in the words produced by
                // RusNumbers.RusSpelledOut.
                orname = orname + " в количестве " + o.kolp.GetValueOrDefault();
                orname = orname + " (" + RusNumbers.RusSpelledOut(o.kolp.GetValueOrDefault(), isTrue) + ") единиц";

            }

            foreach (var o in _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == doc.uidoc && o.code_gun == 1).ToList())
            {

                if (i == 0)
                {
                    // Rows with code_gun 1 use orname alone, with no description prefix and no
                    // dictionary lookup.
                    orname += $"{o.orname}";
                }
                else
                {
                    orname += $", {o.orname}";
                }

                i++;
                orname = orname + " в количестве " + o.kolp.GetValueOrDefault();
                orname = orname + " (" + RusNumbers.RusSpelledOut(o.kolp.GetValueOrDefault(), isTrue) + ") единиц";

            }

            // The result is an empty string when the document has no rows with a listed code.
            returnedPrintData.CommonData["orname"] = orname;

            return returnedPrintData;
        }

    }
}
