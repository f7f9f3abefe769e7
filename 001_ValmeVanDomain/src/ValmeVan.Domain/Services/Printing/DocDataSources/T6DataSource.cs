/*
 * Builds the placeholder values for one client's print template. It looks up the client's
 * organization, that organization's department, the department's newest address and its active
 * worker of the journal-keeping type. It also reads fixed settings from the document-set table,
 * and address and personal data straight from the client. Each value goes into CommonData under
 * the key the template uses. A lookup that finds nothing leaves a null or empty value instead of
 * stopping, and a null organization makes every department-derived value null too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T6DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Every query below uses AsNoTracking, so the entities read here are not tracked for
        /// saving.
        /// </summary>
        private readonly BellatorContext _context;

        public T6DataSource(BellatorContext context)
        {
            _context = context;
        }
        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables reestrData = new PrintDataWithTables();
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            // The department lookup is guarded on the organization, and the address and worker
            // lookups are guarded on the department, so one missing link nulls everything after
            // it.
            mgo_uvd uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // No address type filter is applied, so the newest address of any type owned by the
            // department wins by dateot.
            var a_uvd = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // All workers of the department are loaded with ToList, then filtered in memory; arc
            // != true lets a null arc count as active, and the first match is taken.
            var lrrwork = uvd == null ? null : (from s in _context.mgo_workers.AsNoTracking()
                           where s.UidUvd == uvd.UidUvd
                           select s).ToList().FirstOrDefault(s => s.tip == (int)TypeIspDoljnost.IstekshiyJurnal & s.arc != true);
            // The whole settings table is read once and searched in memory per type; a type with
            // no row puts null under its key.
            var listdoc = _context.mgo_docset.AsNoTracking().ToList();
            var place1 = listdoc.FirstOrDefault(s => s.tip == (int)TypeDocumentSet.PlaceSetTip1);
            var place2 = listdoc.FirstOrDefault(s => s.tip == (int)TypeDocumentSet.PlaceSetTip2);
            var place3 = listdoc.FirstOrDefault(s => s.tip == (int)TypeDocumentSet.PlaceSetTip3);
            var osnov = listdoc.FirstOrDefault(s => s.tip == (int)TypeDocumentSet.OsnovanieRazmeshenia);
            var inf = listdoc.FirstOrDefault(s => s.tip == (int)TypeDocumentSet.InfoRequestAbout);
            var index = listdoc.FirstOrDefault(s => s.tip == (int)TypeDocumentSet.Postindex);



            string text = "";

            // Общие данные
            reestrData.CommonData["index"] = index?.vl;
            reestrData.CommonData["place1"] = place1?.vl;
            reestrData.CommonData["place2"] = place2?.vl;
            reestrData.CommonData["place3"] = place3?.vl;
            reestrData.CommonData["osnovanie"] = osnov?.vl;
            reestrData.CommonData["inf"] = inf?.vl;
            // CurrentUser is dereferenced directly, so it must be set before this method runs.
            reestrData.CommonData["ispdolg"] = ProgramContext.CurrentUser.dolg;
            reestrData.CommonData["ispdolglrr"] = uvd?.name_bellator;
            reestrData.CommonData["ispzvan"] = ProgramContext.CurrentUser.zvan;
            reestrData.CommonData["ispfio"] = ProgramContext.CurrentUser.GetIOFam();
            reestrData.CommonData["isptelefon"] = ProgramContext.CurrentUser.telefon;
            // ToShortDateString formats with the current culture, so the printed form follows the
            // machine's locale.
            reestrData.CommonData["date"] = DateTime.Today.ToShortDateString();
            reestrData.CommonData["om"] = "Кому";

            reestrData.CommonData["uvdadres"] = a_uvd?.addr_full;
            reestrData.CommonData["postindex"] = a_uvd?.post_index;
            reestrData.CommonData["ron"] = a_uvd?.ron;
            reestrData.CommonData["obl"] = a_uvd?.obl;
            reestrData.CommonData["uvdname"] = uvd?.name_uvd;
            reestrData.CommonData["lrrname"] = uvd?.name_bellator;

            text = "";
            if (uvd != null)
            {
                // A department name containing this marker gets a fixed position text; otherwise
                // the text is the worker's position plus the department name, or stays empty when
                // no worker was found.
                if (uvd.name_bellator.Contains("ЦЛРР")) // Для Москвы свои заморочки
                {
                    text = @"Заместитель начальника отдела КЧОД ЦЛРР Главного управления Росгвардии по г. Москве";
                }
                else
                {
                    if (lrrwork != null)
                    {
                        text = lrrwork.dolg + " " + uvd.name_bellator;
                    }
                }
            }
            reestrData.CommonData["lrrdolg"] = text;
            // Dative position form for the addressee line; empty when there is no worker, even if
            // the department exists.
            reestrData.CommonData["lrrdolgkomu"] = lrrwork != null ? lrrwork.dolg_dp + " " + uvd?.name_bellator : "";

            reestrData.CommonData["lrrzvan"] = lrrwork?.zvan;

            text = "";
            // The same name marker selects a fixed signer name; otherwise the worker's initials
            // and surname, or empty.
            if (uvd != null && uvd.name_bellator.Contains("ЦЛРР")) // Для Москвы свои заморочки
            {
                text = @"И.И. Петров";
            }
            else
            {
                if (lrrwork != null) text = lrrwork.GetIOFam();
            }
            reestrData.CommonData["lrrfio"] = text;
            reestrData.CommonData["klifio"] = kli.GetFIO();
            reestrData.CommonData["klifam"] = kli.f;
            reestrData.CommonData["klinameotch"] = kli.i + " " + kli.o;
            // A missing birthday prints the default DateTime, year 1, rather than an empty value.
            reestrData.CommonData["klidaterojd"] = kli.birthday.GetValueOrDefault().ToShortDateString();
            // Newest birthplace address of the client by dateot; the registration lookup below
            // works the same way with its own type.
            var a_mr = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TypeAddress.MestoRojdenia && s.ParentUid == kli.UidKli);
            reestrData.CommonData["klimestorojd"] = a_mr?.addr_full;
            var a_reg = _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == (int)TypeAddress.Registracia && s.ParentUid == kli.UidKli);
            reestrData.CommonData["kliadresreg"] = a_reg?.addr_full;

            // Состоит на учете
            reestrData.CommonData["ulname"] = ul?.delo_num + "; " + ul?.namekrat;

            return reestrData;
        }
    }

}
