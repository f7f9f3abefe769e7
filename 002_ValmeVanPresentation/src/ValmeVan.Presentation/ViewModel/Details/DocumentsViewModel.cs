/*
 * Builds and manages the list of documents shown under a parent record or a parent group document,
 * on top of the shared document view-model base. ApplyFilter narrows the base query, applies
 * optional field filters and, for some grid tags, attaches each document's client record before
 * sorting into EntityItems. ApplyFilter also sets _isGroupView, which DeleteEntity later reads to
 * choose how to delete. After deletions and status changes, EmployesFacade recalculates
 * periodic-check and gun-flag values for the owning client record. The parent view model is then
 * refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Data;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using GalaSoft.MvvmLight.Threading;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Domain.Services.Library;
using ValmeVan.Presentation.ViewModel.Filter;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Adds payment and cross-organisation copy commands, plus filter, delete, status and grouping
    /// overrides, to the document base view model.
    /// </summary>
    public class DocumentsViewModel : DocumentsBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Client repository; ApplyFilter points its Context at the document repository's context
        /// before joining.
        /// </summary>
        private IEmployeesRepository _kliRepos = null;
        /// <summary>
        /// Used only in group view to remove a document from its parent document.
        /// </summary>
        private IDdDocumentsRepository _ddRepos = null;
        /// <summary>
        /// True only while the list holds a parent document's members; DeleteEntity reads it, so
        /// deletion follows the last ApplyFilter run.
        /// </summary>
        private bool _isGroupView = false;

        #endregion // Fields

        #region Commands

        public RelayCommand PaymentCommand { get; private set; }
        public RelayCommand CopyDocInAnotherOrg { get; protected set; }

        #endregion

        #region Constructors

        public DocumentsViewModel(IDocumentsRepository docRepos, 
            IEmployeesRepository kliRepos,
            IDdDocumentsRepository ddRepos,
            IWorkersRepository workRepos,
            IDocPrintService docPrintService) :
            base(docRepos, workRepos, docPrintService)
        {
            _ddRepos = ddRepos;
            _kliRepos = kliRepos;

            // Opens the payment dialog for this view model; enabled only when a selected entity
            // has tipdoc 16, 17 or 19.
            PaymentCommand = new RelayCommand(() =>
            {
                var app = (App)System.Windows.Application.Current;
                app.WndManager.ShowDocPaymentDialog(this);
            },
            () =>
            {
                if (SelectedEntity == null) return false;
                if (SelectedEntity.tipdoc == 17 ||
                    SelectedEntity.tipdoc == 16 ||
                    SelectedEntity.tipdoc == 19)
                    return true;
                return false;

            });
            // Asks for confirmation, then sends the selection to
            // DocumentsFacade.CopyDocToSovmestitel and shows the returned text.
            CopyDocInAnotherOrg = new RelayCommand(() =>
            {
                StringBuilder messbuilder = new StringBuilder();
                messbuilder.AppendLine("Копирование документа этому сотруднику в других ЮЛ.");
                messbuilder.AppendLine("Будет выведен список ЮЛ с информацией о добавлении или существовании данного документа.");
                messbuilder.AppendLine("Продолжить?");

                var app = (App)System.Windows.Application.Current;
                bool result = app.WndManager.ShowQuestionMessage(messbuilder.ToString());
                if (result)
                {
                    
                    // The can-execute check below allows exactly one selected entity, so this list
                    // has one element.
                    string res = InjectionKernelHelper.Get<DocumentsFacade>().CopyDocToSovmestitel(SelectedEntities.ToList());

                    app.WndManager.ShowInfoMessage(res);
                }
            },
            () =>
            {
                // Needs exactly one selected document whose tipdoc is not 14, 16, 48 or 205. The
                // current user must have can_full and must not be an admin, and the program must
                // hold a license.
                if (SelectedEntities == null) return false;
                if (SelectedEntities.Count != 1) return false;
                if (SelectedEntity.tipdoc == 14 ||
                    SelectedEntity.tipdoc == 16 ||
                    SelectedEntity.tipdoc == 48 ||
                    SelectedEntity.tipdoc == 205)
                    return false;
                return ProgramContext.CurrentUser.can_full && !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense;

            });
        }


        #endregion

        #region Методы

        /// <summary>
        /// The base call always receives false, false, whatever the arguments. Only filterByFields
        /// is used here, to add the field filters.
        /// </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // Reset first so a previous group view does not carry over into a normal listing.
            _isGroupView = false;
            base.ApplyFilter(false, false);

            var docs = AllEntitiesQuery;
            // With a parent key, only that parent's documents are kept. Otherwise, a set
            // ParentDocId switches to group view with the list from GetDocsForDocument. With
            // neither, only documents without a parent remain.
            var parentKey = EntityKeyHelper.GetGuidKey(ParentObject, Repository.Context);
            if (parentKey != Guid.Empty)
            {
                docs = docs.Where(i => i.ParentUid == parentKey);
            }
            else
            {
                if (ParentDocId != Guid.Empty)
                {
                    // In group view, docs is replaced by the repository's list rather than
                    // narrowed from AllEntitiesQuery.
                    _isGroupView = true;
                    docs = DocRepos.GetDocsForDocument(ParentDocId);
                }
                else
                    docs = docs.Where(i => i.ParentUid == null);
            }
            // Each filled field adds its own Where clause. Both date bounds are inclusive, so
            // DateAddFrom equal to DateAddTo keeps that exact DateAdd.
            if (filterByFields)
            {
                if (!string.IsNullOrWhiteSpace(MainFilter.nomdocstr))
                {
                    docs = docs.Where(i => i.nomdocstr == MainFilter.nomdocstr);
                }
                if (MainFilter.ProgType != null)
                {
                    docs = docs.Where(i => i.ProgType == MainFilter.ProgType);
                }
                if (AdvancedFilter.DateAddFrom != null)
                {
                    docs = docs.Where(c => c.DateAdd >= AdvancedFilter.DateAddFrom);
                }
                if (AdvancedFilter.DateAddTo != null)
                {
                    docs = docs.Where(c => c.DateAdd <= AdvancedFilter.DateAddTo);
                }

            }
            // The three tags each run a left outer join from ParentUid to UidKli, so a document
            // with no matching client stays in the list with DocClient null. ToList executes the
            // query, DocClient is then set on each document, and AsQueryable lets the sorting
            // below run in memory.
            switch (SelectedSelectorTag)
            {
                case "FirstSelectedTag":
                    // Both sides of the join must come from the same context.
                    _kliRepos.Context = Repository.Context;
                    var k = (from doc in docs
                             join clients in _kliRepos.Entities
                             on doc.ParentUid equals clients.UidKli
                             into _join
                             from c in _join.DefaultIfEmpty()
                             select new { doc, c }).ToList();
                    List<mgo_doc> list = new List<mgo_doc>();
                    foreach (var item in k)
                    {
                        item.doc.DocClient = item.c;
                        list.Add(item.doc);
                    }
                    docs = list.AsQueryable();
                    break;
                case "DataGrid_FromChop":
                    _kliRepos.Context = Repository.Context;
                    // This grid shows only documents with ProgType 1.
                    var l = (from doc in docs.Where(p => p.ProgType == 1)
                             join clients in _kliRepos.Entities
                             on doc.ParentUid equals clients.UidKli
                             into _join
                             from c in _join.DefaultIfEmpty()
                             select new { doc, c }).ToList();
                    List<mgo_doc> list2 = new List<mgo_doc>();
                    foreach (var item in l)
                    {
                        item.doc.DocClient = item.c;
                        list2.Add(item.doc);
                    }
                    docs = list2.AsQueryable();
                    break;
                case "Doc_DataGrid_Act":
                    // This grid shows only documents with doc_status 1.
                    docs = docs.Where(i => i.doc_status == 1);
                    _kliRepos.Context = Repository.Context;
                    var aq = (from kk in docs
                              join clients in _kliRepos.Entities
                              on kk.ParentUid equals clients.UidKli
                              into _join
                              from c in _join.DefaultIfEmpty()
                              select new { doc = kk, c }).ToList();
                    List<mgo_doc> list3 = new List<mgo_doc>();
                    foreach (var item in aq)
                    {
                        item.doc.DocClient = item.c;
                        list3.Add(item.doc);
                    }
                    docs = list3.AsQueryable();
                    break;



                default:
                    break;
            }
            // Newest datedoc comes first. Documents with the same date are ordered by ascending
            // tipdoc.
            docs = docs.OrderByDescending(i => i.datedoc).ThenBy(i => i.tipdoc);
            EntityItems = new ObservableCollection<mgo_doc>(docs);
        }

        /// <summary>
        /// ParentUid is read before deleting because the selection does not survive the delete.
        /// </summary>
        public override void DeleteEntity()
        {
            Guid keydoc = SelectedEntity.ParentUid;
            if (_isGroupView)
            {
                // An empty or null result means success and the list is reloaded. Any other text
                // is shown as a warning.
                string res = _ddRepos.DeleteByParentDocumentIdAndDocumentId(ParentDocId, SelectedEntity.uidoc);
                if (string.IsNullOrEmpty(res))
                {
                    ApplyFilter();
                }
                else
                {
                    var app = (App)System.Windows.Application.Current;
                    app.WndManager.ShowWarningMessage(res);
                }
            }
            else
            {
                base.DeleteEntity();
            }


            // Progress text from the recalculation is marshalled to the UI thread before it sets
            // the main window title.
            Action<string> changeTitleAction = log => DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var app = (App)System.Windows.Application.Current;
                app.WndManager.SetMainTitle(log);
            });

            EmployesFacade patientFacade = InjectionKernelHelper.Get<EmployesFacade>();
            // This query is deferred, so each ToList below runs it again against the repository.
            // Recalculation runs after both delete paths, whether or not the group removal
            // succeeded.
            var listKli = _kliRepos.Entities.Where(k => k.UidKli == keydoc);
            patientFacade.RecalcPeriodicCheckTerm(listKli.ToList(), changeTitleAction);
            patientFacade.RecalcWithGunFlag(listKli.ToList());

            RefreshParentVm();

        }

        /// <summary>
        /// The parent key and type are captured before the base call, whose status change may alter
        /// the selection. The base message is returned unchanged.
        /// </summary>
        public override string StatusCommandExecute(ObservableCollection<mgo_doc> items)
        {
            string mess = "";
            Guid keydoc = SelectedEntity.ParentUid;
            Byte parenttype = SelectedEntity.ParentType;

            mess += base.StatusCommandExecute(items);

            Action<string> changeTitleAction = log => DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var app = (App)System.Windows.Application.Current;
                app.WndManager.SetMainTitle(log);
            });

            // Recalculation and the parent refresh happen only when ParentType is 4. Other parent
            // types just return the base message.
            if (parenttype == 4)
            {
                var patientFacade = InjectionKernelHelper.Get<EmployesFacade>();
                var list = _kliRepos.Entities.Where(k => k.UidKli == keydoc).ToList();
                patientFacade.RecalcPeriodicCheckTerm(list, changeTitleAction);
                patientFacade.RecalcWithGunFlag(list);
                RefreshParentVm();
            }

            return mess;
        }

        /// <summary>
        /// Creating a document needs a parent object key, so it is disabled in group view and in
        /// the parentless listing.
        /// </summary>
        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            var parentKey = EntityKeyHelper.GetGuidKey(ParentObject, Repository.Context);
            return base.CanCreateItem(allowCreateForAdmin) && parentKey != Guid.Empty;
        }

        /// <summary>
        /// Returns true only if the base allows grouping and at least one item has tipdoc 16 or 14.
        /// An empty collection gives false.
        /// </summary>
        public override bool CanCreateGroupDocument(ObservableCollection<mgo_doc> items, bool addToGroup)
        {
            bool canGroup = false;
            if (base.CanCreateGroupDocument(items, addToGroup))
            {
                foreach (mgo_doc item in items)
                {
                    if (item.tipdoc == 16 || item.tipdoc == 14)
                    {
                        canGroup = true;
                        break;
                    }
                }
            }
            return canGroup;
            
        }

        #endregion

        #region KliForCopyDoc

        /// <summary>
        /// Pairs an mgo_kli record with an mgo_ul record.
        /// </summary>
        public class KliForCopyDoc
        {
            public mgo_kli kli { get; set; }
            public mgo_ul ul { get; set; }
        }
        #endregion
    }
}
