/*
 * Builds the placeholder values for an organization registration certificate from a document key.
 * If the document is missing, empty data is returned. Otherwise the document's parent organization
 * leads to its unit, the unit's head, the organization's manager, its addresses, its license and a
 * related record with its own document, and each of these lookups yields null when the
 * organization is absent. The document's link row then leads to a guarded object, whose address,
 * contract, type, senior person and services are read. Coded object fields are turned into Russian
 * labels by switch statements before everything lands in CommonData.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T34DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T34DataSource(BellatorContext context)
        {
            _context = context;
        }


        /// <summary>
        /// Справка о постановки организации на учет
        /// </summary>
        /// <param name="uidoc">ключ документа</param>
        /// <returns>данные шаблона</returns>
        public PrintDataWithTables GetTempladeData(Guid uidoc)
        {
            var data = new PrintDataWithTables();
            var doc = _context.mgo_doc.AsNoTracking().FirstOrDefault(k => k.uidoc == uidoc);
            if (doc == null)
            {
                return data;
            }
            var ul = _context.mgo_ul.AsNoTracking().FirstOrDefault(s => s.UidUl == doc.ParentUid);
            var uvd = ul == null ? null : _context.mgo_uvd.AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Workers of the unit are loaded into memory before filtering; a head worker whose arc
            // flag is null still qualifies.
            var lrruser = uvd == null ? null : _context.mgo_workers
                .AsNoTracking()
                .Where(s => s.UidUvd == uvd.UidUvd)
                .ToList()
                .FirstOrDefault(s => s.tip == (int?)TipWorker.Начальник && s.arc != true);
            var ruk = ul == null ? null : _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == ul.NachUidKli);
            // Only active addresses are considered and the newest by dateot wins; eon accepts tip
            // 1 or 3 and eof accepts tip 2 or 3, so a single tip 3 row can fill both the
            // registered and the actual address keys.
            var eon = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 1 || s.tip == 3) && s.pr_status == (int)ArcStatus.Действующий);
            var eof = ul == null ? null : _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == (int)ArcStatus.Действующий);


            var li = ul == null ? null : _context.mgo_doc.AsNoTracking().OrderByDescending(s => s.datedoc).FirstOrDefault(s => s.tipdoc == (int)tipDoc.лицензия && s.doc_status == (int)ArcStatus.Действующий && s.ParentUid == ul.UidUl);

            // Records with pr_status equal to the active value or to 2 are accepted, and the first
            // one the query returns is used.
            var lkxo = ul == null ? null : _context.mgo_kxo.AsNoTracking().FirstOrDefault(s => s.UidUl == ul.UidUl && (s.pr_status == (int)ArcStatus.Действующий || s.pr_status == 2));
            // uidkxo keeps Guid.Empty unless a record was found, and the rh query below runs
            // either way, unlike the organization lookups guarded by ul == null.
            var uidkxo = Guid.Empty;
            if (lkxo != null)
            {
                uidkxo = lkxo.UidKxo;
            }

            var rh = _context.mgo_doc.AsNoTracking().OrderByDescending(s => s.datedoc).FirstOrDefault(s => s.tipdoc == (int)tipDoc.скзх && s.doc_status == (int)ArcStatus.Действующий && s.ParentUid == uidkxo);



            // The link row for this document gives the object key that drives the object, address,
            // contract, type, senior person and services queries below.
            var dh = _context.mgo_dh.AsNoTracking().FirstOrDefault(s => s.uidoc == doc.uidoc);
            var obj = _context.mgo_ohrobj.AsNoTracking().FirstOrDefault(s => s.UidOhrobj == dh.UidOhrobj);
            var address = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.tip == (int)TipAdress.Объект_ОО && s.ParentUid == obj.UidOhrobj);
            var dog = _context.mgo_doc.AsNoTracking().OrderByDescending(s => s.datedoc).FirstOrDefault(s => s.tipdoc == (int)tipDoc.ДоговорОО && s.ParentUid == obj.UidOhrobj);
            var objtype = _context.mgo_tip_oh.AsNoTracking().FirstOrDefault(s => s.icode == obj.na_cd_tip_oh);
            var objstar = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == obj.UidKli);
            // Only the service codes are fetched; each is then resolved to its rdescf text by a
            // separate dictionary query and appended with a trailing "; ", so two services whose
            // texts are A and B produce "A; B; ".
            var services = _context.mgo_services.AsNoTracking().Where(s => s.UidOhrObj == obj.UidOhrobj).Select(s => s.tip).ToList();
            string strservice = "";
            foreach (var ss in services)
            {
                strservice += _context.mgo_slov.AsNoTracking().FirstOrDefault(s => s.nomsl == (int)NomSprav.s7047_vid_uslug && s.valsl == ss).rdescf + "; ";
            }

            data.CommonData["ishod"] = doc.GetDocSND();
            data.CommonData["date"] = doc.datedoc.GetValueOrDefault().ToShortDateString();

            data.CommonData["uvdname"] = uvd?.name_uvd;
            data.CommonData["lrrname"] = uvd?.name_bellator;
            data.CommonData["lrrdolgdp"] = lrruser?.dolg_dp;
            data.CommonData["lrrfiodp"] = lrruser?.GetIOFam_DP();
            data.CommonData["ulname"] = ul?.namekrat;
            data.CommonData["delonum"] = ul?.delo_num;
            data.CommonData["uladresu"] = eon?.addr_full;
            data.CommonData["uladresf"] = eof?.addr_full;
            data.CommonData["ultelefon"] = eof?.telefon;
            // The manager's position text is looked up only when a manager was found; otherwise
            // rukdolg is an empty string.
            var dolg = ruk != null ? _context.mgo_slov.AsNoTracking().FirstOrDefault(d => d.nomsl == (int)NomSprav.s7016_DolgKli && d.valsl == ruk.dolg) : null;
            data.CommonData["rukdolg"] = dolg != null ? dolg.rdesc : "";
            data.CommonData["rukfio"] = ruk?.GetIOFam();
            // The license and the related document use different formatting helpers, and each
            // falls back to an empty string when no active document was found.
            data.CommonData["lic"] = li != null ? li.GetDocSNDSVna() : "";
            data.CommonData["rxi"] = rh != null ? rh.GetDocSNDS() : "";
            data.CommonData["starshfio"] = objstar?.GetFIO();
            data.CommonData["objname"] = obj?.nameobj;
            data.CommonData["objadres"] = address != null ? address.addr_full : "";
            data.CommonData["dognum"] = dog != null ? dog.nomdocstr : "";
            data.CommonData["dogdate"] = dog != null ? dog.datedoc.GetValueOrDefault().ToShortDateString() : "";
            data.CommonData["objtip"] = objtype != null ? objtype.namekrat : "";
            // A null dateot prints as the short date of DateTime.MinValue.
            data.CommonData["objdateot"] = obj.dateot.GetValueOrDefault().ToShortDateString();
            data.CommonData["objrejim"] = obj.rejim;
            data.CommonData["kp24"] = obj.kolpost24.ToString();
            data.CommonData["kpd"] = obj.kolpostd.ToString();
            data.CommonData["kpn"] = obj.kolpostn.ToString();
            data.CommonData["korv"] = obj.guard_day.ToString();
            data.CommonData["konv"] = obj.guard_night.ToString();
            data.CommonData["kovp"] = obj.guard_sunday.ToString();
            // pr_finans is a string code: "0" to "3" map to financing labels, and anything else,
            // including null, gives an empty string.
            switch (obj.pr_finans)
            {
                case "0":
                    data.CommonData["objfinans"] = "Коммерческий";
                    break;
                case "1":
                    data.CommonData["objfinans"] = "Федеральный";
                    break;
                case "2":
                    data.CommonData["objfinans"] = "Муниципальный";
                    break;
                case "3":
                    data.CommonData["objfinans"] = "Нет данных";
                    break;
                default:
                    data.CommonData["objfinans"] = "";
                    break;
            }
            // Only code "1" has a label here; every other value leaves objmoveor empty.
            switch (obj.pr_move_or)
            {
                case "1":
                    data.CommonData["objmoveor"] = "Передача непосредственно на объекте";
                    break;
                default:
                    data.CommonData["objmoveor"] = "";
                    break;
            }
            // pr_size is numeric: 1 and 2 have labels, and other values give an empty string.
            switch (obj.pr_size)
            {
                case 1:
                    data.CommonData["objsize"] = "Обычный";
                    break;
                case 2:
                    data.CommonData["objsize"] = "Большой";
                    break;
                default:
                    data.CommonData["objsize"] = "";
                    break;
            }
            switch (obj.pr_use)
            {
                case 1:
                    data.CommonData["objsost"] = "Используется";
                    break;
                case 2:
                    data.CommonData["objsost"] = "Строительство";
                    break;
                case 3:
                    data.CommonData["objsost"] = "Остановлен";
                    break;
                default:
                    data.CommonData["objsost"] = "";
                    break;
            }
            // The importance and danger flags below carry text only for code 1.
            switch (obj.pr_vajnoct)
            {
                case 1:
                    data.CommonData["vajnost"] = "Особой важности";
                    break;
                default:
                    data.CommonData["vajnost"] = "";
                    break;
            }
            switch (obj.pr_opasn)
            {
                case 1:
                    data.CommonData["opasnost"] = "Повышенной опасности";
                    break;
                default:
                    data.CommonData["opasnost"] = "";
                    break;
            }
            data.CommonData["objtelefon"] = address != null ? address.telefon : "";
            // oruzh string codes "1" to "4" cover weapons, special means, both or neither; any
            // other value gives an empty string.
            switch (obj.oruzh)
            {
                case "1":
                    data.CommonData["proruzh"] = "Оружие";
                    break;
                case "2":
                    data.CommonData["proruzh"] = "Спец. средства";
                    break;
                case "3":
                    data.CommonData["proruzh"] = "Оружие и спец. средства";
                    break;
                case "4":
                    data.CommonData["proruzh"] = "Без оружия и без спец. средств";
                    break;
                default:
                    data.CommonData["proruzh"] = "";
                    break;
            }
            // The concatenated service texts, with their trailing separator, fill the services
            // key; with no services it stays empty.
            data.CommonData["services"] = strservice;
            return data;
        }
    }
}
