/*
 * Fills print-template fields for one document: its number, plus its start, end and issue dates,
 * each split into day, Russian month and year. It also adds the outgoing number, the parent legal
 * entity's short name, ОГРН and ИНН, and the regular unit's name with its head's post, rank and
 * name. The document is looked up by uidoc, and an empty result comes back when none exists. A
 * missing entity or unit gives placeholder or empty text for the related keys.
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
    public class T107DataSource : ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T107DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();
            var mgo_doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (mgo_doc == null) return data;
            

            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == mgo_doc.ParentUid);

            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);

            // Without a unit the worker list is empty, so bellator is null and the head fields are
            // left empty.
            var allWorkers = uvd == null ? new List<mgo_workers>() : _context.mgo_workers.AsNoTracking().Where(s => s.UidUvd == uvd.UidUvd).ToList();

            // First worker with tip 4 whose arc is false or null.
            var bellator = allWorkers.Where(s => s.tip == 4 && s.arc !=true).ToList().FirstOrDefault();


            

            data.CommonData["LicNum"] = mgo_doc.nomdocstr;
            // Each date is split into separate template fields. A null date is formatted as
            // DateTime.MinValue, which gives day "01" and year "0001".
            data.CommonData["d1"] = mgo_doc.dateot.GetValueOrDefault().ToString("dd");
            data.CommonData["m1"] = mgo_doc.dateot.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y1"] = mgo_doc.dateot.GetValueOrDefault().ToString("yyyy");
            // Placeholder texts stand in for the entity's name and numbers when the legal entity
            // was not found.
            data.CommonData["NameKrat"] = ul != null ? ul.namekrat : "ЧД";
            data.CommonData["ogrn"] = ul != null ? ul.ogrn : "ОГРН";
            data.CommonData["inn"] = ul != null ? ul.inn : "ИНН";
            data.CommonData["d2"] = mgo_doc.datedo.GetValueOrDefault().ToString("dd");
            data.CommonData["m2"] = mgo_doc.datedo.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y2"] = mgo_doc.datedo.GetValueOrDefault().ToString("yyyy");
            data.CommonData["d3"] = mgo_doc.datedoc.GetValueOrDefault().ToString("dd");
            data.CommonData["m3"] = mgo_doc.datedoc.GetValueOrDefault().GetRusMonthStr();
            data.CommonData["y3"] = mgo_doc.datedoc.GetValueOrDefault().ToString("yyyy");
            data.CommonData["IshodNum"] = mgo_doc.anul_nomdocstr;
            data.CommonData["NameBellator"] = uvd != null ? uvd.name_bellator : "";
            data.CommonData["NachDolg"] = bellator != null ? bellator.dolg : "";
            data.CommonData["NachZvan"] = bellator != null ? bellator.zvan : "";
            data.CommonData["NachFio"] = bellator != null ? bellator.GetIOFam() : "";

            return data;
        }
    }
}
