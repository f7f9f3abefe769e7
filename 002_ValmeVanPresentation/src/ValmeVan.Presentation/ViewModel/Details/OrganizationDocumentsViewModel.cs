/*
 * Lists, filters and post-processes the documents of the current organization. ApplyFilter starts
 * from the base query. In a parent view it narrows the query to the organization held by the
 * application, then it can apply the service-type check boxes and sorts newest first into
 * EntityItems, which SelectTheseDocuments uses to rebuild the selection. Deleting a document or
 * running the status command resolves organization and employee facades from the injection kernel
 * and recalculates their flags and terms, showing progress in the main window title on the UI
 * thread, then refreshes the parent view model. SlovAO and SlovRegionCode are lookup lists built
 * on first read and cached.
 */
using ValmeVan.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Printing;
using GalaSoft.MvvmLight.Threading;

namespace ValmeVan.Presentation.ViewModel.Details {
    public class OrganizationDocumentsViewModel : DocumentsBaseViewModel {

        private BellatorContext _context;
        private IUvdRepository _uvdRepos;
        private IOrganizationsRepository _orgRepos;
        private IAddressesRepository _addrRepos;
        private IEmployeesRepository _kliRepos;
        private IWeaponRoomsRepository _kxoRepos;
        private ISecuredObjectsRepository _objRepos;

        public List<Guid> PreselectedDocKeys { get; set; }

        private List<mgo_slov> _slovAO;
        public List<mgo_slov> SlovAO
        {
            get
            {
                // The list is built once per view-model instance, so records added to the
                // repository later are not shown until a new instance is created.
                if (_slovAO == null)
                {
                    // Records with an empty UidUvd are skipped, and the rest are sorted by
                    // name_ao.
                    var uds = _uvdRepos.Entities.Where(w => w.UidUvd != Guid.Empty).OrderBy(w => w.name_ao);
                    _slovAO = new List<mgo_slov>();
                    // A leading blank entry keyed by the empty Guid string gives the list a choice
                    // that means no selection.
                    _slovAO.Add(new mgo_slov {rdesc = Guid.Empty.ToString(), rdescf = ""});
                    foreach (var item in uds)
                    {
                        _slovAO.Add(new mgo_slov {rdesc = item.UidUvd.ToString(), rdescf = item.name_ao});
                    }
                }

                return _slovAO;
            }
        }

        private List<mgo_slov> _slovRegionCode;
        public List<mgo_slov> SlovRegionCode
        {
            get
            {
                if (_slovRegionCode == null)
                {
                    // Region code "47" is left out and the rest are sorted by CommissionPp; unlike
                    // SlovAO, this list gets no leading blank entry.
                    var uds =
                        _context.mgo_slovkodregion
                            .Where(w => w.kodregion != "47")
                            .OrderBy(o => o.CommissionPp);
                    _slovRegionCode = new List<mgo_slov>();
                    foreach (var item in uds)
                    {
                        // rdesc carries the region code itself and rdescf the CommissionPp text
                        // shown to the user.
                        _slovRegionCode.Add(new mgo_slov {rdesc = item.kodregion, rdescf = item.CommissionPp});
                    }
                }

                return _slovRegionCode;
            }
        }

        public OrganizationDocumentsViewModel(BellatorContext context,
                                              IUvdRepository uvdRepos,
                                              IOrganizationsRepository orgRepos,
                                              IAddressesRepository addrRepos,
                                              IEmployeesRepository kliRepos,
                                              IWeaponRoomsRepository kxoRepos,
                                              ISecuredObjectsRepository objRepos,
                                              IDocumentsRepository docRepos,
                                              IWorkersRepository workRepos,
                                              IDocPrintService docPrintService)
            : base(docRepos, workRepos, docPrintService) {
            _context = context;
            _uvdRepos = uvdRepos;
            _orgRepos = orgRepos;
            _addrRepos = addrRepos;
            _kliRepos = kliRepos;
            _kxoRepos = kxoRepos;
            _objRepos = objRepos;
        }

