/*
 * Counts weapons whose datekontr is more than fifteen years before today, grouped by active mgo_ul
 * record of the BackBone type. A weapon qualifies only if its mgo_kxo belongs to that mgo_ul, its
 * sostor is 0, and its code_gun matches a gun-code record with one of six listed kindgun_code
 * values. Each mgo_ul with a nonzero count gets a notification for its inspector login. A "!!!"
 * summary with the total has an empty login and is tied to the current mgo_uvd.
 */
using System;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckKontrOtstrel : IMyTask
    {
        private NotificationsDbWriterService _notificationWriter;
        public CheckKontrOtstrel(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }
        public void ExecuteTask()
        {
            // The cutoff is today's date minus fifteen years; because the comparison below is
            // strict, a datekontr exactly fifteen years ago to the day is not counted.
            var tekDate = DateTime.Now.Date.AddYears(-15);

            int nKol = 0;

            IOrganizationsRepository uls = InjectionKernelHelper.Get<IOrganizationsRepository>();
            var weaponsRepos = InjectionKernelHelper.Get<IWeaponsRepository>();
            var gunCodesRepos = InjectionKernelHelper.Get<IGunCodesRepository>();
            mgo_uvd uvd = InjectionKernelHelper.Get<IUvdRepository>().Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uvdGuid = uvd?.UidUvd;

            //получаем список действующих ЮЛ
            var entUls = uls.Entities
                .Where(o => o.tiporg == (int)mgo_ul.OrganTypesEnum.BackBone && o.pr_status == (int)GlobalDictionary.EntityStatusEnum.Normal).ToList();

            // Both repositories are given the same context, so the Join below composes two queries
            // from one context.
            gunCodesRepos.Context = weaponsRepos.Context;

            foreach (mgo_ul ul in entUls)
            {
                StringBuilder ssb = new StringBuilder();
                ssb.AppendLine("Нарушен срок контр. отстрела:");

                var weapons = weaponsRepos.Entities
                    .Where(k => k.mgo_kxo.UidUl == ul.UidUl && k.sostor == 0 && k.datekontr < tekDate);
                // This filter does not depend on the current mgo_ul; it is only a query definition
                // and runs as part of the Count below.
                var gunCodes = gunCodesRepos.Entities
                    .Where(g => g.kindgun_code == 3 || g.kindgun_code == 7 || g.kindgun_code == 9
                             || g.kindgun_code == 14 || g.kindgun_code == 15 || g.kindgun_code == 21);

                // The Join yields one row for each matching weapon and gun-code pair, so a weapon
                // is counted once for each gun-code record that shares its code_gun and has a
                // listed kindgun_code.
                int count = weapons
                    .Join(gunCodes, prod => prod.code_gun, vid => vid.code_gun, (prod, vid) => new { Prod = prod, Vid = vid })
                    .Count();
                if (count > 0)
                {
                    nKol += count;

                    string strOtd = "";
                    if (DatabaseHelper.IsRegionalDb)
                    {
                        strOtd = " - " + uvd?.name_ao;
                    }
                    // Units are reported with the "Ед.:" prefix, for example "Ед.: 4 - namekrat",
                    // plus name_ao in a regional database.
                    ssb.AppendLine(String.Format("Ед.: {0} - {1}", count, ul.namekrat) + strOtd);
                    _notificationWriter.Write(this.GetType().ToString(), ssb.ToString(), ul.inspector, ul.UidUl, ul.UidUvd);
                }
            }

            string ssb1 = "";
            if (nKol > 0)
            {
                ssb1 = String.Format("!!! Нарушен срок контр. отстрела оружия: {0} ед.", nKol);
            }
            else
            {
                ssb1 = "";
            }
            // The summary is written only when nKol is above zero; for example, per-record counts
            // of 4 and 1 give "5 ед.".
            if (!string.IsNullOrWhiteSpace(ssb1))
            {
                _notificationWriter.Write(this.GetType().ToString(), ssb1, "", null, uvdGuid);
            }
        }
    }
}
