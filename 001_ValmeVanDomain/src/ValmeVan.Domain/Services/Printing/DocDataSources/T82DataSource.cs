/*
 * Collects the header values and one numbered table for printing a document. It loads the document
 * and its parent mgo_kxo record and returns an empty result if either is missing. It then reads
 * the organization, its uvd unit, and the unit's first non-archived worker with tip 4 to fill the
 * CommonData keys. The table lists that mgo_kxo record's mgo_kxo_or entries with sostor 0, sorted
 * by orname.
 */
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    /// <summary>
    /// Template data source that takes a document id and returns a PrintDataWithTables through
    /// GetTempladeData.
    /// </summary>
    public class T82DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Контекст БД
        /// </summary>
        private readonly BellatorContext _context;

        /// <summary>
        /// Создает источник данных шаблона
        /// </summary>
        /// <param name="context">Контекст БД</param>
        public T82DataSource(BellatorContext context)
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
            // Извлекаем подразделение, к которому относится организация
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            var address = uvd == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(d => d.dateot).FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // работник подразделения с типом 4, не находящийся в архиве
            var workerKli = uvd == null ? null : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList().FirstOrDefault(s => s.tip == 4 && s.arc != true);

            // Built as "<seria> № <nomdocstr> от <short date>г.", using the current culture's
            // short date; a null datedoc prints DateTime.MinValue.
            result.CommonData["rfnum"] = doc.seria + " № " + doc.nomdocstr + " от " + doc.datedoc.GetValueOrDefault().ToShortDateString() + "г.";
            // Если организация не найдена, подставляем "ПРЕДПРИЯТИЕ"
            result.CommonData["ulname"] = ul != null ? ul.namekrat : "ПРЕДПРИЯТИЕ";
            // kxo is known to be non-null at this point, so no fallback is needed.
            result.CommonData["kxoname"] = kxo.kxo_name;
            result.CommonData["datedo"] = doc.datedo.GetValueOrDefault().ToShortDateString() + "г.";
            // A missing worker or unit joins as empty text, leaving just the position, just the
            // unit name, or a single space.
            result.CommonData["uvddolg"] = workerKli?.dolg + " " +uvd?.name_uvd;
            result.CommonData["uvdfio"] = workerKli?.GetIOFam();

            // Only this mgo_kxo record's entries with sostor 0 are listed, sorted by orname.
            var orList = _context.mgo_kxo_or.AsNoTracking().OrderBy(o=>o.orname).Where(w => w.UidKxo == kxo.UidKxo && w.sostor == 0).ToList();

            var dataTable = new PrintDataTable();
            result.Tables["T1c1"] = dataTable;
            // The post-increment numbers the rows 1, 2, 3 in the sorted order.
            int nnn = 1;
            foreach (var mgoKxoOr in orList)
            {
                var row = new PrintDataRow();
                row["T1c1"] = nnn ++;
                // A case-insensitive match on "патрон" adds the quantity, for example kolp 20
                // gives "<orname>, 20 шт.".
                if (mgoKxoOr.orname.ToLower().Contains("патрон"))
                {
                    row["c2"] = mgoKxoOr.orname +", "+mgoKxoOr.kolp +" шт.";
                }
                else
                {
                    row["c2"] = mgoKxoOr.orname;
                }
                
                row["c3"] = mgoKxoOr.gw_orug;
                row["c4"] = mgoKxoOr.orseria + " " + mgoKxoOr.ornomer;
                // Left empty when licnom is blank; otherwise reads "<licnom> от <short licdate>".
                row["c5"] = !string.IsNullOrWhiteSpace(mgoKxoOr.licnom) ? mgoKxoOr.licnom + " от " + mgoKxoOr.licdate.GetValueOrDefault().ToShortDateString() : "";
                dataTable.Rows.Add(row) ;
            }
            return result;
        }
    }
}
