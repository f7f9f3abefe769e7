/*
 * Fills template fields for a person record supplied by the caller. The method first finds the
 * organisation whose UidUl matches the person's UidUl. It then adds that organisation's mgo_uvd
 * name, its head's dolg note from mgo_slov list 7016, its newest active actual address, and its
 * INN, OGRN and OKPO. From the person it adds the name, the newest tip 5 address with phone and
 * e-mail, and the series, number and issue details of the newest active tipdoc 11 document. When
 * no organisation matches, nothing is added, including the date.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T121DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T121DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables pdata = new PrintDataWithTables();
            mgo_ul ul = (from s in _context.mgo_ul.AsNoTracking()
                         where s.UidUl == kli.UidUl
                         select s).FirstOrDefault();
            if (ul != null)
            {
                // The date is set inside the block, so it is absent when no organisation was
                // found.
                pdata.CommonData["date"] = DateTime.Today.ToLongDateString();
                mgo_uvd uvd = (from s in _context.mgo_uvd.AsNoTracking()
                               where s.UidUvd == ul.UidUvd
                               select s).FirstOrDefault();
                // The field is null when no mgo_uvd matches ul.UidUvd.
                pdata.CommonData["lrrname"] = uvd?.name_bellator;

                mgo_kli ruk = (from s in _context.mgo_kli.AsNoTracking()
                               where s.UidKli == (ul.NachUidKli)
                               select s).FirstOrDefault();
                // Preset to an empty string so the key exists even when no head or list entry is
                // found; it is overwritten with prim on a match.
                pdata.CommonData["rukdolgdp"] = "";
                if (ruk != default)
                {
                    mgo_slov dolg = (from d in _context.mgo_slov.AsNoTracking()
                                     where (int)d.nomsl == 7016 && d.valsl == ruk.dolg
                                     select d).FirstOrDefault();
                    pdata.CommonData["rukdolgdp"] = dolg != null ? dolg.prim : "";
                }


                pdata.CommonData["ulnamekrat"] = ul?.namekrat;
                pdata.CommonData["ulnamefull"] = ul?.namefull;
                // The query is the same as the actual-address lookup in the T119 source: pr_status
                // 1, tip 2 or 3, newest dateot first; the field is null when nothing matches.
                pdata.CommonData["uladresfakt"] = (from s in _context.mgo_address.AsNoTracking()
                                               where s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) &&
                                                       s.pr_status == 1
                                               orderby s.dateot descending
                                               select s).FirstOrDefault()?.addr_full;

                pdata.CommonData["klifio"] = kli.GetFIO();
                pdata.CommonData["klifamio"] = kli.GetFamIO();
                mgo_address adrReg = (from s in _context.mgo_address.AsNoTracking()
                                      where s.tip == 5 && s.ParentUid == kli.UidKli
                                      orderby s.dateot descending
                                      select s).FirstOrDefault();
                pdata.CommonData["kliadresreg"] = adrReg?.addr_full;
                mgo_doc doc = (from d in _context.mgo_doc.AsNoTracking()
                               where d.ParentUid == kli.UidKli && d.tipdoc == 11 && d.doc_status == 1
                               orderby d.datedoc descending
                               select d).FirstOrDefault();
                // Each of the three passport fields is an empty string when no document exists.
                // pvidan joins the short issue date, "г. " and vidana.
                pdata.CommonData["pser"] = doc != null? doc.seria:"";
                pdata.CommonData["pnumber"] = doc != null ? doc.nomdocstr : "";
                pdata.CommonData["pvidan"] = doc != null ? doc.datedoc.GetValueOrDefault().ToShortDateString() + "г. " + doc.vidana : "";
                pdata.CommonData["inn"] = ul?.inn;
                pdata.CommonData["ogrn"] = ul?.ogrn;
                // A null or empty okpo is replaced by a run of underscores, so the form shows a
                // blank to fill in.
                pdata.CommonData["okpo"] = String.IsNullOrEmpty(ul?.okpo) ? "__________" : ul?.okpo;
                // Phone and e-mail come from the same tip 5 record as kliadresreg and are null
                // when that address is missing.
                pdata.CommonData["klitel"] = adrReg?.telefon;
                pdata.CommonData["kliemail"] = adrReg?.e_mail;
            }
            return pdata;
        }
    }
}
