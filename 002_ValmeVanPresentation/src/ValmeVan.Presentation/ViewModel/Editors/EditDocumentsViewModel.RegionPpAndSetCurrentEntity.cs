/*
 * Prepares a document entity for the document editor and keeps some of its fields in step with
 * user choices. The short SetCurrentEntity overload stores the caller's context in fields and then
 * calls the list overload. The list overload calls the base first, then fills defaults for a new
 * document by type and template, and then, for new and existing documents alike, loads related
 * records chosen by the kind's NumTemplate. ActionsForRegionPp recomputes the status, note and
 * notification flag of a document from its issuing region. The handler for DkDocumentsPrikaz
 * stamps edit metadata on the document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Reports;
using ValmeVan.Presentation.Resources.Lists;
using ValmeVan.Presentation.Resources.Tooltips;
using ValmeVan.Presentation.Services;
using ValmeVan.Presentation.View.Editors;
using ValmeVan.Presentation.View.Editors.Documents;
using ValmeVan.Presentation.ViewModel.Details;
using ValmeVan.Presentation.Helpers;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    public partial class EditDocumentsViewModel: EditorBaseViewModel<mgo_doc>
    {
        #region Actions for region PP

        /// <summary>
        /// Clears prim, IsUvedomPp, anul_vidana and IsEnabledUlNameSovm first, so each branch below
        /// starts from reset values. Three outcomes follow: StatusPp "2" wins over the region test,
        /// a matching region gives StatusPp "0", and any other region runs the notification lookup
        /// and gives StatusPp "1".
        /// </summary>
        private void ActionsForRegionPp()
        {
            CurrentEntity.prim = "";
            CurrentEntity.IsUvedomPp = false;
            IsEnabledUlNameSovm = false;
            CurrentEntity.anul_vidana = null;
            // The return skips the region comparison, so a StatusPp of "2" is kept whatever
            // vidana_code holds; only this branch enables the UlNameSovm field.
            if (CurrentEntity.StatusPp == "2")
            {
                IsEnabledUlNameSovm = true;
                CurrentEntity.prim = "Как работник другой организации (совместитель)";
                return;
            }
            // Same region as the current UVD means no notification check is needed; StatusPp
            // becomes "0" and the cleared fields stay cleared.
            if (CurrentEntity.vidana_code == ProgramContext.CurrentUvd.region)
            {
                CurrentEntity.StatusPp = "0";
                return;
            }
            if (CurrentEntity.vidana_code != ProgramContext.CurrentUvd.region)
            {
                // The client whose UidKli equals the document's ParentUid gives both keys used
                // below: UidUl to find the organization's documents and UidKli to find its mgo_dk
                // rows.
                mgo_kli Organigation = _context.mgo_kli.Where(w => w.UidKli == CurrentEntity.ParentUid).FirstOrDefault();
                DateTime now = DateTime.Today;
                DateTime nowMinuseYear =  now.AddYears(-1);
                // A missing datedoc becomes DateTime.MinValue, which always falls into the "older
                // than a year" case. For a document dated three months ago the window runs from
                // fifteen months ago up to three months ago. For an older or missing date it is
                // the year ending today. The lower bound is inclusive and the upper bound
                // exclusive.
                DateTime docDate = CurrentEntity.datedoc??DateTime.MinValue;
                DateTime dtMin = docDate > nowMinuseYear ? docDate.AddYears(-1) : now.AddYears(-1);
                DateTime dtMax = docDate > nowMinuseYear ? docDate : now;
                // Candidate notifications are active (doc_status 1) documents of type 7 that
                // belong to the organization, were issued by the same vidana_code as this document
                // and are dated inside the window.
                var queryDoc = _context.mgo_doc.Where(w => w.ParentUid == Organigation.UidUl
                                                      && w.tipdoc == 7
                                                      && w.vidana_code == CurrentEntity.vidana_code
                                                      && w.doc_status == 1
                                                      && w.datedoc >= dtMin
                                                      && w.datedoc < dtMax);
                // The join on uidoc keeps only those notifications that also have an mgo_dk row
                // for this client, so IsUvedomPp is true only when at least one such pair exists.
                var queryDk = _context.mgo_dk.Where(w => w.UidKli == Organigation.UidKli);
                CurrentEntity.IsUvedomPp =    queryDoc.Join(queryDk,doc => doc.uidoc, dk => dk.uidoc,
                    (doc, dk) => new { Doc = doc, Dk = dk }).Any();
                // The note is written only when no notification was found; otherwise prim stays
                // empty from the reset above.
                if (!CurrentEntity.IsUvedomPp)
                {
                    CurrentEntity.prim = "Нет Уведомления о ПП в комиссию выбранного региона.";
                }
                // Any foreign region ends with StatusPp "1" and the UlNameSovm field disabled,
                // whether or not a notification exists.
                CurrentEntity.StatusPp = "1";
                IsEnabledUlNameSovm = false;
                CurrentEntity.anul_vidana = null;
            }
        }

        #endregion

        /// <summary>
        /// Subscribed at the end of SetCurrentEntity, so any property change on the linked prikaz
        /// record stamps the edit time, the login and the short name of the current user on the
        /// document itself.
        /// </summary>
        private void DkDocumentsPrikaz_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CurrentEntity.DateEdit = DateTime.Now;
            CurrentEntity.inspector = ProgramContext.CurrentUser.login;
            CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
        }

        /// <summary>
        /// Stores the parent object, the new document type, the child item type and items and the
        /// optional date in fields, because the list overload reads them from there. parentVm is
        /// not passed on: null goes instead, so the IDocuments block there is skipped and these
        /// stored values are kept.
        /// </summary>
        public void SetCurrentEntity(mgo_doc key,
                                     Object parentVm,
                                     Object parentObj,
                                     Int16? selectedNewTipDoc,
                                     Type childItemType,
                                     List<Object> childItems,
                                     DateTime? date = null)

        {
            // Result is reset to false each time the editor is loaded with a document.
            Result = false;
            DocParent = parentObj;
            SelectedNewTipDoc = selectedNewTipDoc;
            ChildItemType = childItemType;
            ChildItems = childItems;

            // Used only by the group-numbered document types in the last switch of the
            // new-document branch, where a null value falls back to today's date.
            _preselectedDate = date;

            // A null key leaves the list empty, and the list overload then creates a new document
            // instead of editing one.
            List<mgo_doc> tmp = new List<mgo_doc>();

            if (key != null)
            {
                tmp.Add(key);
            }
            SetCurrentEntity(tmp, null);
        }


        /// <summary>
        /// The base call comes first because every step below reads or writes CurrentEntity right
        /// after it. StartTrackPropertiesChanges is called last, after all defaults and related
        /// records have been assigned.
        /// </summary>
        public override void SetCurrentEntity(List<mgo_doc> selectedKeys, object parentVm)
        {
            base.SetCurrentEntity(selectedKeys, parentVm);
            CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;

            // When the caller is an IDocuments view model, its selected type and parent object
            // replace the stored ones, and the child items are cleared, so SetItemsDk later
            // receives null.
            var _parentVm = parentVm as IDocuments;
            if (_parentVm != null)
            {
                SelectedNewTipDoc = _parentVm.SelectedNewTipDoc;
                DocParent = _parentVm.ParentObject;
                ChildItemType = null;
                ChildItems = null;
            }

            // dk describes the document kind. It is set in both branches, and its NumTemplate
            // selects which related records are loaded after the branch.
            DocumentsFacade.DocumentKind dk = null;

            // An empty selection means a new document. It gets a fresh uidoc, and its parent key
            // and parent type are both derived from DocParent.
            if (selectedKeys.Count == 0)
            {
                CurrentEntity.uidoc = Guid.NewGuid();
                Guid parentKey = EntityKeyHelper.GetGuidKey(DocParent, Repository.Context);
                byte docType =
                    ValmeVan.Domain.Models.Enums.AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(
                        DocParent);

                CurrentEntity.ParentUid = parentKey;
                CurrentEntity.ParentType = docType;
                CurrentEntity.DateAdd = DateTime.Now;

                CurrentEntity.ProgType = (short?)ProgramContext.ProgramType;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit =
                ProgramContext.CurrentUser.GetFamIO();
                // The kind comes from SelectedNewTipDoc, the same value that is written to tipdoc
                // on the next line.
                dk = DocumentsFacade.GetDocumentKindByType(SelectedNewTipDoc);
                CurrentEntity.tipdoc = SelectedNewTipDoc;

                // New documents are marked with pr_hand "1". For template 35 this later makes
                // CanChangeAktPp true.
                CurrentEntity.pr_hand = "1";

                // Outside Mode 0 a new document gets only the base fields above, with no
                // type-specific defaults. Initial status and task come from the kind.
                if (Mode == 0)
                {
                    CurrentEntity.doc_status = dk.DocStatusIni;
                    CurrentEntity.pr_task = dk.PrTaskIni;

                    // Sets the seria prefix for licence and permit types. Types not listed here
                    // leave seria unchanged. Type 106 also gets a default anul_vidana text.
                    switch (CurrentEntity.tipdoc)
                    {
                        case 18:  // Лицензии на ПР
                            CurrentEntity.seria = "ЛПР";
                            break;
                        case 19:  // Лицензии на РХИ
                            CurrentEntity.seria = "РХИ";
                            break;
                        case 101: // Лицензии на ТО
                            CurrentEntity.seria = "ЛТО";
                            break;
                        case 102: // Лицензии на ЭСЗ
                            CurrentEntity.seria = "ЛПЗ";
                            break;
                        case 103: // Лицензии на ТП
                            CurrentEntity.seria = "ЛТП";
                            break;
                        case 104: // Лицензии на КЮ
                            CurrentEntity.seria = "ЛКЮ";
                            break;
                        case 105: // Лицензии на ЭКЮ
                            CurrentEntity.seria = "ЛЭЮ";
                            break;
                        case 106: // Нормы потребности
                            CurrentEntity.seria = "НП";
                            CurrentEntity.anul_vidana = "проверки техн. характ. и соответствия криминалистическим требованиям"; 
                            break;
                        case 113: // Разрешипительный характер на СМП
                            CurrentEntity.seria = "РХ";
                            break;
                        case 114: // Разрешипительный характер на РХТ
                            CurrentEntity.seria = "РХТ";
                            break;
                        case 116: // Разрешипительный характер на ВЮ
                            CurrentEntity.seria = "РВЮ";
                            break;
                        case 117: // Разрешипительный характер на ТЮ
                            CurrentEntity.seria = "РТЮ";
                            break;
                        case 128: // Разрешипительный характер на ПЮ
                            CurrentEntity.seria = "РПЮ";
                            break;
                         case 129: // Разрешипительный характер на ВСОО
                            CurrentEntity.seria = "РФ";
                            break;
                    }

                    // For type 8 in the ReferantClient program with a current organization, the
                    // number and dateot come from the organization's delo_num and delo_date when
                    // delo_num is filled. Otherwise a new number is drawn from GetNewNumberLchod.
                    // In both cases datedoc is today.
                    if (CurrentEntity.tipdoc == 8)
                    {
                        if (((App)Application.Current).CurrentOrganization != null 
                            && (ProgramContext.ProgramType == ProgramTypes.ReferantClient))
                        {
                            if (!string.IsNullOrWhiteSpace(((App)Application.Current).CurrentOrganization.delo_num))
                            {
                                CurrentEntity.nomdocstr = ((App)Application.Current).CurrentOrganization.delo_num;
                                CurrentEntity.dateot = ((App)Application.Current).CurrentOrganization.delo_date;
                                CurrentEntity.datedoc = DateTime.Now.Date;
                            }
                            else
                            {
                                var facade = InjectionKernelHelper.Get<DocumentsFacade>();
                                CurrentEntity.nomdocstr = facade.GetNewNumberLchod();
                                CurrentEntity.datedoc = DateTime.Now.Date;
                            }
                        }
                        // LicNumErul is copied only when an organization is selected. The issuer
                        // is the current UVD name, and all eight chodservice flags start cleared.
                        if (((App)Application.Current).CurrentOrganization != null)
                            CurrentEntity.LicNumErul = ((App)Application.Current).CurrentOrganization.LicNumErul;
                        CurrentEntity.vidana = ProgramContext.CurrentUvd.name_uvd;
                        CurrentEntity.chodservice1 = false;
                        CurrentEntity.chodservice2 = false;
                        CurrentEntity.chodservice3 = false;
                        CurrentEntity.chodservice4 = false;
                        CurrentEntity.chodservice5 = false;
                        CurrentEntity.chodservice6 = false;
                        CurrentEntity.chodservice7 = false;
                        CurrentEntity.chodservice8 = false;
                    }

                    // Type 39 numbers the document the same way as type 8, but sets the separate
                    // chddservice flags to true instead of clearing chodservice ones.
                    if (CurrentEntity.tipdoc == 39)
                    {
                        if (((App)Application.Current).CurrentOrganization != null 
                            && (ProgramContext.ProgramType == ProgramTypes.ReferantClient))
                        {
                            if (!string.IsNullOrWhiteSpace(((App)Application.Current).CurrentOrganization.delo_num))
                            {
                                CurrentEntity.nomdocstr = ((App)Application.Current).CurrentOrganization.delo_num;
                                CurrentEntity.dateot = ((App)Application.Current).CurrentOrganization.delo_date;
                                CurrentEntity.datedoc = DateTime.Now.Date;
                            }
                            else
                            {
                                var facade = InjectionKernelHelper.Get<DocumentsFacade>();
                                CurrentEntity.nomdocstr = facade.GetNewNumberLchod();
                                CurrentEntity.datedoc = DateTime.Now.Date;
                            }
                        }
                        if (((App)Application.Current).CurrentOrganization != null)
                            CurrentEntity.LicNumErul = ((App)Application.Current).CurrentOrganization.LicNumErul;
                        CurrentEntity.vidana = ProgramContext.CurrentUvd.name_uvd;
                        CurrentEntity.chddservice1 = true;
                        CurrentEntity.chddservice2 = true;
                        CurrentEntity.chddservice3 = true;
                        CurrentEntity.chddservice4 = true;
                        CurrentEntity.chddservice5 = true;
                        CurrentEntity.chddservice6 = true;
                        CurrentEntity.chddservice7 = true;
                        CurrentEntity.chddservice8 = true;
                    }

                    // Type 40 gets a fixed default osn_vidana text.
                    if (CurrentEntity.tipdoc == 40)
                    {
                        CurrentEntity.osn_vidana = "ПОДГОТОВКА ЧАСТНЫХ ОХРАННИКОВ";
                    }

                    // Type 55 gets kodkat 51 and pr_task 2, which overrides the PrTaskIni value
                    // set above.
                    if (CurrentEntity.tipdoc == 55)
                    {
                        CurrentEntity.kodkat = 51;
                        CurrentEntity.pr_task = 2;
                    }

                    // Template 35 gets kodkat 51, vidpp 2 and the current UVD region as
                    // vidana_code.
                    if (dk.NumTemplate == 35)
                    {
                        CurrentEntity.kodkat = 51;
                        CurrentEntity.vidpp = 2;
                        CurrentEntity.vidana_code = ProgramContext.CurrentUvd.region;
                    }

                    // For type 17, a foreign military attache organization sets pr_task to 2,
                    // overriding the kind's initial task.
                    if ((CurrentEntity.tipdoc == 17) && (((App)Application.Current).CurrentOrganization != null))
                    {
                        if ((((App)Application.Current).CurrentOrganization.tiporg) == (short)OrganizationType.ForeignMilitaryAttache)
                            CurrentEntity.pr_task = 2;
                    }

                    //template 48 - Приложение №23 к приказу №638
                    if (dk.NumTemplate == 48)
                    {
                        // datedo is one month after today. The inner check runs only when an
                        // organization is selected; for an attache it presets osn_tipdoc to Udco
                        // and a fixed vidana text.
                        CurrentEntity.datedoc = DateTime.Today;
                        CurrentEntity.datedo = CurrentEntity.datedoc.Value.AddMonths(1);
                        if (((App)Application.Current).CurrentOrganization != null)
                        if (((App)Application.Current).CurrentOrganization.tiporg == (short)OrganizationType.ForeignMilitaryAttache)
                        {
                            CurrentEntity.osn_tipdoc = (short)DocumentType.Udco;
                            CurrentEntity.vidana = "ПРОШУ ВАС ВЫДАТЬ УДЧО";
                        }

                    }

                    //template №20 КОЖ
                    if (dk.NumTemplate == 20)
                    {
                        // Template 20 is dated today and given "-" as its number.
                        CurrentEntity.datedoc = DateTime.Today;
                        CurrentEntity.nomdocstr = "-";

                    }

                    // The type 14 number is built from two parts. The first is the LicNumErul of
                    // the latest active type 8 document of the selected organization, or
                    // Guid.Empty when there is none. The second is the seria and number of the
                    // latest active type 17 document under this document's parent. A missing part
                    // becomes its placeholder text. An empty seria is replaced by "-", so ERUL "A"
                    // with UDCO seria "" and number "5" gives "A-5".
                    if (CurrentEntity.tipdoc == 14)
                    {
                        string strNomdocstr = "";
                        Guid keyOrg = ((App)Application.Current).CurrentOrganization != null
                                      ? ((App)Application.Current).CurrentOrganization.UidUl
                                      : Guid.Empty;

                        mgo_doc docErul = _docRepos.Entities
                            .OrderByDescending(d => d.datedoc)
                            .FirstOrDefault(s => s.ParentUid == keyOrg && s.tipdoc == 8 && s.doc_status == 1);

                        strNomdocstr += docErul != null
                            ? docErul.LicNumErul
                            : "НОМЕР_ЕРУЛ";
                        
                        mgo_doc docUdco = _docRepos.Entities
                            .OrderByDescending(d => d.datedoc)
                            .FirstOrDefault(s => s.ParentUid == parentKey 
                                && s.tipdoc == 17 && s.doc_status == 1);
                        if (docUdco != null)
                        {
                            strNomdocstr += (docUdco.seria == "") ? "-" : docUdco.seria;
                            strNomdocstr += docUdco.nomdocstr;
                        }
                        else
                            strNomdocstr += "НОМЕР_УДЧО";

                        CurrentEntity.datedoc = DateTime.Today;

                        // seria is the kodokato of the dictionary row for the current UVD region,
                        // and the issuer is the UVD's name_bellator.
                        string kodokato = _context.mgo_slovkodregion.FirstOrDefault(w => w.kodregion == ProgramContext.CurrentUvd.region).kodokato;

                        CurrentEntity.seria = kodokato;
                        CurrentEntity.nomdocstr = strNomdocstr;
                        CurrentEntity.vidana = ProgramContext.CurrentUvd.name_bellator;

                    }

                    // These templates are issued under name_bellator and numbered per type by
                    // GetNewNumberForTipDoc. A null tipdoc is passed as 0.
                    if (dk.NumTemplate == 18 
                        || dk.NumTemplate == 19
                        || dk.NumTemplate == 101
                        || dk.NumTemplate == 106
                        || dk.NumTemplate == 116
                        || dk.NumTemplate == 129
                        || dk.NumTemplate == 306)
                    {
                        CurrentEntity.vidana = ProgramContext.CurrentUvd.name_bellator;
                        var facade = InjectionKernelHelper.Get<DocumentsFacade>();
                        CurrentEntity.nomdocstr = facade.GetNewNumberForTipDoc(CurrentEntity.tipdoc ?? 0);
                    }

                    // Group-numbered types run after the blocks above, so their datedoc and
                    // nomdocstr replace any set earlier. The number comes from
                    // GetNewGroupDocumentNumber, scoped by the organization link key of DocParent,
                    // and vidana_code is the current region.
                    switch (CurrentEntity.tipdoc)
                    {
                        case 1:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 9:
                        case 12:
                        case 27:
                        case 28:
                        case 29:
                        case 38:
                        case 41:
                        case 52:
                        case 53:
                        case 65:
                        case 66:
                        case 67:
                        case 70:
                        case 211:
                        case 212:
                        case 214:
                        case 215:
                        case 216:
                        case 300:
                        case 301:
                        case 302:
                        case 303:
                        case 304:
                            CurrentEntity.datedoc = _preselectedDate ?? DateTime.Now.Date;
                            var facade = InjectionKernelHelper.Get<DocumentsFacade>();
                            Guid keyOrg = EntityKeyHelper.GetOrganizationLinkKey(DocParent);
                            CurrentEntity.nomdocstr = facade.GetNewGroupDocumentNumber(CurrentEntity.tipdoc ?? 0, keyOrg);
                            CurrentEntity.vidana_code = ProgramContext.CurrentUvd.region;

                            if (CurrentEntity.tipdoc == 28) // Журнал индивид проверок на соответствие спец требованиям
                            {
                                CurrentEntity.osn_vidana = "Прошу Вас обеспечить прохождение периодической проверки следующих лиц";
                            }
                            if (CurrentEntity.tipdoc == 12) // Справки
                            {
                                CurrentEntity.BookingStatus = 1;
                            }
                            // For template 70, osn_datedoc is today and anul_datedoc six days
                            // later.
                            if (dk.NumTemplate == 70)   // template 70 ПРИЛОЖЕНИЕ 24 к приказу 661
                            {
                                CurrentEntity.osn_datedoc = DateTime.Today;
                                CurrentEntity.anul_datedoc = DateTime.Today.AddDays(6);
                            }
                            break;
                    }
                }

            }
            else
            {
                // An existing document keeps its stored fields; only the kind is looked up, from
                // its own tipdoc.
                dk = DocumentsFacade.GetDocumentKindByType(CurrentEntity.tipdoc);
            }

            // From here on the code runs for new and existing documents alike. Type 217 shows the
            // medical form section.
            if (CurrentEntity.tipdoc == 217)
            {
                IsVisibleMedForma = Visibility.Visible;
            }

            // Template 30 matches both this block and the next one, so it loads both the DG data
            // and the prikaz data.
            if ((dk.NumTemplate == 16) || (dk.NumTemplate == 30))
            {
                DgDocumentsRsla = _dgRepos.GetDgByUid(CurrentEntity.uidoc);
            }

            if ((dk.NumTemplate == 20) || (dk.NumTemplate == 30))
            {
                DkDocumentsPrikaz = _dkRepos.GetDkByUid(CurrentEntity.uidoc);
            }

            // Templates 23 and 27 load different rekv types by uidoc, and both load the Addinfo
            // rekv.
            if (dk.NumTemplate == 23)
            {
                DocProvUL = _poRepos.GetPoByUid(CurrentEntity.uidoc);
                DocRekvPrim = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short) RekvTypeEnum.Addinfo);
            }

            if (dk.NumTemplate == 27)
            {
                DocRekvPunkt = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short) RekvTypeEnum.CheckedObject);
                DocRekvPrim = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short) RekvTypeEnum.Addinfo);
            }

            // These templates load recipient, user and place rekv values. Template 129 below loads
            // only the first two and also loads the gun items.
            if ((dk.NumTemplate == 17) || (dk.NumTemplate == 40) || (dk.NumTemplate == 55) || (dk.NumTemplate == 217))
            {
                DocRekvKuda = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short) RekvTypeEnum.UdcoRecipient);
                DocRekvKomu = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short) RekvTypeEnum.UdcoUsername);
                DocRekvAdres = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short) RekvTypeEnum.UdcoPlace);
            }

            // For a new document uidoc has just been generated, so these loads look up a key with
            // no saved rows yet.
            if ((dk.NumTemplate == 18) || (dk.NumTemplate == 106) || (dk.NumTemplate == 116) || (dk.NumTemplate == 306))
            {
                SetItemsGun(CurrentEntity.uidoc);
            }

            if (dk.NumTemplate == 129)
            {
                DocRekvKuda = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short)RekvTypeEnum.UdcoRecipient);
                DocRekvKomu = _rekvRepos.GetRekvByUid(CurrentEntity.uidoc, (short)RekvTypeEnum.UdcoUsername);
                SetItemsGun(CurrentEntity.uidoc);
            }

            // ChildItems is the list passed to the short overload, or null when the caller was an
            // IDocuments view model.
            if ((dk.NumTemplate == 1) || (dk.NumTemplate == 12) || (dk.NumTemplate == 27) || (dk.NumTemplate == 28) || (dk.NumTemplate == 70))
            {
                SetItemsDk(CurrentEntity.uidoc, ChildItems);
            }

            // Template 35 can be changed only when pr_hand is "1". A document with ProgType 1
            // opened in MvdProgram is reset to the current region, has datedoc cleared and result
            // set to 0, and is stamped with the current user. ProgType is overwritten with the
            // current program type, so the reset repeats on a later open only if that value is 1.
            if (dk.NumTemplate == 35)
            {
                CanChangeAktPp = CurrentEntity.pr_hand == "1";
                if (ProgramContext.ProgramType == ProgramTypes.MvdProgram
                    && CurrentEntity.ProgType == 1)
                {
                    CurrentEntity.vidana_code = ProgramContext.CurrentUvd.region;
                    CurrentEntity.datedoc = null;
                    CurrentEntity.result = 0;
                    CurrentEntity.DateAdd = DateTime.Now;
                    CurrentEntity.ProgType = (short?)ProgramContext.ProgramType;
                    CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                    CurrentEntity.FioAddEdit = 
                        ProgramContext.CurrentUser.GetFamIO();
                }

                // StatusPp "1" enables the ReshCk field, "2" enables the UlNameSovm field, and any
                // other value, null included, disables both.
                if (CurrentEntity.StatusPp == "1")
                {
                    IsEnabledReshCk = true;
                    IsEnabledUlNameSovm = false;
                }

                else if (CurrentEntity.StatusPp == "2")
                {
                    IsEnabledReshCk = false;
                    IsEnabledUlNameSovm = true;
                }
                else
                {
                    IsEnabledReshCk = false;
                    IsEnabledUlNameSovm = false;
                }
            }

            // Subscribed only when a prikaz record was loaded above, so edits to that record stamp
            // the document through DkDocumentsPrikaz_PropertyChanged.
            if (DkDocumentsPrikaz != null)
            {
                DkDocumentsPrikaz.PropertyChanged += DkDocumentsPrikaz_PropertyChanged;
            }
            StartTrackPropertiesChanges();
        }
        
    }

}
