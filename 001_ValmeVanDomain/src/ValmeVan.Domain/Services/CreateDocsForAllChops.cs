using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Групповые операции с документами всех ЧОП подразделения (меню главного окна)
    /// </summary>
    public class CreateDocsForAllChops
    {
        /// <summary>
        /// Приглашение на периодическую проверку (mgo_doc.tipdoc), как в EmployesFacade.RecalcWithPriglFlag
        /// </summary>
        private const short TipDocPrigl = 1;

        /// <summary>
        /// Частная охранная организация (mgo_ul.tiporg)
        /// </summary>
        private const short TipOrgChop = 107;

        private readonly BellatorContext _context;
        private readonly IOrganizationsRepository _orgRepos;
        private readonly IEmployeesRepository _kliRepos;
        private readonly IDocumentsRepository _docRepos;
        private readonly IDkDocumentsRepository _dkRepos;
        private readonly DocumentsFacade _docFacade;
        private readonly EmployesFacade _emplFacade;

        public CreateDocsForAllChops(BellatorContext context,
                                     IOrganizationsRepository orgRepos,
                                     IEmployeesRepository kliRepos,
                                     IDocumentsRepository docRepos,
                                     IDkDocumentsRepository dkRepos,
                                     DocumentsFacade docFacade,
                                     EmployesFacade emplFacade)
        {
            _context = context;
            _orgRepos = orgRepos;
            _kliRepos = kliRepos;
            _docRepos = docRepos;
            _dkRepos = dkRepos;
            _docFacade = docFacade;
            _emplFacade = emplFacade;
        }

        /// <summary>
        /// Приглашения на периодическую проверку для действующих ЧОП текущего подразделения: по одному на ЧОП,
        /// в него - действующие сотрудники, срок проверки которых (datepp) в периоде и приглашения на этот срок ещё нет
        /// </summary>
        public void CreatePriglForAllChops(DateTime? dateBegin, DateTime? dateEnd, Action<string> logAction)
        {
            double progress = 0;
            logAction(progress.ToString("F2") + "%");

            var uidUvd = ProgramContext.CurrentUvd.UidUvd;
            var orgs = _orgRepos.Entities.Where(o => o.UidUvd == uidUvd && o.pr_status == 1 && o.tiporg == TipOrgChop).ToList();
            foreach (var org in orgs)
            {
                var uidUl = org.UidUl;
                var klis = _kliRepos.Entities
                    .Where(k => k.UidUl == uidUl && k.pr_status == 1 && k.pr_prigl != true && k.datepp != null
                                && (dateBegin == null || k.datepp >= dateBegin)
                                && (dateEnd == null || k.datepp <= dateEnd))
                    .ToList();
                if (klis.Count > 0)
                {
                    var doc = new mgo_doc
                    {
                        DateAdd = DateTime.Now,
                        ProgType = (short)ProgramContext.ProgramType,
                        inspector = ProgramContext.CurrentUser.login,
                        datedoc = DateTime.Today,
                        doc_status = 1,
                        pr_task = 1,
                        tipdoc = TipDocPrigl,
                        ParentUid = uidUl,
                        ParentType = (byte)AddrDocPrimParentTypes.mgo_ul
                    };
                    doc.nomdocstr = _docFacade.GetNewGroupDocumentNumber(TipDocPrigl, uidUl);
                    _docRepos.AddOrUpdateEntity(doc);
                    foreach (var kli in klis)
                    {
                        _dkRepos.AddOrUpdateEntity(new mgo_dk
                        {
                            uidoc = doc.uidoc,
                            UidKli = kli.UidKli,
                            kodkat = kli.kodkat,
                            vidpp = kli.vidpp,
                            datepp = kli.datepp,
                            PrStatus = 1
                        });
                    }
                    _emplFacade.RecalcWithPriglFlag(klis);
                }
                progress += 100d / orgs.Count;
                logAction(progress.ToString("F2") + "%");
            }
            logAction("100%");
        }

        /// <summary>
        /// Срок проверки в строках приглашений (mgo_dk.datepp), где он не заполнен, - по сотруднику
        /// </summary>
        public void UpdateDatePpInMgoDk(Action<string> logAction)
        {
            double progress = 0;
            logAction(progress.ToString("F2") + "%");

            var rows = (from dk in _context.mgo_dk
                        join d in _context.mgo_doc on dk.uidoc equals d.uidoc
                        where (d.tipdoc == TipDocPrigl || d.tipdoc == 7) && dk.datepp == null && dk.UidKli != null
                        select dk).ToList();
            foreach (var dk in rows)
            {
                var kli = _context.mgo_kli.FirstOrDefault(k => k.UidKli == dk.UidKli);
                if (kli != null)
                {
                    dk.datepp = kli.datepp;
                }
                progress += 100d / rows.Count;
                logAction(progress.ToString("F2") + "%");
            }
            _context.SaveChanges();
            logAction("100%");
        }

        /// <summary>
        /// Ссылки результатов экзаменов на слушателей (mgo_results.UidClient) по прежним числовым ключам
        /// (fk_ClientId = mgo_clients.pk_client), как при обновлении update_mgo_uid_6_clients; в базе без столбца pk_client ссылаться не на что
        /// </summary>
        public void Update_mgo_results_UidClient(Action<string> logAction)
        {
            logAction("0%");
            var pkClientCount = DatabaseHelper.ExecuteScalarCommand(@"SELECT COUNT(*) FROM information_schema.columns
                WHERE table_schema = DATABASE() AND table_name = 'mgo_clients' AND column_name = 'pk_client'");
            if (Convert.ToInt32(pkClientCount) > 0)
            {
                DatabaseHelper.ExecuteNonQueryCommand(@"UPDATE mgo_results u SET u.UidClient =
                    (SELECT o.UidClient FROM mgo_clients o WHERE u.fk_ClientId = o.pk_client)
                    WHERE EXISTS (SELECT 1 FROM mgo_clients o WHERE u.fk_ClientId = o.pk_client)");
            }
            logAction("100%");
        }
    }
}
