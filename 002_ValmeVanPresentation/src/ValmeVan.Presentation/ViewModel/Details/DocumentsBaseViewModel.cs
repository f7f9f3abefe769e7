/*
 * Backs a document list and detail view for mgo_doc records: it extends the generic details base
 * with cached lookup lists, commands that run batch operations on selected documents, a
 * document-creation path that checks the chosen type against the parent organisation, and
 * printing. Lookup lists are built on first access and kept in static fields, so every instance
 * shares them once built. The commands take the grid's selected documents, narrow them to the
 * document kind each operation handles, and hand them to a facade resolved from
 * InjectionKernelHelper. Printing chooses a template, then either prints the whole list at once or
 * only its first document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Entities.Helpers;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Extensions.Dafaults;
using ValmeVan.Domain.Extensions.Wrappers;
using ValmeVan.Domain.Filters;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Domain.Times;
using ValmeVan.Presentation.Controls.DataGridService;
using ValmeVan.Presentation.ViewModel.Details.Errors;
using ValmeVan.Resources;
using ValmeVan.Domain.Facade;
using ValmeVan.Presentation.ViewModel.Dicts.Base;
using ValmeVan.Presentation.ViewModel.Report;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Document view model; the entity type is fixed to mgo_doc and selection state such as
    /// SelectedEntity and SelectedEntities comes from DetailsBaseViewModel.
    /// </summary>
    public class DocumentsBaseViewModel : DetailsBaseViewModel<mgo_doc>, IDocuments, IParentView, IDetailsWithKey
    {
        #region Repositories

        /// <summary>
        /// Static and reassigned by every constructor, so the static PrintDocs and
        /// CreatePrintDocumentAndShow use the service passed to the most recently constructed
        /// instance.
        /// </summary>
        private static IDocPrintService _docPrintService;
        private IWorkersRepository _workRepos;
        #endregion
        #region IDocuments Members
        /// <summary>
        /// The same repository is also passed to the base constructor; this field keeps a typed
        /// reference for DocRepos.
        /// </summary>
        private IDocumentsRepository _docRepos;

        public IDocumentsRepository DocRepos
        {
            get { return _docRepos; }
            set { _docRepos = value; }
        }

        public Guid CurrentKey
        {
            get
            {
                // Returns Guid.Empty when nothing is selected, so callers must treat Guid.Empty as
                // no current document.
                return SelectedEntity != null ? SelectedEntity.uidoc : Guid.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Settable context for the view; CreateItem reads ParentObject to choose which creation
        /// dialog and which checks apply.
        /// </summary>
        public Guid ParentDocId { get; set; }
        public object ParentObject { get; set; }
        /// <summary>
        /// Holds the valsl of the document type chosen in CreateItem and is assigned just before
        /// base.CreateItem runs.
        /// </summary>
        public short SelectedNewTipDoc { get; set; }

        #region Словари

        private static List<mgo_slov> _slovKodKat;

        public List<mgo_slov> SlovKodKat
        {
            // Built once from MainDict.Entities where nomsl matches, then reused; later changes to
            // the dictionary are not reflected until the process restarts.
            get { return _slovKodKat ?? (_slovKodKat = MainDict.Entities.Where(r=>r.nomsl == 7034).ToList()); }
        }

        private static List<mgo_slov> _slovKodKatFiltr;

        public List<mgo_slov> SlovKodKatFiltr
        {
            // Unlike SlovKodKat, this list also drops entries whose arc flag is true.
            get { return _slovKodKatFiltr ?? (_slovKodKatFiltr = MainDict.Entities.Where(r => r.nomsl == 7018 && r.arc == false).ToList()); }
        }

        private static List<mgo_slov> _slovVidPP;

        public List<mgo_slov> SlovVidPP
        {
            // Ordering by rdesc happens before filtering, so the cached list keeps that order.
            get { return _slovVidPP ?? (_slovVidPP = MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7013 && r.arc == false).ToList()); }
        }

        private static List<mgo_slov> _slovInspector;

        public List<mgo_slov> SlovInspector
        {
            get
            {
                if (_slovInspector == null)
                {
                    // Uses the workers repository of whichever instance first reads this property;
                    // only workers with a login are listed, ordered by the f field.
                    var result = _workRepos.Entities.Where(w => w.login != null).OrderBy(w => w.f);
                    var result2 = new List<mgo_slov>();
                    foreach (var r in result)
                    {
                        // Each worker becomes a synthetic mgo_slov carrying only rdesc and rdescf,
                        // both set to GetFIO, so other fields of these entries keep their
                        // defaults.
                        result2.Add(new mgo_slov() { rdesc = r.GetFIO(), rdescf = r.GetFIO() });
                    }
                    _slovInspector = result2;
                }
                return _slovInspector;
            }
        }

        private static List<mgo_slov> _slovInspectorAdd;

        public List<mgo_slov> SlovInspectorAdd
        {
            get
            {
                if (_slovInspectorAdd == null)
                {
                    // Same worker selection as SlovInspector, but kept in a separate cache and
                    // labelled with GetFamIO instead of GetFIO.
                    var result = _workRepos.Entities.Where(w => w.login != null).OrderBy(w => w.f);
                    var result2 = new List<mgo_slov>();
                    foreach (var r in result)
                    {
                        result2.Add(new mgo_slov() { rdesc = r.GetFamIO(), rdescf = r.GetFamIO() });
                    }
                    _slovInspectorAdd = result2;
                }
                return _slovInspectorAdd;
            }
        }

        private static List<mgo_slov> _progTypes;

        public List<mgo_slov> SlovProgTypes
        {
            get { return _progTypes ?? (_progTypes = MainDict.Entities.Where(r=>r.nomsl == 7053).ToList()); }
        }

        private static List<mgo_slov> _slovMedForma;

        public List<mgo_slov> SlovMedForma
        {
            get { return _slovMedForma ?? (_slovMedForma = MainDict.Entities.Where(r => r.nomsl == 7057).ToList()); }
        }

        private static List<mgo_slov> _slovTipDoc;

        public List<mgo_slov> SlovTipDoc
        {
            get
            {
                if(_slovTipDoc == null)
                {
                    // Ordered by rdescf, unlike the neighbouring lists, which order by rdesc.
                    _slovTipDoc = MainDict.Entities.OrderBy(o => o.rdescf).Where(r => r.nomsl == 7003).ToList();
                }
                return _slovTipDoc;
            }
        }

        private static List<mgo_slov> _slovTipOrg;

        public List<mgo_slov> SlovTipOrg
        {
            get
            {
                if (_slovTipOrg == null)
                {
                    // Keeps only entries whose arc flag is false, ordered by rdesc.
                    _slovTipOrg = MainDict.Entities.OrderBy(o => o.rdesc).Where(r => r.arc == false && r.nomsl == 7027).ToList();
                }
                return _slovTipOrg;
            }
        }

        private static List<mgo_slov> _slovDocStatus;

        public List<mgo_slov> SlovDocStatus
        {
            get
            {
                if (_slovDocStatus == null)
                {
                    _slovDocStatus = MainDict.Entities.OrderBy(o => o.rdesc).Where(r => r.nomsl == 7008).ToList();
                }
                return _slovDocStatus;
            }
        }

        private static List<mgo_slov> _slovBookingStatus;

        public List<mgo_slov> SlovBookingStatus
        {
            get
            {
                if (_slovBookingStatus == null)
                {
                    _slovBookingStatus = MainDict.Entities.OrderBy(o => o.rdesc).Where(r => r.nomsl == 7052).ToList();
                }
                return _slovBookingStatus;
            }
        }

        private static List<mgo_slov> _slovTipTask;

        public List<mgo_slov> SlovTipTask
        {
            get { return _slovTipTask ?? (_slovTipTask = MainDict.Entities.Where(r => r.nomsl == 7017).ToList()); }
        }

        /// <summary>
        /// Not cached: every read queries MainDict again and returns the first matching entry with
        /// arc false, nomsl 7050 and the given valsl, or null if there is none.
        /// </summary>
        public mgo_slov TypeOfServiceChod1
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 1).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChod2
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 2).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChod3
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 3).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChod4
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 4).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChod5
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 5).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChod6
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 6).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChod7
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 7).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Same pattern as the TypeOfServiceChod properties but against nomsl 7051, with valsl 1 to
        /// 8.
        /// </summary>
        public mgo_slov TypeOfServiceChdd1
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 1).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChdd2
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 2).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChdd3
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 3).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChdd4
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 4).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd5
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 5).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd6
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 6).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd7
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 7).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd8
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 8).Select(s => s).FirstOrDefault();
            }
        }

        #endregion

        #region Команды ПП

        /// <summary>
        /// Each command takes the selected documents as its parameter; each CanExecute predicate
        /// returns false for a null collection.
        /// </summary>
        public RelayCommand<ObservableCollection<mgo_doc>> HandleControlShootingCommand { get; protected set; }
        public RelayCommand<ObservableCollection<mgo_doc>> HandleZaklAnnulRslaCommand { get; protected set; }
        public RelayCommand<ObservableCollection<mgo_doc>> HandleZayPpToKommissCommand { get; protected set; }
        public RelayCommand<ObservableCollection<mgo_doc>> CheckDataFromChopCommand { get; protected set; }

        #endregion Команды ПП

        public DocumentsBaseViewModel(IDocumentsRepository docRepos, IWorkersRepository workRepos, IDocPrintService docPrintService)
            : base(docRepos)
        {
            _docRepos = docRepos;
            _workRepos = workRepos;
            _docPrintService = docPrintService;

            //Контрольная отстрелка
            HandleControlShootingCommand = new RelayCommand<ObservableCollection<mgo_doc>>(
                (items) =>
                {
                    // The busy flag is raised on the calling thread before the worker starts and
                    // cleared only in RunWorkerCompleted, which covers both success and failure.
                    ViewModelLocator.MainStatic.IsBusy = true;
                    var df = InjectionKernelHelper.Get<WeaponsFacade>();
                    var bw = new BackgroundWorker();
                    bw.DoWork +=
                        (s, e) => {
                            // Only documents with tipdoc 29 are passed on. For a selection with
                            // tipdoc values 29, 4 and 29, two documents are handled; the command
                            // stays disabled unless at least one has tipdoc 29.
                            df.HandleControlShooting(items.Where(i => i.tipdoc == 29).ToList());
                            ((App)App.Current).WndManager.ShowInfoMessage("Обработка прошла успешно.");
                        };

                    bw.RunWorkerCompleted += (s, e) =>
                    {
                        ViewModelLocator.MainStatic.IsBusy = false;
                        // An exception raised in DoWork reaches this handler through e.Error and
                        // is thrown again here, after IsBusy has been reset.
                        if (e.Error != null)
                            throw e.Error;
                    };

                    bw.RunWorkerAsync();
                },
                (items) => items != null && items.Count(i => i.tipdoc == 29) > 0);

            //Закл.(аннул.) РЛА
            HandleZaklAnnulRslaCommand = new RelayCommand<ObservableCollection<mgo_doc>>(
                (items) =>
                {
                    // The status dialog runs first; if it is not confirmed, nothing is started and
                    // the busy flag is never set.
                    var result = WndManager.ShowSelectRslaStatusDialog();
                    if (result.OkResult)
                    {
                        var rslaStatus = result.Status;

                        var df = InjectionKernelHelper.Get<DocumentsFacade>();

                        // Status and facade are captured before the worker starts, so the
                        // background code uses only these locals and the items collection.
                        ViewModelLocator.MainStatic.IsBusy = true;

                        var bw = new BackgroundWorker();
                        bw.DoWork +=
                            (s, e) =>
                            {
                                df.HandleRslaCancellation(items.Where(i => i.tipdoc == 4).ToList(), rslaStatus);
                                ((App)App.Current).WndManager.ShowInfoMessage("Обработка прошла успешно.");
                                // DoWork runs off the UI thread, so refreshing the list is
                                // marshalled through DispatcherHelper; the refresh is queued only
                                // after HandleRslaCancellation returns without throwing.
                                DispatcherHelper.CheckBeginInvokeOnUI(() => ApplyFilter(true, false));
                            };

                        bw.RunWorkerCompleted += (s, e) =>
                        {
                            ViewModelLocator.MainStatic.IsBusy = false;
                            if (e.Error != null)
                                throw e.Error;
                        };

                        bw.RunWorkerAsync();
                    }

                },
                (items) => items != null && items.Count(i => i.tipdoc == 4) > 0);

            //Проверить
            CheckDataFromChopCommand = new RelayCommand<ObservableCollection<mgo_doc>>(
                (items) =>
                {
                    // Runs synchronously on the calling thread with no busy flag, only after the
                    // user confirms.
                    if (((App)App.Current).WndManager.ShowQuestionMessage("Подтверждение проверки документов. Продолжить?"))
                    {
                        var df = InjectionKernelHelper.Get<DocumentsFacade>();
                        // Only documents whose ProgType is Aldaza are checked; CanExecute requires
                        // just a non-empty selection, so a selection with no such documents passes
                        // an empty list.
                        df.CheckDataFromChop(items.Where(i=>i.ProgType == (short)ProgramTypes.Aldaza).ToList());
                        ((App)App.Current).WndManager.ShowInfoMessage("Информация проверена.");
                        ApplyFilter(true, false);
                    }
                },
                (items) => ProgramContext.ProgramType == ProgramTypes.Chod && ProgramContext.CurrentUser.can_full && !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense && items != null && items.Count > 0);

        }

        /// <summary>
        /// Returns without creating anything when the type dialog is cancelled (null) or when a
        /// check for the selected type returns a non-empty message.
        /// </summary>
        public override void CreateItem(int mode)
        {
            // The dialog receives the type name of ParentObject, so the offered document types
            // depend on what the list is opened from.
            var docType = ((App)App.Current).WndManager.ShowSelectCreateDocDialog(EntityKeyHelper.GetEntityType(ParentObject).Name);

            if (docType != null)
            {
                // Pre-creation checks apply only when the parent is an mgo_kli; for any other
                // parent, every selected type goes straight to creation.
                if (ParentObject is mgo_kli)//если от организации
                {
                    var org = ParentObject as mgo_kli;
                    // Each check is keyed on the selected type's valsl: 16 uses CheckForRsla, 14
                    // uses CheckForLko, and 68 or 69 use CheckForPriemUvolen, which also receives
                    // the code; any non-empty message is shown as a warning and stops creation.
                    if (docType.valsl == 16)
                    {
                        var errMsg = InjectionKernelHelper.Get<EmployesFacade>().CheckForRsla(org.UidKli);
                        if (!String.IsNullOrEmpty(errMsg))
                        {
                            ((App)App.Current).WndManager.ShowWarningMessage(errMsg);
                            return;
                        }
                    }
                    if (docType.valsl == 14)
                    {
                        var errMsg = InjectionKernelHelper.Get<EmployesFacade>().CheckForLko(org.UidKli);
                        if (!String.IsNullOrEmpty(errMsg))
                        {
                            ((App)App.Current).WndManager.ShowWarningMessage(errMsg);
                            return;
                        }
                    }

                    if (docType.valsl == 68 || docType.valsl == 69)
                    {
                        var errMsg = InjectionKernelHelper.Get<EmployesFacade>().CheckForPriemUvolen(org.UidKli, docType.valsl);
                        if (!String.IsNullOrEmpty(errMsg))
                        {
                            ((App)App.Current).WndManager.ShowWarningMessage(errMsg);
                            return;
                        }
                    }
                }


                // Assigned before base.CreateItem, so anything that reads SelectedNewTipDoc during
                // that call sees the newly chosen type.
                SelectedNewTipDoc = docType.valsl;
                base.CreateItem(mode);
            }
        }

        /// <summary>
        /// Печать документов по ключам
        /// </summary>
        /// <param name="keyDocs"></param>
        public static void PrintDocs(List<Guid> keyDocs)
        {
            // Keys with no matching document are skipped; each document found opens its own
            // template dialog, so printing N documents can show N dialogs.
            foreach (var uid in keyDocs)
            {
                var entity = InjectionKernelHelper.Get<IDocumentsRepository>().Entities.FirstOrDefault(d => d.uidoc == uid);
                if (entity != null)
                {
                    // The template list is filtered by the document's own tipdoc; a cancelled
                    // dialog yields null, which CreatePrintDocumentAndShow ignores.
                    var template = ((App)App.Current).WndManager.ShowSelectPrintDocDialog(typeof(mgo_doc).Name, entity.tipdoc);
                    CreatePrintDocumentAndShow(template, new List<mgo_doc> { entity });
                }
            }
        }

        /// <summary>
        /// The base method supplies the template; all selected entities are then sent to the
        /// printer, and the template is returned to the caller unchanged.
        /// </summary>
        public override mgo_shablons PrintCommandExecute()
        {
            mgo_shablons template = base.PrintCommandExecute();
            CreatePrintDocumentAndShow(template, SelectedEntities.ToList());
            return template;
        }

        /// <summary>
        /// Создаем и выводим на просмотр документ перед печатью
        /// </summary>
        /// <param name="template"></param>
        /// <param name="docs"></param>
        private static void CreatePrintDocumentAndShow(mgo_shablons template, List<mgo_doc> docs)
        {
            // Taken before the null check; with an empty list doc is null and is passed on as is
            // to DocPrint.
            var doc = docs.FirstOrDefault();
            if (template != null)
            {
                // The five listed report templates receive the whole list through DocsPrint; any
                // other template prints only the first document. With three selected documents and
                // a non-listed template, only the first is printed.
                switch (template.tipshablon)
                {
                    case(short)TemplateTypes.ExcelAldazaReportDocSokr:
                    case (short)TemplateTypes.ExcelAldazaReportDocFull:
                    case (short)TemplateTypes.ExcelAldazaReportDocRS:
                    case (short)TemplateTypes.ExcelChodReportDocSokr:
                    case (short)TemplateTypes.ExcelChodReportDocFull:
                        _docPrintService.DocsPrint(docs, template);
                            break;
                        default:
                            _docPrintService.DocPrint(doc, template);
                            break;
                }
            }
        }
    }
}
