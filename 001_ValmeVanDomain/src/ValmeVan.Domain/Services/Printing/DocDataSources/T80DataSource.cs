/*
 * Collects the values and two tables that fill a printed form for one document. Each read uses
 * AsNoTracking. The chain runs from the document to its parent mgo_kxo record, then to the
 * organization (mgo_ul), the organization's address and head, the person named in the
 * organization's latest tipdoc 10 document, and the organization's uvd unit with its address and
 * worker. If the document or the mgo_kxo record is missing, the result is returned with no keys.
 * Otherwise every CommonData key is filled, with uppercase placeholder words where an
 * organization-side record is missing. Tables T1c1 and T2c1 receive identical rows built from the
 * document's mgo_kxo_or records.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Template data source that takes a document id and returns a PrintDataWithTables through
    /// GetTempladeData.
    /// </summary>
    public class T80DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Контекст БД
        /// </summary>
        private readonly BellatorContext _context;

        /// <summary>
        /// Создает источник данных шаблона
        /// </summary>
        /// <param name="context">Контекст БД</param>
        public T80DataSource(BellatorContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Собирает данные для печати документа
        /// </summary>
        /// <param name="uidoc">Код документа</param>
        /// <returns></returns>
        public PrintDataWithTables GetTempladeData(System.Guid uidoc)
        {
            // Both early returns hand back this object with no keys set.
            var result = new PrintDataWithTables();
            // берем Документ выдачи из БД
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return result;
            }
            // Извлекаем объект, связанный с документом
            var kxo = _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidKxo == doc.ParentUid);
            if (kxo == null)
            {
                return result;
            }
            // Извлекаем организацию, которой принадлежит объект
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kxo.UidUl);
            // Извлекаем адрес организации
            var addressUl = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
            // Извлекаем руководителя организации
            var kli = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // берем ответственного по последнему приказу организации (тип документа 10)
            var docotvvoor = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 10 && s.ParentUid == ul.UidUl);
            // Stays null when the organization has no tipdoc 10 document, so otvVoorPrikaz falls
            // back to "ОТВЕТСТВЕННЫЙ".
            mgo_kli kliotvvoor = null;
            if (docotvvoor != null)
            {
                // The order document is tied to a person through mgo_dk by uidoc; only the first
                // link is used.
                var keyotvvoor = _context.mgo_dk.AsNoTracking().FirstOrDefault(s => s.uidoc == docotvvoor.uidoc);
                kliotvvoor = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == keyotvvoor.UidKli);
            }
            // Извлекаем подразделение, к которому относится организация
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Takes the unit's address with the latest dateot and applies no tip or pr_status
            // filter, unlike the organization's address.
            var address = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // работник подразделения с типом 4, не находящийся в архиве
            var workerKli = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            // Requisites with param 8 and param 9 feed vidSo and vidSoComment; each falls back to
            // its own placeholder when absent.
            var docrekv8 = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(d => d.uidoc == doc.uidoc && d.param == 8);
            var docrekv9 = _context.mgo_docrekv.AsNoTracking().FirstOrDefault(d => d.uidoc == doc.uidoc && d.param == 9);
            // Unit-side keys become null rather than a placeholder when the unit, address or
            // worker is missing.
            result.CommonData["ClrrName"] = uvd?.name_uvd;
            result.CommonData["ClrrAdres"] = address?.addr_full;
            result.CommonData["ClrrRuk"] = workerKli?.GetFamIO();
            // Если организация не найдена, подставляем "ПРЕДПРИЯТИЕ"
            result.CommonData["ulName"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            result.CommonData["rukFio"] = kli != null ? kli.GetFIO() : "РУКОВОДИТЕЛЬ";
            result.CommonData["rukFamIo"] = kli != null ? kli.GetFamIO() : "РУКОВОДИТЕЛЬ";
            result.CommonData["ulAdres"] = addressUl != null ? addressUl.addr_full : "АДРЕС";
            // Joins the person's full name, the organization address's telefon (or "ТЕЛЕФОН") and
            // GetDocSND of the order document, each separated by ", ".
            result.CommonData["otvVoorPrikaz"] = kliotvvoor != null ? kliotvvoor.GetFIO() + ", " + (addressUl != null ? addressUl.telefon : "ТЕЛЕФОН") + ", " + docotvvoor.GetDocSND() : "ОТВЕТСТВЕННЫЙ";
            // Filled from the organization's address, so it always matches ulAdres.
            result.CommonData["kxoAdres"] = addressUl != null ? addressUl.addr_full : "АДРЕС";
            // Comes from the signed-in user in ProgramContext, not from any record of the
            // document.
            result.CommonData["inspFamIo"] = ProgramContext.CurrentUser.GetFamIO();
            // A null datedoc becomes DateTime.MinValue, giving day "01" and year "0001".
            result.CommonData["d1"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            result.CommonData["m1"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["y1"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");
            // The second date is split into day, month and year the same way as the first.
            result.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            result.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            result.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");
            result.CommonData["vidSo"] = docrekv8?.vl ?? "ВИД СО";
            result.CommonData["vidSoComment"] = docrekv9?.vl ?? "ВИД СО; ДИСТАНЦИЯ";

            // Each record with code_gun above 23 becomes its own row.
            var orList = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == uidoc && o.code_gun > 23).ToList();
            // Records with code_gun 1 are merged by orname. For example, three records with kolp
            // 2, 3 and 5 give one row with 10.
            var al = _context.mgo_kxo_or.AsNoTracking().Where(o => o.uidoc == uidoc && o.code_gun == 1).GroupBy(o=>o.orname).Select(g=> new { OrName = g.Key, CurentGroup = g }).ToList();

            // Passed unchanged to RusSpelledOut for every row.
            var beP = true;
            var pp = 0;
            var dataTable = new PrintDataTable();
            var dataTable2 = new PrintDataTable();
            // Both tables are stored under their keys first and filled below.
            result.Tables["T1c1"] = dataTable;
            result.Tables["T2c1"] = dataTable2;
            foreach (var o in orList)
            {
                // A separate row object is made for each table.
                var row = new PrintDataRow();
                var row2 = new PrintDataRow();

                var codeGun = _context.mgo_gun_code.AsNoTracking().FirstOrDefault(s => s.code_gun == o.code_gun);
                // The dictionary 7030 entry whose valsl equals the kind code gives a lowercased
                // prefix; if there is none, string.Format prints the null prefix as empty text.
                var kggorug = _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == 7030 && (int)s.valsl == codeGun.kindgun_code);
                pp = o.kolp.Value;
                // For kolp 3, the row reads "<prefix> <orname> - 3 (<spelled-out 3>) ед.".
                row["T1c1"] = string.Format("{0} {1} - {2} ({3}) ед.", kggorug?.rdesc.ToLower(), o.orname, pp, RusNumbers.RusSpelledOut(pp, beP));
                row2["T2c1"] = string.Format("{0} {1} - {2} ({3}) ед.", kggorug?.rdesc.ToLower(), o.orname, pp, RusNumbers.RusSpelledOut(pp, beP));
                 dataTable.Rows.Add(row);
                 dataTable2.Rows.Add(row2);
            }
            foreach (var mmm in al)
            {
                var row = new PrintDataRow();
                var row2 = new PrintDataRow();

                // Sum over nullable kolp counts nulls as zero.
                pp = mmm.CurentGroup.Sum(k => k.kolp).Value;
                row["T1c1"] = string.Format("{0} - {1} ({2}) ед.", mmm.OrName, pp, RusNumbers.RusSpelledOut(pp, beP));
                row2["T2c1"] = string.Format("{0} - {1} ({2}) ед.", mmm.OrName, pp, RusNumbers.RusSpelledOut(pp, beP));
                dataTable.Rows.Add(row);
                dataTable2.Rows.Add(row2);
            }
            // Individual rows come first, followed by the grouped code_gun 1 rows.
            return result;
        }
    }
}
