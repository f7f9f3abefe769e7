/*
 * Gathers the values for a print template about one mgo_uch record. It looks up that record's
 * parent record and institution, the institution's newest address and its first non-archived
 * type-4 worker. All mgo_docset rows are read once to fill fixed text fields, and the executor
 * fields come from the shared ProgramContext.CurrentUser, which must be set before the call.
 * Recipient position and name switch to fixed text when the institution's name_bellator contains
 * "ЦЛРР". The record's rname is split into surname and given names, and its newest birth and
 * registration addresses are added.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    // Класс для преоброазования
    public class T63DataSource : ITemplateDataSource
    {


        private readonly BellatorContext _context;

        public T63DataSource(BellatorContext context)
        {
            _context = context;
        }


        /// <summary>
        /// uch is dereferenced directly, so it must not be null. Missing parent or institution
        /// records only leave the dependent fields null.
        /// </summary>
        public PrintDataWithTables GetTempladeData(mgo_uch uch)
        {
            PrintDataWithTables res = new PrintDataWithTables();

            // Получаем запись учёта 
            mgo_ul ul = _context.mgo_ul
                     .AsNoTracking().FirstOrDefault(s => s.UidUl == uch.UidUl);
            // Получаем запись учреждения
            mgo_uvd uvd = ul == null ? null : _context.mgo_uvd
                     .AsNoTracking().FirstOrDefault(s => s.UidUvd == ul.UidUvd);
            // Получаем адрес учреждения
            mgo_address uvdAdress = uvd == null ? null : _context.mgo_address
                                         .AsNoTracking()
                                         .OrderByDescending(d => d.dateot)
                                         .FirstOrDefault(s => s.ParentUid == uvd.UidUvd);
            // Получаем директора ЭН
            mgo_workers ens = uvd == null ? null : _context.mgo_workers
                                    .AsNoTracking()
                                    .Where(s => s.UidUvd == uvd.UidUvd)
                                    .ToList()
                                    .FirstOrDefault(s=>s.tip==4 && s.arc!=true);
            //Получаем документ регламентирующий проверку
            var slovs = _context.mgo_docset.AsNoTracking().ToList();
            mgo_docset vpravo = slovs.FirstOrDefault(s => s.tip == 6);
            mgo_docset polnom = slovs.FirstOrDefault(s => s.tip == 7);
            mgo_docset usl = slovs.FirstOrDefault(s => s.tip == 8);
            mgo_docset osnovanie = slovs.FirstOrDefault(s => s.tip == 10);
            mgo_docset info = slovs.FirstOrDefault(s => s.tip == 9);
            mgo_docset index = slovs.FirstOrDefault(s => s.tip == 21);

            string dataKome = "";


            // Выбираем данные для шаблона
            res.CommonData["index"] = index?.vl;
            res.CommonData["place1"] = vpravo?.vl;
            res.CommonData["place2"] = polnom?.vl;
            res.CommonData["place3"] = usl?.vl;
            res.CommonData["osnovanie"] = osnovanie?.vl;
            res.CommonData["inf"] = info?.vl;
            // Данные исполнителя
            res.CommonData["ispdolg"] = ProgramContext.CurrentUser.dolg;
            res.CommonData["ispdolglrr"] = uvd?.name_bellator;
            res.CommonData["ispzvan"] = ProgramContext.CurrentUser.zvan;
            res.CommonData["ispfio"] = ProgramContext.CurrentUser.GetIOFam();
            res.CommonData["isptelefon"] = ProgramContext.CurrentUser.telefon;

            // The printed date is today's date, not a date from the record.
            res.CommonData["date"] = DateTime.Today.ToShortDateString();
            // Кому получатель и адрес куда
            res.CommonData["om"] = "Кому";
            res.CommonData["uvdadres"] = uvdAdress?.addr_full;
            res.CommonData["postindex"] = uvdAdress?.post_index;
            res.CommonData["ron"] = uvdAdress?.ron;
            res.CommonData["obl"] = uvdAdress?.obl;
            res.CommonData["uvdname"] = uvd?.name_uvd;
            res.CommonData["lrrname"] = uvd?.name_bellator;
            // Регистрация
            dataKome = "";
            // lrrdolg is the fixed title when name_bellator contains "ЦЛРР". Otherwise it is the
            // worker's dolg plus the institution name, and "" when either is missing.
            if (uvd != null)
            {
                if (uvd.name_bellator.Contains("ЦЛРР"))
                    dataKome = "Заместитель начальника отдела КЧОД ЦЛРР Главного управления Росгвардии по г. Москве";
                else
                    if (ens != null)
                    dataKome = ens.dolg + " " + uvd.name_bellator;
            }
            res.CommonData["lrrdolg"] = dataKome;
            // lrrdolgkomu ignores the "ЦЛРР" case and always uses the worker's dolg_dp when a
            // worker exists.
            res.CommonData["lrrdolgkomu"] = ens != null ? ens.dolg_dp + " " + uvd?.name_bellator : "";
            res.CommonData["lrrzvan"] = ens?.zvan;
            // dataKome is reset so the name choice below does not inherit the position text.
            dataKome = "";
            if (uvd != null && uvd.name_bellator.Contains("ЦЛРР"))
                dataKome = "И.И. Иванов";
            else
                if (ens != null)
                dataKome = ens.GetIOFam();
            res.CommonData["lrrfio"] = dataKome;

            // Данные клиента                                                   
            // Начальник  
            try
            {
                string[] fio = uch.rname.TrimStart().Split(' ');
                if (fio.Length >= 1)
                {
                    res.CommonData["klifam"] = fio[0];
                    if (fio.Length >= 3)
                    {
                        res.CommonData["klinameotch"] = fio[1] + " " + fio[2];
                    }
                    else if (fio.Length == 2)
                    {
                        res.CommonData["klinameotch"] = fio[1];
                    }
                    else if (fio.Length == 1)
                    {
                        res.CommonData["klinameotch"] = "";
                    }
                }
            }
            catch (Exception)
            {
            }

            // A missing birthday prints DateTime.MinValue's short date.
            res.CommonData["klidaterojd"] = uch.birthday.GetValueOrDefault().ToShortDateString();
            mgo_address bornaddr = _context.mgo_address
                                        .AsNoTracking().OrderByDescending(d => d.dateot)
                                        .FirstOrDefault(s => s.tip == 14 && s.ParentUid == uch.UidUch);
            res.CommonData["klimestorojd"] = bornaddr?.addr_full;
            // Tips 9 and 10 compete together, and the newest by dateot wins whichever tip it has.
            mgo_address regaddr = _context.mgo_address
                                        .AsNoTracking().OrderByDescending(d => d.dateot)
                                        .FirstOrDefault(s =>
                                                        (s.tip == 9 || s.tip == 10) &&
                                                        s.ParentUid == uch.UidUch);
            res.CommonData["kliadresreg"] = regaddr?.addr_full;
            // Данные учета
            res.CommonData["ulname"] = ul?.delo_num + "; " + ul?.namekrat;

            return res;
        }
    }
}
