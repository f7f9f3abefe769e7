/*
 * Builds header-only print data for a document whose tipdoc is Postanovlenie_UL or
 * Postanovlenie_Kli. The type decides whether the mgo_ul record is reached directly through
 * ParentUid or through the mgo_kli record that ParentUid names. That mgo_ul record then leads to
 * the mgo_uvd record and its newest address. The inspector fields are taken from
 * ProgramContext.CurrentUser, so they describe whoever prints rather than anything stored on the
 * document, and no tables are added.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T30DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T30DataSource(BellatorContext context)
        {
            _context = context;

        }
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            PrintDataWithTables data = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null)
                return data;

            // These stay null or empty for any other tipdoc, so such a document prints without a
            // name, address or uvd name.
            mgo_ul ul = null;
            mgo_kli kli = null;
            mgo_uvd uvd = null;
            mgo_address addr = null;

            string klifio = "";
            string ulname = "";

            switch (doc.tipdoc)
            {
                case (short)ValmeVanDocTypes.Postanovlenie_UL:
                    ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
                    kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
                    if (kli != null)
                    {
                        klifio = kli.GetFIO();

                    }

                    ulname = ul?.namekrat;

                    break;
                case (short)ValmeVanDocTypes.Postanovlenie_Kli:
                    // Here ParentUid names the mgo_kli record, ul is looked up only when that
                    // record exists, and ulname is left empty; ul serves only to reach the mgo_uvd
                    // record.
                    kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
                    ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);

                    if (kli != null)
                    {
                        klifio = kli.GetFIO();
                    }

                    ulname = "";


                    break;
            }

            uvd = ul == null ? null :
                _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Among addresses whose ParentUid is the uvd, the one with the latest dateot is used.
            addr = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot)
                .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);



            data.CommonData["dnum"] = doc.nomdocstr;
            data.CommonData["dnumdate"] = doc.GetDocSND();
            // The date is a two-digit day, the month text from GetRusMonthStr, and a four-digit
            // year followed by "г."; a null datedoc formats default DateTime.
            data.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToString("dd") + " " +
                                      doc.datedoc.GetValueOrDefault().GetRusMonthStr() + " " +
                                      doc.datedoc.GetValueOrDefault().ToString("yyyy") + "г.";
            data.CommonData["klifio"] = klifio;
            data.CommonData["ulname"] = ulname;
            data.CommonData["text"] = doc.vidana;
            data.CommonData["uvdadres"] = addr?.addr_full;
            // Parts are joined with single spaces, so a missing uvd leaves two adjacent spaces
            // where name_bellator would be.
            data.CommonData["inspfio"] = ProgramContext.CurrentUser.dolg + " " +
                                         uvd?.name_bellator + " " +
                                         ProgramContext.CurrentUser.zvan + " " +
                                         ProgramContext.CurrentUser.GetIOFam();
            data.CommonData["insptelefon"] = ProgramContext.CurrentUser.telefon;


            return data;
        }
    }
}