        /// <summary>
        /// Besides the base filters, this clears all fifteen service flags (seven chodservice and
        /// eight chddservice) that ApplyFilter reads when filterByFields is true.
        /// </summary>
        public override void ClearFilters() {
            base.ClearFilters();
            MainFilter.chodservice1 = false;
            MainFilter.chodservice2 = false;
            MainFilter.chodservice3 = false;
            MainFilter.chodservice4 = false;
            MainFilter.chodservice5 = false;
            MainFilter.chodservice6 = false;
            MainFilter.chodservice7 = false;
            MainFilter.chddservice1 = false;
            MainFilter.chddservice2 = false;
            MainFilter.chddservice3 = false;
            MainFilter.chddservice4 = false;
            MainFilter.chddservice5 = false;
            MainFilter.chddservice6 = false;
            MainFilter.chddservice7 = false;
            MainFilter.chddservice8 = false;
        }

        /// <summary>
        /// Документы текущей организации (ParentObject); в режиме всей базы - только по фильтру полей
        /// </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false) {
            // Применим фильтр по главному полю
            base.ApplyFilter(false);

            // q stays a composable query and is only run when it is wrapped into EntityItems
            // below.
            var q = AllEntitiesQuery;

            if (IsParentView) {
                // ParentObject is read again from the application on every call, so the list
                // follows whichever organization is current at that moment.
                ParentObject = ((App) Application.Current).CurrentOrganization;

                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn) {
                    // Outside all-database mode, only documents linked to the current
                    // organization's key are kept.
                    q = ParentRowsQuery.OrganizationDocuments(q, ParentObject.GetGuidKey(Repository.Context));
                } else {
                    // The condition i == null matches no document, so in all-database mode the
                    // list stays empty until a field filter is requested.
                    q = filterByFields == false ? q.Where(i => i == null) : q;
                }
            }
            // An unchecked flag (false) adds no condition, and a checked flag requires the
            // document's flag to be set too, so the flags combine with AND. For example, with
            // chodservice1 and chddservice3 checked, only documents with both set are returned.
            if (filterByFields) {
                // виды услуг ЧОО (7050) и ЧДД (7051)
                q = q.Where(i =>
                    (MainFilter.chodservice1 == false || i.chodservice1 == MainFilter.chodservice1)
                    && (MainFilter.chodservice2 == false || i.chodservice2 == MainFilter.chodservice2)
                    && (MainFilter.chodservice3 == false || i.chodservice3 == MainFilter.chodservice3)
                    && (MainFilter.chodservice4 == false || i.chodservice4 == MainFilter.chodservice4)
                    && (MainFilter.chodservice5 == false || i.chodservice5 == MainFilter.chodservice5)
                    && (MainFilter.chodservice6 == false || i.chodservice6 == MainFilter.chodservice6)
                    && (MainFilter.chodservice7 == false || i.chodservice7 == MainFilter.chodservice7)
                    && (MainFilter.chddservice1 == false || i.chddservice1 == MainFilter.chddservice1)
                    && (MainFilter.chddservice2 == false || i.chddservice2 == MainFilter.chddservice2)
                    && (MainFilter.chddservice3 == false || i.chddservice3 == MainFilter.chddservice3)
                    && (MainFilter.chddservice4 == false || i.chddservice4 == MainFilter.chddservice4)
                    && (MainFilter.chddservice5 == false || i.chddservice5 == MainFilter.chddservice5)
                    && (MainFilter.chddservice6 == false || i.chddservice6 == MainFilter.chddservice6)
                    && (MainFilter.chddservice7 == false || i.chddservice7 == MainFilter.chddservice7)
                    && (MainFilter.chddservice8 == false || i.chddservice8 == MainFilter.chddservice8));
            }

            // The newest documents by datedoc come first.
            q = q.OrderByDescending(i => i.datedoc);

