/*
 * Validates and saves a document edited in the editor, then writes the records linked to it and
 * recalculates the flags on its parent. SaveCommandMethod runs in a fixed order. First come the
 * checks: each failed check shows a warning and returns before anything is written. Next, for new
 * documents of some types, it sends the booking or notification to the exchange service. Then it
 * saves the document itself, and writes the linked records chosen by the template number of its
 * document kind, stamping each with the document's uidoc. Last it recalculates flags for the
 * parent employee or organization and calls the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Enums;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Models.ForSerialize;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Repository.PgsqlRepositories;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Services;
using ValmeVan.Presentation.Services.Messages;
using ValmeVan.Presentation.ViewModel.NamedDataItems;
using ValmeVan.Presentation.ViewModel.ViewSections2;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    public partial class EditDocumentsViewModel : EditorBaseViewModel<mgo_doc>
    {
        #region Соханение
        protected override void SaveCommandMethod()
        {
            // IsNew is read once here, so every later branch, including those after the document
            // is written, uses the value from before the save.
            var isNewDoc = IsNew;
            // Multiple editing skips every check and linked-record step below and hands the work
            // to UpdateMultipleEntities.
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
                return;
            }
            // Nullable elements let Contains compare directly with the nullable tipdoc. Types in
            // this list may carry a date later than now.
            var typesWithoutBouchers = new short?[]
            {
                4, 8, 9, 15, 16, 17, 18, 19, 39, 66, 101, 102, 103, 104, 105, 113, 114, 116, 117, 128, 129, 302
            };
            mgo_doc currDoc = CurrentEntity;
            //дата документа
            if (CurrentEntity.datedoc > DateTime.Now && !typesWithoutBouchers.Contains(CurrentEntity.tipdoc))
            {
                WndManager.ShowWarningMessage("Дата документа не может быть больше текущей.");
                return;
            }
            //для УДЧО с действием кроме Уведомление о начале оказания услуг - нужна 002 справка.
            if (CurrentEntity.tipdoc == 17 && CurrentEntity.pr_task != 1)
            {
                // The employee with the parent uid must have pr_med2_chou set to true. Otherwise
                // the save stops.
                if (!_kliRepos.Entities.Where(k => k.UidKli == CurrentEntity.ParentUid && k.pr_med2_chou == true).Any())
                {
                    WndManager.ShowWarningMessage("Для сохранения УДЧО с действием кроме 'Уведомление' необходима медсправка формы 002-ЧО/у.");
                    return;
                }
            }

            if (CurrentEntity.tipdoc == 7 || CurrentEntity.tipdoc == 1)
            {
                // The region check applies only when the issuing region code differs from the
                // region of the current UVD.
                if (CurrentEntity.vidana_code != ProgramContext.CurrentUvd.region)
                {
                    // Parent organizations with tiporg 132 skip the address check.
                    if (_context.mgo_ul.FirstOrDefault(w => w.UidUl == CurrentEntity.ParentUid).tiporg != 132)
                    {
                        var reg = _context.mgo_slovkodregion.FirstOrDefault(w => w.kodregion == CurrentEntity.vidana_code);
                        var isPiter = reg.kodregion == "78";
                        // Only guarded objects of the parent organization with pr_status 1 count.
                        // Their uids select the addresses checked below.
                        var listUidOhr = _context.mgo_ohrobj.Where(w => w.UidUl == CurrentEntity.ParentUid && w.pr_status == 1).Select(s => s.UidOhrobj).ToList();
                        // An address matches when na_cd_reg contains the region's RegionFromAdres
                        // string. For region code "78" an address that contains the fixed code on
                        // this line also matches. With no matching address the save stops.
                        if (!_context.mgo_address.Any(w => listUidOhr.Contains(w.ParentUid) && (w.na_cd_reg.Contains(reg.RegionFromAdres) || isPiter && w.na_cd_reg.Contains("Z001.Z041"))))
                        {
                            WndManager.ShowWarningMessage("Нет охраняемых объектов в указанном регионе или в адресах объектов неправильно указан регион.");
                            return;
                        }
                    }
                }
            }

            //Связки в Приложении к лицензии на охранную деятельность - НовЛицОхр
            if (CurrentEntity.tipdoc == 8)
            {
                // Comparing with != true counts both null and false as unchecked, so at least one
                // service flag must be true.
                if (CurrentEntity.chodservice1 != true &&
                    CurrentEntity.chodservice2 != true &&
                    CurrentEntity.chodservice3 != true &&
                    CurrentEntity.chodservice4 != true &&
                    CurrentEntity.chodservice5 != true &&
                    CurrentEntity.chodservice6 != true &&
                    CurrentEntity.chodservice7 != true &&
                    CurrentEntity.chodservice8 != true)
                {
                    WndManager.ShowWarningMessage("Необходимо отметить разрешенные в Приложении к лицензии виды охранных услуг.");
                    return;
                }
            }

            
            //Связки в Приложении к лицензии на частный сыск
            if (CurrentEntity.tipdoc == 39)
            {
                // Same rule as for the guard services: at least one detective service flag must be
                // true, and null counts as unchecked.
                if (CurrentEntity.chddservice1 != true &&
                    CurrentEntity.chddservice2 != true &&
                    CurrentEntity.chddservice3 != true &&
                    CurrentEntity.chddservice4 != true &&
                    CurrentEntity.chddservice5 != true &&
                    CurrentEntity.chddservice6 != true &&
                    CurrentEntity.chddservice7 != true &&
                    CurrentEntity.chddservice8 != true)
                {
                    WndManager.ShowWarningMessage("Необходимо отметить разрешенные в Приложении к лицензии виды сыскных услуг.");
                    return;
                }
            }

            //проверки на ПП
            if (CurrentEntity.tipdoc == 24 || CurrentEntity.tipdoc == 35)
            {
                // The facade returns an error text. A null or empty text means the document may be
                // added.
                var estr = InjectionKernelHelper.Get<EmployesFacade>().CheckForAddAktPp(CurrentEntity.ParentUid, CurrentEntity.kodkat);
                if (!string.IsNullOrEmpty(estr))
                {
                    WndManager.ShowWarningMessage(estr);
                    return;
                }
                else
                {
                    // This branch applies only when status is "1", IsUvedomPp is false and an
                    // organization is selected. Otherwise the else-if below checks status "2".
                    if (CurrentEntity.StatusPp == "1" && !CurrentEntity.IsUvedomPp && ((App)App.Current).CurrentOrganization != null)
                    {
                        // The block applies only to organizations with tiporg 107 when the program
                        // runs as the Uvd type.
                        if (((App)App.Current).CurrentOrganization.tiporg == 107 && ProgramContext.ProgramType == ProgramTypes.Uvd)
                        {
                            WndManager.ShowWarningMessage("Сохранение невозможно, т.к. нет Уведомления о ПП в комиссию выбранного региона.");
                            return;
                        }
                    }
                    else if (CurrentEntity.StatusPp == "2" && String.IsNullOrWhiteSpace(CurrentEntity.anul_vidana))
                    {
                        WndManager.ShowWarningMessage("Сохранение невозможно, т.к. не заполнено поле \"Организация(совместительство)\".");
                        return;
                    }
                }
            }
            //переносим данные из полей OSN_ в поля основания vidana, datedoc
            if (CurrentEntity.tipdoc == 55)
            {
                // The date and issuer come from the osn_ fields before the duplicate check below
                // runs.
                currDoc.datedoc = currDoc.osn_datedoc;
                currDoc.vidana = currDoc.osn_vidana;
            }

            //Умолчательная проверка на дублирование по типу/дате/серии/номеру
            if (Repository.Entities.Any(d => d.ParentUid == CurrentEntity.ParentUid && d.doc_status != 33 &&
                                             d.tipdoc != 217 &&
                                             (isNewDoc || d.uidoc != CurrentEntity.uidoc) &&
                                             d.tipdoc == CurrentEntity.tipdoc &&
                                             (CurrentEntity.datedoc == null ? d.datedoc == null : d.datedoc == CurrentEntity.datedoc) &&
                                             (string.IsNullOrEmpty(CurrentEntity.seria) ? string.IsNullOrEmpty(d.seria) : d.seria == CurrentEntity.seria) &&
                                             (CurrentEntity.nomdocstr == null ? d.nomdocstr == null : d.nomdocstr == CurrentEntity.nomdocstr)))
            {
                WndManager.ShowWarningMessage("В базе уже существует документ с таким же типом, датой, серией и номером!");
                return;
            }
            if (isNewDoc && currDoc.tipdoc == 70)
            {
                // The uid is set before SendZayPpToNou so the sent request and the saved record
                // share it.
                if (currDoc.uidoc == Guid.Empty)
                {
                    currDoc.uidoc = Guid.NewGuid();
                }
                SendZayPpToNou();
                // After the send, saving goes on only when doc_status equals 34. Any other value
                // ends the save with nothing written.
                if (currDoc.doc_status != 34)
                {
                    return;
                }
            }
            if (isNewDoc)
            {
                if (currDoc.tipdoc == 12)
                {
                    // The uid must exist before PrepareBooking, because the booking carries it as
                    // the document reference.
                    if (currDoc.uidoc == Guid.Empty)
                    {
                        currDoc.uidoc = Guid.NewGuid();
                    }

                    #region Запись на экзамен
                    // The booking is built from the ItemsDk rows, the selected schedule and the
                    // parent uid.
                    var bookingData = _examBookingService.PrepareBooking(ItemsDk.ToList(), SelectedSchedule.ScheduleId,
                        currDoc.ParentUid, currDoc.uidoc);
                    BookingResultDTO res = null;
                    try
                    {
                        res = ExchangeService.MakeBooking(bookingData);
                    }
                    catch (Exception exErr)
                    {
                        // The full exception goes to the log. The user sees the inner exception's
                        // message when there is one, else the outer message.
                        Logger.WriteLog("Ошибка MakeBooking " + exErr.ToString(), "Error");
                        var errMess = "";
                        if (exErr != null)
                        {
                            errMess = exErr.Message;
                            if (exErr.InnerException != null)
                                errMess = exErr.InnerException.Message;
                        }
                        WndManager.ShowErrorMessage("Ошибка во время записи " + errMess);
                    }
                    // res stays null after an exception, so the user then also sees this warning
                    // and the save stops. Result code 1 is handled the same way.
                    if (res == null || res.ResultCode == 1)
                    {
                        WndManager.ShowWarningMessage("Произошла ошибка на сервере. Попробуйте позже.");
                        return;
                    }
                    else
                    {
                        switch (res.ResultCode)
                        {
                            // Code 0 shows a notification and lets the save continue.
                            case 0:
                                WndManager.ShowNotificationMessage("Заявление отправлено на рассмотрение ОЛРР");
                                break;
                            case 2:
                                WndManager.ShowWarningMessage("Не удалось записаться на выбранную дату. Попробуйте выбрать другую.");
                                // Raising the change for SchedulesFromCollector makes bindings
                                // read the schedule list again, so the user can pick another date.
                                RaisePropertyChanged("SchedulesFromCollector");
                                return;
                            case 3:
                                WndManager.ShowWarningMessage("Не удалось создать запись: " + res.ResultMessage);
                                return;
                            case 4:
                                WndManager.ShowWarningMessage("Не удалось создать запись: требуется сначала выполнить синхронизацию сотрудников с Порталом.");
                                return;
                            // An unlisted code lets the save continue with no message.
                            default:
                                break;
                        }
                    }

                    #endregion
                }

                if (currDoc.tipdoc == 28)
                {
                    if (currDoc.uidoc == Guid.Empty)
                    {
                        currDoc.uidoc = Guid.NewGuid();
                    }
                    // Guid.Empty is passed in place of a schedule id.
                    var bookingData = _examBookingService.PrepareBooking(ItemsDk.ToList(), Guid.Empty,
                        currDoc.ParentUid, currDoc.uidoc);
                    // A false result stops the save. A true one shows a notification and
                    // continues.
                    if (ExchangeService.SendInviteForChop(new InviteFromBellatorToChop { Message = currDoc.osn_vidana, BookingData = bookingData }))
                    {
                        WndManager.ShowNotificationMessage("Уведомление отправлено.");
                    }
                    else
                    {
                        WndManager.ShowWarningMessage("Не удалось отправить Уведомление. Проверьте наличие выхода в Интернет.");
                        return;
                    }
                }
            }
            // The document is written before any linked record. Each linked record below takes
            // CurrentEntity.uidoc as its link.
            Repository.AddOrUpdateEntity(CurrentEntity);
            #region Обновить датуКонтроля у связанных записей доков

            // This query runs after the write above, so the newest row of this type may be the
            // saved document itself.
            var firstOrDefault = Repository.Entities
                .Where(d => d.ParentUid == CurrentEntity.ParentUid && d.tipdoc == CurrentEntity.tipdoc)
                .OrderByDescending(d => d.datedoc).FirstOrDefault();
            // date_new stays true when no document of this type exists for the parent. If the
            // newest date is null, GetValueOrDefault gives DateTime.MinValue, so any non-null
            // current date passes. Example: a current date of the 12th against a newest date of
            // the 10th gives true, and the 8th gives false.
            bool date_new = true;
            if (firstOrDefault != null)
                date_new = CurrentEntity.datedoc >= firstOrDefault.datedoc.GetValueOrDefault();
            #endregion
            // NumTemplate picks the linked records to write. The blocks are independent, so one
            // template can match several. For example, 30 writes both the mailing record and the
            // order record, and 129 writes two requisite records and the gun items.
            var docKind = DocumentsFacade.GetDocumentKindByType(CurrentEntity.tipdoc);

            //Рассылка
            if (docKind.NumTemplate == 16 || docKind.NumTemplate == 30)
            {
                DgDocumentsRsla.uidoc = CurrentEntity.uidoc;
                _dgRepos.AddOrUpdateEntity(DgDocumentsRsla);
            }

            //Расписание или Мероприятие
            if (docKind.NumTemplate == 20 ||
                docKind.NumTemplate == 30)
            {
                DkDocumentsPrikaz.uidoc = CurrentEntity.uidoc;
                _dkRepos.AddOrUpdateEntity(DkDocumentsPrikaz);

                // The parent's key person changes only when this document is at least as recent as
                // the newest of its type. Otherwise an older document would overwrite the current
                // value.
                if (date_new)
                {
                    //Смена руководителя
                    if (CurrentEntity.tipdoc == 36)
                    {
                        // GetValueOrDefault passes Guid.Empty when the order has no UidKli. This
                        // holds for each setter in this block.
                        _orgsRepos.SetNachKeyKli(CurrentEntity.ParentUid, DkDocumentsPrikaz.UidKli.GetValueOrDefault());
                    }
                    //Назначение ответственного за ВОоР
                    if (CurrentEntity.tipdoc == 10)
                    {
                        _orgsRepos.SetVoorKeyKli(CurrentEntity.ParentUid, DkDocumentsPrikaz.UidKli.GetValueOrDefault());
                    }
                    //Порядок сдачи экзаменов
                    if (CurrentEntity.tipdoc == 21)
                    {
                        _soRepos.SetOhrKeyKli(CurrentEntity.ParentUid, DkDocumentsPrikaz.UidKli.GetValueOrDefault());
                    }
                    //Расписание занятий (краткое) или Программа курса обучения (краткое)
                    if (CurrentEntity.tipdoc == 20 || CurrentEntity.tipdoc == 51)
                    {
                        _wrRepos.SetKxoKeyKli(CurrentEntity.ParentUid, DkDocumentsPrikaz.UidKli.GetValueOrDefault());
                    }
                    RefreshParentTable();
                }
            }

            //Уведомление о ПГРО/ИГРО/прекращении ПП
            if (docKind.NumTemplate == 23)
            {
                DocProvUL.uidoc = CurrentEntity.uidoc;
                _poRepos.AddOrUpdateEntity(DocProvUL);

                DocRekvPrim.uidoc = CurrentEntity.uidoc;
                // param marks what a requisite row holds, since several rows share one uidoc in
                // the same repository: 1 punkt, 4 prim, 8 kuda, 9 komu, 10 adres.
                DocRekvPrim.param = 4;
                _rekvRepos.AddOrUpdateEntity(DocRekvPrim);
            }

            //документы с parent_type = 11(Справки): Сведения о мероприятии, Уведомление о выборе способа и размера обеспечения страхования от 31.03.21
            if (docKind.NumTemplate == 27)
            {
                DocRekvPunkt.uidoc = CurrentEntity.uidoc;
                DocRekvPunkt.param = 1;
                _rekvRepos.AddOrUpdateEntity(DocRekvPunkt);

                DocRekvPrim.uidoc = CurrentEntity.uidoc;
                DocRekvPrim.param = 4;
                _rekvRepos.AddOrUpdateEntity(DocRekvPrim);
            }

            //Разрешение (решение), Отчет о стажировке, Справка-согласование маршрута патрулирования 
            if (docKind.NumTemplate == 17 || docKind.NumTemplate == 40 ||
                docKind.NumTemplate == 55 || docKind.NumTemplate == 217)
            {
                //УКВУ, Местонахождение дежурных расчетов и пунктов связи
                DocRekvKuda.uidoc = CurrentEntity.uidoc;
                DocRekvKuda.param = 8;
                _rekvRepos.AddOrUpdateEntity(DocRekvKuda);

                DocRekvKomu.uidoc = CurrentEntity.uidoc;
                DocRekvKomu.param = 9;
                _rekvRepos.AddOrUpdateEntity(DocRekvKomu);

                DocRekvAdres.uidoc = CurrentEntity.uidoc;
                DocRekvAdres.param = 10;
                _rekvRepos.AddOrUpdateEntity(DocRekvAdres);
            }

            //ЗаявРегСоотвИнстр.
            if (docKind.NumTemplate == 129)
            {
                //УКВУ
                DocRekvKuda.uidoc = CurrentEntity.uidoc;
                DocRekvKuda.param = 8;
                _rekvRepos.AddOrUpdateEntity(DocRekvKuda);

                DocRekvKomu.uidoc = CurrentEntity.uidoc;
                DocRekvKomu.param = 9;
                _rekvRepos.AddOrUpdateEntity(DocRekvKomu);
            }

            if (docKind.NumTemplate == 18 ||
                docKind.NumTemplate == 106 ||
                docKind.NumTemplate == 116 || docKind.NumTemplate == 129 || docKind.NumTemplate == 306)
            {
                // Each gun item is written on its own. An empty ItemsGun writes nothing.
                foreach (var item in ItemsGun)
                {
                    _licOrRepos.AddOrUpdateEntity(item);
                }
            }
            // Group data is saved for every document kind, whatever its template.
            InjectionKernelHelper.Get<DocumentsFacade>().SaveGroupDataForDocument(CurrentEntity.uidoc, ChildItemType, ChildItems);

            // Сохраняем ответственных на мероприятии
            if (docKind.NumTemplate == 1 || docKind.NumTemplate == 12 || docKind.NumTemplate == 27 ||
                docKind.NumTemplate == 28 || docKind.NumTemplate == 70)
            {
                // Syncs the stored rows with ItemsDk. Stored rows for this uidoc whose uid is not
                // in ItemsDk are deleted for good, then every row in ItemsDk is added or updated.
                var itemsDkToDelete = _dkRepos.Entities.Where(o => o.uidoc == CurrentEntity.uidoc).ToList();
                foreach (var itemDkToDelete in itemsDkToDelete)
                {
                    if (!ItemsDk.Select(d => d.uid).Contains(itemDkToDelete.uid))
                        _dkRepos.DeleteForever(itemDkToDelete);
                }
                foreach (var item in ItemsDk)
                {
                    _dkRepos.AddOrUpdateEntity(item);
                }
            }
            var facadeOrgs = InjectionKernelHelper.Get<OrganizationsFacade>();
            var facadeEmpl = InjectionKernelHelper.Get<EmployesFacade>();
            // With child items present, the recalculation runs on those items. Without them it
            // runs on the parent found through ParentType.
            if (ChildItems != null && ChildItems.Count > 0)
            {
                //кадр 1, умолчат 
                if (CurrentEntity.tipdoc == 1 || CurrentEntity.tipdoc == 7)
                {
                    // The cast with as turns any child that is not an mgo_kli into null in the
                    // list.
                    facadeEmpl.RecalcWithPriglFlag(ChildItems.Select(kli => kli as mgo_kli).ToList());
                }
                //Кадровые уведомления
                else if (CurrentEntity.tipdoc == 5 ||
                    CurrentEntity.tipdoc == 6)
                {
                    facadeEmpl.RecalcWithPredpFlag(ChildItems.Select(kli => kli as mgo_kli).ToList());
                }
            }
            else
            {
                // The facades report progress through this callback. CheckBeginInvokeOnUI moves
                // the title update onto the UI thread.
                Action<string> action = log =>
                {
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(
                        () => ((App)App.Current).WndManager.SetMainTitle(log));
                };

                // ParentType 4 marks an employee parent and 2 an organization parent. Other parent
                // types get no recalculation.
                if (CurrentEntity.ParentType == 4)
                {
                    var personal = _kliRepos.Entities.Where(k => k.UidKli == CurrentEntity.ParentUid).ToList();
                    // An empty list means the parent uid matched no row, and nothing is
                    // recalculated.
                    if (personal.Any())
                    {
                        facadeEmpl.RecalcWithGunFlag(personal, null);
                        facadeEmpl.RecalcPeriodicCheckTerm(personal, action);
                    }
                }
                else if (CurrentEntity.ParentType == 2)
                {
                    var orgs = _orgsRepos.Entities.Where(k => k.UidUl == CurrentEntity.ParentUid).ToList();
                    if (orgs.Any())
                    {
                        facadeOrgs.RecalcWithGunFlag(orgs, action);
                    }
                }
            }
            // The base save runs only after all linked records are written. The parent table is
            // then refreshed, which may be its second refresh in one save.
            base.SaveCommandMethod();
            RefreshParentTable();
        }
        #endregion
    }
}
