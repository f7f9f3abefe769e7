/*
 * Counts Normal-status employees whose kodkat equals the NoRank qualification, separately for each
 * active mgo_ul record of the BackBone type. Each mgo_ul with a nonzero count gets its own
 * notification, addressed to its inspector login and ids, without the "!!!" prefix. A closing
 * summary with the total across all records has an empty login, is tied to the current mgo_uvd and
 * starts with "!!!", so NotificationsInDbCheckService shows it to every user.
 */
using System;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckEmployeesNoRank : IMyTask
    {
        private NotificationsDbWriterService _notificationWriter;
        public CheckEmployeesNoRank(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }
        public void ExecuteTask()
        {
            // Total across all mgo_ul records, used only for the final summary.
            int nKol = 0;

            var peopleRepos = InjectionKernelHelper.Get<IEmployeesRepository>();
            IOrganizationsRepository uls = InjectionKernelHelper.Get<IOrganizationsRepository>();
            mgo_uvd uvd = InjectionKernelHelper.Get<IUvdRepository>().Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uvdGuid = uvd?.UidUvd;

            //получаем список действующих ЮЛ
            var entUls = uls.Entities
                .Where(o => o.tiporg == (int)mgo_ul.OrganTypesEnum.BackBone && o.pr_status == (int)GlobalDictionary.EntityStatusEnum.Normal).ToList();

            foreach (mgo_ul ul in entUls)
            {
                StringBuilder ssb = new StringBuilder();
                ssb.AppendLine("Кол-во сотр. БЕЗ КВАЛИФИКАЦИИ:");

                // Counted with one query per mgo_ul record; employees in any status other than
                // Normal are ignored even if their kodkat is NoRank.
                int count = peopleRepos.Entities
                    .Where(k => k.UidUl == ul.UidUl && k.pr_status == (int)mgo_kli.PeopleStatus.Normal && k.kodkat == (int)mgo_kli.Qualification.NoRank)
                    .Count();
                if (count > 0)
                {
                    nKol += count;

                    string strOtd = "";
                    // In a regional database the current mgo_uvd name_ao is appended to the line;
                    // if no current mgo_uvd exists, the line ends in " - ".
                    if (DatabaseHelper.IsRegionalDb)
                    {
                        strOtd = " - " + uvd?.name_ao;
                    }
                    ssb.AppendLine(String.Format("{0} - {1}", count, ul.namekrat) + strOtd);
                    // The inspector login routes this per-record notification to one user, but its
                    // text has no "!!!", so the polling service skips it.
                    _notificationWriter.Write(this.GetType().ToString(), ssb.ToString(), ul.inspector, ul.UidUl, ul.UidUvd);
                }
            }

            string ssb1 = "";
            if (nKol > 0)
            {
                ssb1 = String.Format("!!! Кол-во сотрудников без квалификации: {0} чел.", nKol);
            }
            else
            {
                ssb1 = "";
            }
            // Written only when nKol is above zero; for example, per-record counts of 1 and 4 give
            // "5 чел.".
            if (!string.IsNullOrWhiteSpace(ssb1))
            {
                _notificationWriter.Write(this.GetType().ToString(), ssb1, "", null, uvdGuid);
            }
        }
    }
}
