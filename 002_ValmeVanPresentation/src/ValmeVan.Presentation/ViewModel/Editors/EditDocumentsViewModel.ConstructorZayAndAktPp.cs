/*
 * Part of the document editor view model: the constructor stores the context, repositories and
 * booking service and builds the relay commands the view binds to. SendZayPpToNou runs
 * CheckReadyZayToNou on the current document, builds a booking package from ItemsDk and the chosen
 * schedule, submits it and, on success, marks the document as sent. CheckAktPpInProtocols finds
 * the newest test result for the person who owns the document and, once the user confirms, copies
 * that result and its protocol into CurrentEntity. All of these read CurrentEntity, ItemsDk,
 * ListNou and SchedulesFromNou, so those must be loaded before the commands run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.InputOutput;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.NouServices;
using ValmeVan.Presentation.Infrastructure;
using ValmeVan.Presentation.Messages;
using System.Windows.Controls;
using Gui.Controls;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// Редактиование документов.
    /// </summary>
    public partial class EditDocumentsViewModel : EditorBaseViewModel<mgo_doc>
    {
        #region Поля
        /// <summary>
        /// Captured once when the instance is created and not refreshed afterwards.
        /// </summary>
        private int _curYear = DateTime.Now.Year;
        private int _curMonth = DateTime.Now.Month;
        private Visibility _isVisibleMedForma = Visibility.Collapsed;
        /// <summary>
        /// These start as empty entity instances, not null.
        /// </summary>
        private mgo_dk _dkDoc = new mgo_dk();
        private mgo_dg _dgDoc = new mgo_dg();
        private mgo_po _poDoc = new mgo_po();
        private mgo_docrekv _rekvPrim = new mgo_docrekv();
        private mgo_docrekv _rekvPunkt = new mgo_docrekv();
        private mgo_docrekv _rekvKuda = new mgo_docrekv();
        private mgo_docrekv _rekvKomu = new mgo_docrekv();
        private mgo_docrekv _rekvAdres = new mgo_docrekv();
        private ObservableCollection<mgo_lic_or> _items = new ObservableCollection<mgo_lic_or>();
        private ObservableCollection<mgo_dk> _itemsDk = new ObservableCollection<mgo_dk>();
        #endregion
        #region Конструктор

        /// <summary>
        /// Only fields are assigned and commands built here; the body runs no queries.
        /// </summary>
        public EditDocumentsViewModel(
            BellatorContext context,
            IDocumentsRepository docRepos,
            IDocRekvRepository rekvRepos,
            IWeaponsRepository orRepos,
            IDgDocumentsRepository dgRepos,
            IDkDocumentsRepository dkRepos,
            ITipOrgRepository tiporgRepos,
            IEmployeesRepository kliRepos,
            IOrganizationsRepository orgsRepos,
            ISecuredObjectsRepository soRepos,
            IWeaponRoomsRepository wrRepos,
            ISlovSoRepository slovsoRepos,
            IDocSrokRepository docSrocRepos,
            IUvdRepository uvdRepos,
            IGunCodesRepository gunCodesRepository,
            IWorkersRepository workRepos,
            IPoDocumentsRepository poRepos,
            ExamBookingService examBookingService, ILicOrRepository licOrRepos)
            : base(docRepos)
        {
            _context = context;
            _examBookingService = examBookingService;
            _uvdRepos = uvdRepos;
            _gunCodesRepository = gunCodesRepository;
            _docRepos = docRepos;
            _docSrocRepos = docSrocRepos;
            _wrRepos = wrRepos;
            _soRepos = soRepos;
            _orgsRepos = orgsRepos;
            _poRepos = poRepos;
            _rekvRepos = rekvRepos;
            _orRepos = orRepos;
            _dgRepos = dgRepos;
            _dkRepos = dkRepos;
            _tiporgRepos = tiporgRepos;
            _kliRepos = kliRepos;
            _slovsoRepos = slovsoRepos;
            _workRepos = workRepos;
            _licOrRepos = licOrRepos;

            // Takes the document from the command parameter, while the F1 variant below uses
            // CurrentEntity and ignores every other key.
            ShowVidanaHintCommand =
                new RelayCommand<mgo_doc>(d => ShowDocVidanaHint(d, _docRepos));

            ShowVidanaHintF1Command =
                new RelayCommand<KeyEventArgs>(
                    x =>
                    {
                        if (x.Key == Key.F1) ShowDocVidanaHint(CurrentEntity, _docRepos);
                    });

            ShowOsnVidanaHintCommand = new RelayCommand<mgo_doc>(d => ShowDocOsnVidanaHint(d, _docRepos));

            ShowOsnVidanaHintF1Command =
                new RelayCommand<KeyEventArgs>(
                    x =>
                    {
                        if (x.Key == Key.F1) ShowDocOsnVidanaHint(CurrentEntity, _docRepos);
                    });

            // Opens the gun type dialog in mode 1, filtered by the string parameter; a null result
            // (cancel) leaves OrName and CodeGun as they were.
            SelectWeaponsUlCommand = new RelayCommand<string>(
                ac =>
                {
                    var tg =
                        ((App) Application.Current).WndManager.ShowSelectGunTypeDialog(1, ac);

                    if (tg != null)
                    {
                        OrName = tg.model_title;
                        CodeGun = tg.code_gun;
                    }
                });
            SelectGunCommand = new RelayCommand<string>(s =>
            {
                var gunType = ((App) Application.Current).WndManager.ShowSelectGunTypeDialog(1, s);
                if (gunType != null)
                {
                    OrName = gunType.model_title;
                    CodeGun = gunType.code_gun;
                }
            });
            // A gun row is added only if a weapon room record exists whose UidUl or UidKxo equals
            // the parent document's key. Otherwise the user is told to create one. The can-execute
            // delegate enables the command only once OrName is non-blank, which in practice means
            // after a gun type has been chosen.
            AddGunCommand = new RelayCommand(() =>
                {
                    var parentKey = EntityKeyHelper.GetGuidKey(DocParent, Repository.Context);
                    var kxoColl = _wrRepos.Entities.FirstOrDefault(i => (i.UidUl == parentKey) || (i.UidKxo == parentKey));
                    if (kxoColl != null)
                    {
                        // The new row gets a fresh Guid, links to the current document through
                        // uidoc, and starts with a count of 1.
                        ItemsGun.Add(new mgo_lic_or
                        {
                            Uid = Guid.NewGuid(),
                            UidDoc = CurrentEntity.uidoc,
                            CodeGun = CodeGun,
                            OrName = OrName,
                            OrCount = 1,
                            IsDeleted = false
                        });
                    }
                    else
                    {
                        MessageBox.Show("Необходимо создать КХО");
                    }
                },
                () => !string.IsNullOrWhiteSpace(OrName));

            // Soft delete: the row is flagged IsDeleted but stays in ItemsGun.
            DeleteGunCommand = new RelayCommand<Guid>(
                 Uid =>
                 {
                    
                     var item = ItemsGun.FirstOrDefault(i => i.Uid == Uid);

                     int index = ItemsGun.IndexOf(item);
                     ItemsGun[index].IsDeleted = true;
                   
                 }
             );
            // Unlike gun rows, employee rows are removed from ItemsDk outright. An unmatched uid
            // passes null to Remove, and nothing is removed.
            DeleteDkCommand = new RelayCommand<Guid>(
                uidDk =>
                {
                    var temp = ItemsDk.FirstOrDefault(i => i.uid == uidDk);

                    ItemsDk.Remove(temp);
                }
                );


            CheckAktPpInProtocolsCommand = new RelayCommand(() => CheckAktPpInProtocols());
            // Sending requires a non-blank keyso and an osn_uidoc holding a non-empty Guid;
            // SendZayPpToNou matches that Guid against ExamScheduleId. The status must also not
            // already be SendNou, which blocks a second send of the same document.
            SendZayPpToNouCommand = new RelayCommand(SendZayPpToNou,
                ()=>!string.IsNullOrWhiteSpace(CurrentEntity.keyso)
                    && CurrentEntity.osn_uidoc.HasValue
                    && CurrentEntity.osn_uidoc.GetValueOrDefault() != Guid.Empty
                    && (int?) CurrentEntity.doc_status != (int)DogovorStatus.SendNou);
            ShowScansKliCommand = new RelayCommand<Guid>(
                uidKli =>
                {
                    ((App)Application.Current).WndManager.ShowListKliScans(uidKli);
                });
            _licOrRepos = licOrRepos;
        }

        

        #endregion
        #region Методы

        public void SendZayPpToNou()
        {
            // Each ListNou entry's rdesc is parsed as a Guid and compared with the document's
            // UidNou.
            var nou = ListNou.FirstOrDefault(n => Guid.Parse(n.rdesc) == CurrentEntity.UidNou);
           
            var nouSchedule = SchedulesFromNou.FirstOrDefault(n => n.ExamScheduleId == CurrentEntity.osn_uidoc);
            // Built before validation. Null-conditionals let a missing schedule or organization
            // format as an empty slot instead of throwing.
            var vidana = string.Format("Дата и место ПП: {0:dd.MM.yyyy HH:mm} в {1}", nouSchedule?.DateAndTime, nou?.rdescf);
            // Any non-empty message aborts here, before the package is built or anything is sent.
            var errMessage = CheckReadyZayToNou();
            if (!string.IsNullOrEmpty(errMessage))
            {
                ((App) Application.Current).WndManager.ShowWarningMessage(errMessage);
                return;
            }
            // This runs outside the try, so exceptions while building the package are not turned
            // into the generic failure message below.
            var bookingPackage = new NouBookingService(_context).PrepareChopBookingPackage(ItemsDk.ToList(), CurrentEntity.osn_uidoc.Value, CurrentEntity.ParentUid);

            try
            {
                // A null or empty reply means the booking was accepted; any other text is shown to
                // the user as the refusal reason.
                var sendToNouMessage = new ChopBookingService().TryToBooking(CurrentEntity.ParentUid,bookingPackage);

                if (string.IsNullOrEmpty(sendToNouMessage))
                {
                    // Status and vidana change only on the in-memory entity; nothing is saved in
                    // this method. On a refusal or an exception both stay as they were.
                    CurrentEntity.doc_status = (short)DogovorStatus.SendNou;
                    CurrentEntity.vidana = vidana;
                    ((App)Application.Current).WndManager.ShowWarningMessage("Заявление отправлено в НОУ.");
                }
                else
                {
                    ((App)Application.Current).WndManager.ShowWarningMessage(sendToNouMessage);
                }
            }
            catch(Exception)
            {
                ((App)Application.Current).WndManager.ShowWarningMessage("Ошибка отправки в НОУ. Заявление НЕ принято. Попробуйте позже.");
            }
        }

        /// <summary>
        /// Returns an empty string when the application is ready; otherwise returns one line per
        /// problem found, across all employees.
        /// </summary>
        private string CheckReadyZayToNou()
        {
            var sb = new StringBuilder();
            try
            {
                // First throws when no schedule matches. The empty catch then swallows it, so the
                // seat-count check is skipped rather than reported. Example: 5 rows in ItemsDk
                // against a schedule with Units 4 gives the warning; 4 rows do not.
                ExamScheduleData schedule = SchedulesFromNou.First(n => n.ExamScheduleId == CurrentEntity.osn_uidoc);
                if(ItemsDk.Count > schedule.Units)
                {
                    sb.AppendLine("Количество сотрудников не должно превышать количество мест в расписании." +
                        "Выберите подходящее расписание или удалите из списка 'лишних' сотрудников.");
                }
            }
            catch (Exception) { }

            // Only an explicit false on each flag produces a line, and every missing item for
            // every employee is listed.
            foreach (var dk in ItemsDk)
            {
                if (dk.Kli.pr_pasp == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет Паспорта.");
                if (dk.Kli.pr_svid == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет Свидетельства о квалиф..");
                if (dk.Kli.pr_diplom == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет Диплома о спецподготовке.");
                if (dk.Kli.pr_med == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет Медсправки.");
                if (dk.Kli.pr_arojd == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет Места рождения.");
                if (dk.Kli.pr_areg == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет Адреса регистрации.");
            }

            // One database query per employee. The scans are then checked in memory for the three
            // document types, and each type with no scan adds the matching line.
            foreach (var dk in ItemsDk)
            {
                var scans = _context.mgo_docscans.Where(w => w.ParentUid == dk.UidKli).ToList();
                var iscanpass = scans.FirstOrDefault(w => w.DocType == 11) != null;
                var iscanchosvid = scans.FirstOrDefault(w => w.DocType == 17) != null;
                var iscannotistpp = scans.FirstOrDefault(w => w.DocType == 7) != null;
                if (iscanpass == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет скана Паспорта.");
                if (iscanchosvid == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет скана Удостоверения ЧО.");
                if (iscannotistpp == false)
                    sb.AppendLine(dk.Kli.Fio + ": нет скана Уведомления о ПП.");
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Pass isNoDetectedDisplay as false to suppress the "not found" notice. The whole check is
        /// skipped when the selected organization's tiporg is 2. It still runs when no organization
        /// is selected, because null is not equal to 2.
        /// </summary>
        public void CheckAktPpInProtocols(bool isNoDetectedDisplay = true)
        {
            if (ViewModelLocator.OrganizationsStatic.SelectedEntity?.tiporg != 2)
            {
                var kli =
                _context.mgo_kli.Where(w => w.UidKli == CurrentEntity.ParentUid)
                    .FirstOrDefault();
                // Clients are matched on exact surname, name, patronymic and birthday, then joined
                // to their results, and the single result with the latest TestDate is taken.
                var client = _context.mgo_clients.Where(c => c.f == kli.f && c.i == kli.i && c.o == kli.o && c.birthday == kli.birthday)
                    .Join(_context.mgo_results, c => c.UidClient, r => r.UidClient, (c, r) => new { cli = c, res = r }).OrderByDescending(o => o.res.TestDate)
                    .FirstOrDefault();
                // The result must be newer than date_rsla; a null date_rsla becomes
                // DateTime.MinValue, so any result qualifies. A result that is found but not newer
                // falls through to the "not found" notice.
                if (client != null && client.res.TestDate > kli.date_rsla.GetValueOrDefault())
                {
                    var prot = _docRepos.Entities.FirstOrDefault(d => d.uidoc == client.res.protocol_id);
                    if (prot != null)
                    {
                        // Looks up the protocol type name in dictionary 7003 by tipdoc. A missing
                        // entry yields null, which concatenates as an empty string.
                        var protTypeName = _context.mgo_slov.FirstOrDefault(s => s.nomsl == 7003 && (int)s.valsl == prot.tipdoc)?.rdesc;
                        var protApString = protTypeName + ": " + prot.seria + " № " + prot.nomdocstr + " от "
                                           + prot.datedoc.GetValueOrDefault().ToShortDateString() + " (" +
                                           prot.vidana_code + ")";
                        if (((App)Application.Current).WndManager.ShowQuestionMessage("По данному сотруднику найден"
                            + Environment.NewLine + string.Format("Акт ПП № {0} от {1}", client.res.TestNumber, client.res.TestDate.ToShortDateString())
                            + Environment.NewLine + protApString
                            + Environment.NewLine + "Заполнить поля Акта ПП этими данными?")
                        )
                        {
                            // totalResult true maps to 1, while false or null maps to 2.
                            short pr_result = client.cli.totalResult.GetValueOrDefault() ? (short)1 : (short)2;
                            // kodkat defaults to 51. RankResult is lowercased and "газпром" is
                            // stripped out. Values containing "r" map r4, r5 and r6 to 51, 52 and
                            // 53; any other value with "r" keeps 51. Otherwise a value with "k" is
                            // parsed after removing the k. Example: "Газпромr5" becomes "r5",
                            // which gives 52, and "k3" gives 3.
                            short kodkat = 51;
                            var r = client.res.RankResult.ToLower();
                            if (r.Contains("газпром"))
                                r = r.Replace("газпром", "");
                            if (r.Contains("r"))
                                switch (r)
                                {
                                    case "r4":
                                        kodkat = (short)51;
                                        break;
                                    case "r5":
                                        kodkat = (short)52;
                                        break;
                                    case "r6":
                                        kodkat = (short)53;
                                        break;
                                }
                            else if (r.Contains("k"))
                                kodkat = short.Parse(r.Replace("k", ""));
                            var keyso = client.res.NouCodeResult;
                            // Drops the first three characters of the result code and appends the
                            // test number. Example: code "ABC123" with TestNumber 45 gives
                            // "123/45". The code must be at least three characters long.
                            var nomdoc = keyso.Substring(3) + "/" + client.res.TestNumber.ToString();
                            // pr_hand is set to null, so the check on the last assignment yields
                            // false and CanChangeAktPp locks the filled fields.
                            CurrentEntity.pr_hand = null;
                            CurrentEntity.DateAdd = DateTime.Now;
                            CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                            CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                            CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                            CurrentEntity.doc_status = 1;
                            CurrentEntity.pr_task = 0;
                            CurrentEntity.tipdoc = 24;
                            CurrentEntity.seria = "";
                            CurrentEntity.nomdocstr = nomdoc;
                            CurrentEntity.datedoc = client.res.TestDate;
                            CurrentEntity.vidpp = (short?)client.res.VidPpResult;
                            CurrentEntity.kodkat = kodkat;
                            CurrentEntity.result = pr_result;
                            CurrentEntity.vidana = prot.vidana;
                            CurrentEntity.vidana_code = prot.vidana_code;
                            // Links the document to the protocol. The anul_* fields and prim carry
                            // the protocol's series, number, date and display string.
                            CurrentEntity.osn_uidoc = prot.uidoc;
                            CurrentEntity.keyso = keyso;
                            CurrentEntity.anul_seria = prot.seria;
                            CurrentEntity.anul_nomdocstr = prot.nomdocstr;
                            CurrentEntity.anul_datedoc = prot.datedoc;
                            CurrentEntity.prim = protApString;
                            CanChangeAktPp = CurrentEntity.pr_hand == "1";
                            return;
                        }
                    }
                    // Reached when no protocol was found or the user declined; it returns without
                    // showing any message.
                    return;
                }
                if (isNoDetectedDisplay)
                    ((App) Application.Current).WndManager.ShowInfoMessage(
                        "Акта ПП в загруженных Протоколах (Ведомостях) не обнаружено.");
            }
            
        }

        #endregion
    }
}
