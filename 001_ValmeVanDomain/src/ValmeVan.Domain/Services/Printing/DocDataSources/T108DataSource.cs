/*
 * Fills template fields for a document whose parent is an mgo_kli record. It sets the record's
 * full name, the vidana text, the issue and end dates split into day, Russian month and year, and
 * the head of the unit linked to the record's legal entity. A missing document returns an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T108DataSource : ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T108DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();
            var mgo_doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (mgo_doc == null) return data;
            var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == mgo_doc.ParentUid);
            // The legal entity is reached through the mgo_kli record's UidUl, and the unit through
            // the entity's UidUvd.
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == kli.UidUl);
            var uvd = ul != null ? _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd) : null;

            // With no unit, a Where(false) query yields an empty list, so the filter below finds
            // no head and nach stays empty.
            var allWorkers = (uvd != null ? _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd) : _context.mgo_workers.AsNoTracking().Where(s => false)).ToList();

            // First worker with tip 4 whose arc is false or null; its GetIOFam text fills nach.
            var bellator = allWorkers.Where(s => s.tip == 4 && s.arc != true).ToList().FirstOrDefault();


            data.CommonData["fio"] = kli != null ? kli.GetFIO() : "ФИО";
            data.CommonData["vidan"] = mgo_doc.vidana;
            data.CommonData["nach"] = bellator != null ? bellator.GetIOFam() : "";
            // The first date set comes from datedoc and the second from datedo. Null dates are
            // formatted as DateTime.MinValue.
            data.CommonData["d1"] = mgo_doc.datedoc.GetValueOrDefault().ToString("dd");
            data.CommonData["m1"] = mgo_doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y1"] = mgo_doc.datedoc.GetValueOrDefault().ToString("yyyy");
            data.CommonData["d2"] = mgo_doc.datedo.GetValueOrDefault().ToString("dd");
            data.CommonData["m2"] = mgo_doc.datedo.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y2"] = mgo_doc.datedo.GetValueOrDefault().ToString("yyyy");

            return data;
        }
    }
}
