/*
 * Builds the key/value data that fills print templates for a client's document. T46DataSource
 * takes one document id, follows its links from client to organisation, issuing authority, that
 * authority's address and an active worker, then fills CommonData with document details, the
 * recipient fields stored on the document, and the client's data. T47DataSourceDocs takes a list
 * of documents, uses the first one for the header fields, and lists the documents of the same type
 * in a numbered table. Both are read-only: every query uses AsNoTracking, and the inspector fields
 * come from the current user in ProgramContext rather than from the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T46DataSource : ITemplateDataSource
    {
        #region Constants and Fields

        private readonly BellatorContext _context;

        #endregion

        #region Constructors and Destructors

        public T46DataSource(BellatorContext context)
        {
            _context = context;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// An unknown uidoc returns an empty PrintDataWithTables instead of throwing. Each lookup
        /// after that is guarded by the one before it, so a missing link leaves every later value
        /// null. The Common fields are then filled from null values rather than skipped.
        /// </summary>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var ret = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null) return ret;
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            // The documents are sorted by datedoc in descending order, so the newest matching
            // document wins. Its passport text fills klipasp.
            var menLSDoc = kli == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d=>d.datedoc)
                .FirstOrDefault(d => d.ParentUid == kli.UidKli && d.tipdoc == 11 && d.doc_status == 1);
            // Sorting by dateot in descending order selects the most recent active address of this
            // tip. The same pattern is used for the registration, organisation and authority
            // addresses.
            var enbornaddr = kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.tip == 8 && s.ParentUid == kli.UidKli && s.pr_status == 1);
            var reginaddr = kli == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d=>d.dateot).FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli && s.pr_status == 1);
            var ul = kli == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            //Адрес ЮЛ по прописке
            var asul = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == 1);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var adruvd = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // The worker is only non-null when uvd is non-null. This is why the switch branches
            // can use uvd.name_bellator inside a bellator != null check. All workers of the
            // authority are loaded, then filtered in memory for tip 4 and not archived.
            var bellator = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
            // Each recipient field is a separate docrekv row, told apart by its param value. A
            // missing row gives a null value in CommonData.
            var kuda = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 8);
            var komu = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 9);
            var adres = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc && s.param == 10);
            //common
            //данные органа выдачи лицензии
            ret.CommonData["lrrname"] = uvd?.name_bellator;
            ret.CommonData["lrradres"] = adruvd?.addr_full;
            ret.CommonData["lrrfio"] = bellator?.GetIOFam();
            var namedoc = "";
            var vidandoc ="";
            // This is the default position text. When bellator is null, the null position is
            // concatenated as empty, which leaves only the suffix.
            var lrrdolg = bellator?.dolg + " МОЛРР";
            var lrrzvan = "";
            // A null tipdoc, or a type with no case, leaves namedoc, vidandoc and lrrzvan empty
            // and keeps the default lrrdolg.
            if (doc.tipdoc != null) switch ((mgo_docTypi)doc.tipdoc)
            {
                case mgo_docTypi.lprzvmax:
                    namedoc = "свидетельства о присвоении квалификации";
                    vidandoc = ", выдано " + doc.osn_vidana + ", протокол " +
                              doc.osn_seria + " №" + doc.osn_nomdocstr;
                    // These kodkat values replace the generic name set just above. Any other value
                    // keeps the generic name.
                    if (doc.kodkat == 51) namedoc = "свидетельства о присвоении квалификации \"частный охранник 4 разряда\"";
                    if (doc.kodkat == 52) namedoc = "свидетельства о присвоении квалификации \"частный охранник 5 разряда\"";
                    if (doc.kodkat == 53) namedoc = "свидетельства о присвоении квалификации \"частный охранник 6 разряда\"";
                    if (bellator != null)
                    {
                        lrrdolg = bellator.dolg+" "+uvd.name_bellator;
                        lrrzvan = bellator.zvan;
                    }
                    break;
                case mgo_docTypi.lmendoctemp:
                    namedoc = "справки о медицинском обследовании";
                    vidandoc = ", выдана " + doc.vidana;
                    break;
                case mgo_docTypi.lprups40temps:
                    namedoc = "диплома о прохождении специальной подготовки";
                    vidandoc = ", выдан " + doc.vidana;
                    break;
                case mgo_docTypi.lprzddtemps:
                    namedoc = "справки о прохождении дактилоскопии";
                    vidandoc = ", выдана " + doc.vidana;
                    if (bellator != null)
                    {
                        lrrdolg = bellator.dolg + " " + uvd.name_bellator;
                        lrrzvan = bellator.zvan;    
                    }
                    break;
                default:
                    break;
            }
            ret.CommonData["namedoc"] = namedoc;
            // A null datedoc becomes DateTime.MinValue. For example, the text would read "… от 01
            // <month> 0001г." followed by vidandoc, which is empty for types outside the switch.
            ret.CommonData["rekvdoc"] = doc.seria + " № " + doc.nomdocstr + " от " + doc.datedoc.GetValueOrDefault().ToString("dd") + " " +
                                        doc.datedoc.GetValueOrDefault().GetRusMonthStr() + " " +
                                        doc.datedoc.GetValueOrDefault().ToString("yyyy") + "г." + vidandoc;
            ret.CommonData["lrrdolg"] = lrrdolg;
            ret.CommonData["lrrzvan"] = lrrzvan;
            //кодаты документа назначения
            ret.CommonData["kuda"] = kuda?.vl;
            ret.CommonData["komu"] = komu?.vl;
            ret.CommonData["adres"] = adres?.vl;
            //данные клиента
            ret.CommonData["klifio"] = kli?.GetFIO() + ", " + kli?.birthday.GetValueOrDefault().ToShortDateString()+"г.р.";
            ret.CommonData["klipasp"] = menLSDoc?.GetPassportSNDV();
            ret.CommonData["klimestorojd"] = enbornaddr?.addr_full;
            ret.CommonData["kliadresreg"] = reginaddr?.addr_full;
            //данные инспектора
            ret.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            ret.CommonData["insptelefon"] = ProgramContext.CurrentUser.telefon;            
            return ret;
        }
        #endregion
    }

    public class T47DataSourceDocs : ITemplateDataSource
    {
#region Constants and Fields

        private readonly BellatorContext _context;

        #endregion

        #region Constructors and Destructors

        public T47DataSourceDocs(BellatorContext context)
        {
            _context = context;
        }

        #endregion

        #region Public Methods and Operators
        
        /// <summary>
        /// The first document alone decides the client chain, the authority, namedoc and the
        /// position fields. An empty list returns an empty result.
        /// </summary>
        public PrintDataWithTables GetTempladeData(List<mgo_doc> docs)
        {
            var ret = new PrintDataWithTables();
            var doc = docs.FirstOrDefault();
            if (doc == null) return ret;
            var kliul = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == doc.ParentUid);
            var ul = kliul == null ? null : _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kliul.UidUl);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var adruvd = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            var bellator = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);
         // This variable is reused on each table iteration to hold that row's client.
         mgo_kli _kli=null;
            //common
            //данные органа выдачи лицензии
            ret.CommonData["lrrname"] = uvd?.name_bellator;
            ret.CommonData["lrradres"] = adruvd?.addr_full;
            ret.CommonData["lrrfio"] = bellator?.GetIOFam();
            var namedoc = "";
            var lrrdolg = bellator?.dolg + " МОЛРР";
            var lrrzvan = "";
            // Unlike T46, there is no vidandoc and no kodkat refinement here. An extra case
            // handles the choplic type.
            if (doc.tipdoc != null) switch ((mgo_docTypi)doc.tipdoc)
            {
                case mgo_docTypi.lmendoctemp:
                    namedoc = "справки о медицинском обследовании";
                    break;
                case mgo_docTypi.lprups40temps:
                    namedoc = "диплома о прохождении специальной подготовки";
                    break;
                case mgo_docTypi.lprzvmax:
                    namedoc = "свидетельства о присвоении квалификации";
                    if (bellator != null)
                    {
                        lrrdolg = bellator.dolg + " " + uvd.name_bellator;
                        lrrzvan = bellator.zvan;
                    }
                    break;
                case mgo_docTypi.lprzddtemps:
                    namedoc = "справки о прохождении дактилоскопии";
                    if (bellator != null)
                    {
                        lrrdolg = bellator.dolg + " " + uvd.name_bellator;
                        lrrzvan = bellator.zvan;
                    }
                    break;
                case mgo_docTypi.choplic:
                    namedoc = "удостоверения частного охранника";
                    break;
                default:
                    break;
            }
            ret.CommonData["namedoc"] = namedoc;
            ret.CommonData["lrrdolg"] = lrrdolg;
            ret.CommonData["lrrzvan"] = lrrzvan;
            //кодаты документа назначения
            ret.CommonData["kuda"] = "Куда";
            ret.CommonData["komu"] = "Кому";
            ret.CommonData["adres"] = "Адрес";            
            //данные инспектора
            ret.CommonData["inspfio"] = ProgramContext.CurrentUser.GetIOFam();
            ret.CommonData["insptelefon"] = ProgramContext.CurrentUser.telefon;            

            //table
            var destable = new PrintDataTable();
            // "T1c1" serves both as the table key and as the key of the row-number column.
            ret.Tables["T1c1"] = destable;
            int i = 1;
            // Only documents whose tipdoc equals the first document's are listed, and they keep
            // the input order. Because of the ToList, the filtered set is captured before the
            // client lookups run.
            foreach (mgo_doc d in docs.Where(w=>w.tipdoc==doc.tipdoc).ToList())
            {
                _kli=_context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == d.ParentUid);
                if (_kli != null)
                {
                    PrintDataRow dr = new PrintDataRow();
                    // The counter only advances when a row is added, so numbering stays gapless.
                    // For example, with three documents where the second has no client, the rows
                    // are numbered 1 and 2.
                    dr["T1c1"] = i++;
                    // Unlike T46, the birth date here has no "г.р." suffix. A null birthday prints
                    // as DateTime.MinValue's short date.
                    dr["c2"] = _kli.GetFIO() + ", " + _kli.birthday.GetValueOrDefault().ToShortDateString();
                    dr["c3"] = d.seria;
                    dr["c4"] = d.nomdocstr;
                    dr["c5"] = d.datedoc.GetValueOrDefault().ToShortDateString();
                    destable.Rows.Add(dr);
                }
            }
            return ret;
           
        }
        #endregion
    }
}