            EntityItems = new ObservableCollection<mgo_doc>(q);
        }

        /// <summary>
        /// Nothing happens when EntityItems is null or empty. Keys that are not in the current list
        /// are ignored, and the selection is replaced, not extended.
        /// </summary>
        public void SelectTheseDocuments(List<Guid> docKeys) {
            if (EntityItems != null && EntityItems.Count > 0) {
                var sItems = EntityItems.Where(d => docKeys.Contains(d.uidoc)).ToList();
                SelectedEntities = new ObservableCollection<mgo_doc>(sItems);
            }
        }


        /// <summary>
        /// Creation is refused when the parent has no key, for example when no organization has
        /// been chosen, even if the base check passes.
        /// </summary>
        public override bool CanCreateItem(bool allowCreateForAdmin) {
            var parentKey = ParentObject.GetGuidKey(Repository.Context);
            return base.CanCreateItem(allowCreateForAdmin) && parentKey != Guid.Empty;
        }

        /// <summary> Определяет возможность создания группового документа. </summary>
        public override bool CanCreateGroupDocument(ObservableCollection<mgo_doc> items, bool addToGroup) {
            // The result is true only if the base check passes and at least one item has one of
            // the listed types; the first match is enough.
            var canCgd = false;
            if (base.CanCreateGroupDocument(items, addToGroup)) {
                foreach (var doc in items) {
                    if (doc.tipdoc == 16 /* Журнал ведения дежурства (пользователь) */
                        || doc.tipdoc == 14 /* Журнал ведения дежурства (роты охраны) */
                        || doc.tipdoc == 40 /* Журнал ведения дежурства по ПЦО */
                        || doc.tipdoc == 55 /* Список обслуживающего персонала ПЦО */
                        || doc.tipdoc == 58 /* Список обслуживающего персонала объекта */
                        || doc.tipdoc == 217 /* Анкета */
                        || doc.tipdoc == 17 /* Паспорт безопасности объекта */) {
                            canCgd = true;
                            break;
                    }
                }
            }
            return canCgd;
        }

        /// <summary> Удаление выбранной в данный момент записи </summary>
        public override void DeleteEntity() {
            // The owning key is read before base.DeleteEntity runs, while the selected document is
            // still at hand.
            var keydoc = SelectedEntity.ParentUid;
            base.DeleteEntity();
            var orgFac = InjectionKernelHelper.Get<Domain.Facade.OrganizationsFacade>();
            // Only organizations whose UidUl equals the deleted document's ParentUid are matched;
            // if the parent is not an organization, the resulting list is empty.
            var org = _orgRepos.Entities.Where(k => k.UidUl == keydoc);
            if (org != null) {
                // Recalculation messages may come from another thread, so they are posted to the
                // UI thread before being written into the main window title.
                Action<string> msgLog = (log => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App) Application.Current).WndManager.SetMainTitle(log)));
                orgFac.RecalcWithGunFlag(org.ToList(), msgLog);
                RefreshParentVm();
            }
        }

        public override string StatusCommandExecute(ObservableCollection<mgo_doc> items) {
            var mainError = "";
            // The base errors start the message string returned to the caller; the recalculations
            // below add nothing to it.
            mainError += base.StatusCommandExecute(items);

            Action<string> msgLog = (log => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App) Application.Current).WndManager.SetMainTitle(log)));

            // Документы организации (пересчет оружия организации)
            var docUl = items.FirstOrDefault(w => w.ParentType == (int) TipDokumentaParent.Organization);
            // Документы сотрудника (пересчет срока периодич. проверки сотрудника)
            var docKli = items.FirstOrDefault(w => w.ParentType == (int) TipDokumentaParent.SecurityGuards);

            // Each distinct organization among the organization-owned documents is recalculated
            // once, however many of its documents are in items.
            if (docUl != null) {
                var orgFac = InjectionKernelHelper.Get<Domain.Facade.OrganizationsFacade>();
                var listUidUl =
                    items.Where(w => w.ParentType == (int) TipDokumentaParent.Organization)
                        .Select(s => s.ParentUid).Distinct();
                var listUl = _orgRepos.Entities.Where(k => listUidUl.Contains(k.UidUl)).ToList();
                orgFac.RecalcWithGunFlag(listUl, msgLog);
            }

            // For employee-owned documents, each distinct employee gets the periodic check term
            // recalculated first, then the gun flag.
            if (docKli != null) {
                var gc = InjectionKernelHelper.Get<Domain.Facade.EmployesFacade>();
                var listUidKli =
                    items.Where(w => w.ParentType == (int) TipDokumentaParent.SecurityGuards)
                        .Select(s => s.ParentUid)
                        .Distinct();
                var listKli = _kliRepos.Entities.Where(k => listUidKli.Contains(k.UidKli)).ToList();
                gc.RecalcPeriodicCheckTerm(listKli, msgLog);
                gc.RecalcWithGunFlag(listKli);
            }

            // The parent view model is refreshed even when no item belonged to an organization or
            // an employee.
            RefreshParentVm();

            return mainError;
        }
    }
}
