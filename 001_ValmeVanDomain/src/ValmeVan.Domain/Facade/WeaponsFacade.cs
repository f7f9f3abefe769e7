/*
 * Updates weapon records in the weapons repository. It writes a control-shooting date and act
 * number onto guns, taken either from documents through their linked dg records or from the
 * caller. It also restamps given guns with the current user and time, and copies selected guns
 * into another card. Each method loads or creates one record at a time and saves it through
 * AddOrUpdateEntity, and guns that cannot be found are skipped without error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Facade
{
    public class WeaponsFacade
    {
        private IWeaponsRepository _weaponsRepos;
        private IDgDocumentsRepository _dgDocRespos;

        public WeaponsFacade(IWeaponsRepository weaponsRepos, IDgDocumentsRepository dgDocRespos)
        {
            _weaponsRepos = weaponsRepos;
            _dgDocRespos = dgDocRespos;
        }

        /// <summary>
        /// Занесение сведений о контрольном отстреле на книгу учета в соответствии с документом
        /// </summary>
        public void HandleControlShooting(List<mgo_doc> docs)
        {
            foreach (var doc in docs)
            {
                // Each dg row links this document to one gun by UidKxoor; a document with no links
                // changes nothing.
                var dgs = _dgDocRespos.Entities.Where(dg => dg.uidoc == doc.uidoc);
                foreach (var dg in dgs)
                {
                    var gun = _weaponsRepos.Entities.FirstOrDefault(g => g.UidKxoor == dg.UidKxoor);
                    if (gun != null)
                    {
                        // The document's anul_datedoc and anul_nomdocstr become the gun's
                        // control-shooting date and act number, overwriting any earlier values.
                        gun.datekontr = doc.anul_datedoc;
                        gun.aktkontr = doc.anul_nomdocstr;
                        _weaponsRepos.AddOrUpdateEntity(gun);
                    }
                }
            }
        }

        /// <summary>
        /// Простановка признака контрольного отстрела
        /// </summary>
        public void SetControlShooting(List<mgo_kxo_or> guns, DateTime date, string number)
        {
            foreach (var g in guns)
            {
                // The stored record is looked up from the passed one, so that record is changed
                // and saved; guns not found in the repository are ignored.
                var gun = _weaponsRepos.GetEntityByEntity(g);
                if (gun != null)
                {
                    gun.datekontr = date;
                    gun.aktkontr = number;
                    _weaponsRepos.AddOrUpdateEntity(gun);
                }
            }
        }

        /// <summary>
        /// Проверка признака, что оружие занесена из ЛЧО
        /// </summary>
        public void CheckDataFromChop(List<mgo_kxo_or> guns)
        {
            foreach (var g in guns)
            {
                var gun = _weaponsRepos.GetEntityByEntity(g);
                if (gun != null)
                {
                    // Both timestamps are reset to now, ProgType to 0 and the inspector to the
                    // current user's login, so the gun is recorded as added by this user.
                    gun.DateAdd = DateTime.Now;
                    gun.DateEdit = DateTime.Now;
                    gun.ProgType = 0;
                    gun.inspector = ProgramContext.CurrentUser.login;
                    _weaponsRepos.AddOrUpdateEntity(gun);
                }
            }
        }

        /// <summary>
        /// Creates a new gun record under newUidKxo for each qualifying gun; the source records are
        /// left unchanged, so the gun then exists in both cards.
        /// </summary>
        public void CopyGunToAnotherKxo(List<mgo_kxo_or> guns, Guid newUidKxo)
        {
            foreach (var g in guns)
            {
                // Only guns whose code_gun is 2 or greater than 23 are copied; for example, codes
                // 2 and 24 are copied, while 1 and 23 are skipped without notice.
                if (g.code_gun > 23 || g.code_gun == 2)
                {
                    //назначаем новые данные по картотеке
                    var ko = new mgo_kxo_or()
                    {
                        UidKxoor = Guid.NewGuid(),
                        UidKxo = newUidKxo,
                        sostor = 0,
                        dateot = DateTime.Today,
                        inspector = ProgramContext.CurrentUser.login,
                        DateAdd = DateTime.Now,
                        ProgType = (short) ProgramContext.ProgramType,

                        //переносим данные стволу
                        code_gun = g.code_gun,
                        orname = g.orname,
                        p_use = g.p_use,
                        p_maker = g.p_maker,
                        p_uchet = g.p_uchet,
                        orseria = g.orseria,
                        ornomer = g.ornomer,
                        gw_orug = g.gw_orug,
                        licdate = g.licdate,
                        licnom = g.licnom,
                        kolp = g.kolp,
                        datekontr = g.datekontr,
                        aktkontr = g.aktkontr,
                        pr_arenda = g.pr_arenda,
                        prim = g.prim
                    };

                    // A fresh UidKxoor gives AddOrUpdateEntity a new key. The record gets sostor
                    // 0, dateot today, the current user and the current program type, while the
                    // gun's own details are copied from the source.
                    _weaponsRepos.AddOrUpdateEntity(ko);
                }
            }
        }
    }
}
