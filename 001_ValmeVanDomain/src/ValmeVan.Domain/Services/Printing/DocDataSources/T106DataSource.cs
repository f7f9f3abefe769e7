/*
 * Gathers print fields for one document from the document itself, the mgo_uvd unit reached through
 * the parent mgo_ul row, and one active worker of that unit. It writes the datedo and datedoc
 * parts and anul_nomdocstr. It also writes the unit's name_bellator and the worker's post, zvan
 * and GetIOFam name.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T106DataSource: ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T106DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();

            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);

            if (doc == null)return data;

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var uvd = _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Workers are filtered in memory after loading all rows for the unit. A worker must
            // have the user_post tip shown and an arc of false or null.
            var worker = uvd == null ? null : _context.mgo_workers.AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd)
                .ToList()
                .FirstOrDefault(s => s.tip == (int?) user_post.Сотрудник_Нач_драг_команды && (s.arc ?? false) == false);

            // A null datedo or datedoc falls back to DateTime.MinValue, giving "01" and "0001".
            data.CommonData["d2"] = doc.datedo.GetValueOrDefault().ToString("dd");
            data.CommonData["m2"] = doc.datedo.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y2"] = doc.datedo.GetValueOrDefault().ToString("yyyy");

            data.CommonData["d3"] = doc.datedoc.GetValueOrDefault().ToString("dd");
            data.CommonData["m3"] = doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y3"] = doc.datedoc.GetValueOrDefault().ToString("yyyy");

            data.CommonData["IshodNum"] = doc.anul_nomdocstr;

            // Unlike the chodservice slots of the other sources, a missing unit or worker writes
            // empty strings here, not null.
            data.CommonData["NameBellator"] = uvd != null ? uvd.name_bellator : "";
            data.CommonData["NachDolg"] = worker != null ? worker.dolg_dp : "";
            data.CommonData["NachZvan"] = worker != null ? worker.zvan : "";
            data.CommonData["NachFio"] = worker != null ? worker.GetIOFam() : "";


            return data;
        }
    }
}
