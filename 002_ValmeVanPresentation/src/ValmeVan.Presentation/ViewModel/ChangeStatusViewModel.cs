/*
 * View model for a status-change dialog on a record from one of several tables. FillDialog must be
 * called before the dialog is shown. It sets the table name, which picks the status list, and then
 * selects the first status. Every status assignment runs CheckDate, which decides whether a status
 * date is required and whether to show a notice that an order will be created. The confirm command
 * stays disabled until a required date is valid. The caller reads OkResult after the dialog
 * closes.
 */
namespace ValmeVan.Presentation.ViewModel {
    using System;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Domain.Repository;
    using Domain.Entities;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.SqlTypes;
    using Domain.Services;
    using Domain.Models.Enums;

    public class ChangeStatusViewModel : ScalableViewModel {
        #region [ PROPERTIES ]
        /// <summary>
        /// Source of the status dictionary rows; SlovStatus filters its Entities on every read.
        /// </summary>
        readonly IMainDictionary _mainDict;
        /// <summary>
        /// Lower bound for StatusDate, checked by ConfirmCommand only while DateEnabled is true.
        /// </summary>
        private readonly DateTime minDateStatus = new DateTime(2010, 1, 1);

        public const string IsVisibleForOrderPropertyName = "IsVisibleForOrder";
        private bool _isVisibleForOrder = false;

        public const string DateEnabledPropertyName = "DateEnabled";
        private bool _dateEnabled = false;

        public const string StatusDatePropertyName = "StatusDate";
        private DateTime? statusDate = DateTime.Now;

        public const string CurrentStatusPropertyName = "CurrentStatus";
        private short _currentStatus = 1;

        public const string SlovStatusPropertyName = "SlovStatus";

        public const string TbNamePropertyName = "TbName";
        private string _tbName = "";

        public const string OrderNumberPropertyName = "OrderNumber";
        private string _orderNumber = "";

        public const string OrderInfoPropertyName = "OrderInfo";
        private string _orderInfo = "";

        /// <summary>
        /// Set to true only by ConfirmCommand; FillDialog resets it to false, so cancelling or
        /// closing the dialog leaves it false.
        /// </summary>
        public bool OkResult { get; set; }

        public bool IsVisibleForOrder {
            get { return _isVisibleForOrder; }
            set {
                if (_isVisibleForOrder == value) {
                    return;
                }

                var oldValue = _isVisibleForOrder;
                _isVisibleForOrder = value;
                RaisePropertyChanged(IsVisibleForOrderPropertyName);
            }
        }

        public bool DateEnabled {
            get { return _dateEnabled; }
            set {
                if (_dateEnabled == value) {
                    return;
                }

                var oldValue = _dateEnabled;
                _dateEnabled = value;
                RaisePropertyChanged(DateEnabledPropertyName);
            }
        }

        public DateTime? StatusDate {
            get { return statusDate; }
            set {
                if (statusDate == value) {
                    return;
                }

                var oldValue = statusDate;
                statusDate = value;
                RaisePropertyChanged(StatusDatePropertyName);
            }
        }

        /// <summary>
        /// The setter has no equality check, so re-assigning the same status still runs CheckDate.
        /// For date-requiring statuses that resets StatusDate to the current time, replacing any
        /// date the user picked.
        /// </summary>
        public short CurrentStatus {
            get { return _currentStatus; }
            set {
                var oldValue = _currentStatus;
                _currentStatus = value;
                CheckDate();
                RaisePropertyChanged(CurrentStatusPropertyName);
            }
        }

        /// <summary>
        /// Rebuilt from the dictionary on every get: rows are sorted by rdesc, archived rows are
        /// dropped, and rows are filtered by nomsl and, for some tables, by an allowed set of
        /// valsl. Any TbName not listed, including the empty default, gets the fallback set.
        /// </summary>
        public List<mgo_slov> SlovStatus {
            get {
                List<mgo_slov> stats = new List<mgo_slov>();
                switch (TbName) {
                    case "mgo_doc":
                        stats = _mainDict.Entities.OrderBy(o => o.rdesc).Where(r => !r.arc && r.nomsl == 7008).ToList();
                        break;
                    case "mgo_kxo_or":
                        stats = _mainDict.Entities.OrderBy(o => o.rdesc).Where(r => !r.arc && r.nomsl == 7009).ToList();
                        break;
                    case "mgo_ul":
                        // "mgo_ul" allows valsl 1, 3, 8 and 10, and "mgo_kli" allows 1, 3, 8, 11
                        // and 12. Both extend the default set of 1, 3 and 8.
                        stats = _mainDict.Entities.OrderBy(o => o.rdesc).Where(r => !r.arc && r.nomsl == 7035 && (r.valsl == 1 || r.valsl == 3 || r.valsl == 8 || r.valsl == 10)).ToList();
                        break;
                    case "mgo_kli":
                        stats = _mainDict.Entities.OrderBy(o => o.rdesc).Where(r => !r.arc && r.nomsl == 7035 && (r.valsl == 1 || r.valsl == 3 || r.valsl == 8 || r.valsl == 11 || r.valsl == 12)).ToList();
                        break;
                    default:
                        stats = _mainDict.Entities.OrderBy(o => o.rdesc).Where(r => !r.arc && r.nomsl == 7035 && (r.valsl == 1 || r.valsl == 3 || r.valsl == 8)).ToList();
                        break;
                }
                return stats;
            }
        }

        public string TbName {
            get { return _tbName; }
            set {
                if (_tbName == value) {
                    return;
                }

                var oldValue = _tbName;
                _tbName = value;
                RaisePropertyChanged(TbNamePropertyName);
                // SlovStatus has no backing field, so changing the table raises its change
                // notification too; otherwise a bound list would keep showing the previous table's
                // statuses.
                RaisePropertyChanged(SlovStatusPropertyName);
            }
        }

        public string OrderNumber {
            get { return _orderNumber; }
            set {
                if (_orderNumber == value) {
                    return;
                }

                var oldValue = _orderNumber;
                _orderNumber = value;
                RaisePropertyChanged(OrderNumberPropertyName);
            }
        }

        public string OrderInfo {
            get { return _orderInfo; }
            set {
                if (_orderInfo == value) {
                    return;
                }

                var oldValue = _orderInfo;
                _orderInfo = value;
                RaisePropertyChanged(OrderInfoPropertyName);
            }
        }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        #endregion

        #region [ CTOR ]
        public ChangeStatusViewModel(IMainDictionary mainDict) {
            _mainDict = mainDict;

            this.CancelCommand = new RelayCommand(() => {
                App.Current.WndManager.CloseCurrentActiveDialog();
            });

            // Confirming marks the result and closes the dialog. The caller then reads
            // CurrentStatus and StatusDate.
            this.ConfirmCommand = new RelayCommand(
                () => {
                    OkResult = true;
                    App.Current.WndManager.CloseCurrentActiveDialog();
                },
                () => {
                    // Without a required date, confirming is always allowed. With one, StatusDate
                    // must be non-null and on or after 2010-01-01. A null date makes the lifted
                    // comparison false, so the command stays disabled until a date is chosen.
                    if (DateEnabled) {
                        if (DateEnabled && StatusDate >= minDateStatus) {
                            return true;
                        } else {
                            return false;
                        }
                    } else {
                        return true;
                    }
                });
        }
        #endregion

        /// <summary>
        /// Order matters. TbName is set first so that SlovStatus queries the right table before the
        /// first status is picked.
        /// </summary>
        public void FillDialog(string tbName) {
            TbName = tbName;
            OkResult = false;
            // Clears the date left from a previous use; CheckDate below sets it again if the
            // status needs one.
            StatusDate = default(DateTime?);
            // Picks the alphabetically first allowed status by rdesc. Its setter runs CheckDate.
            var item = SlovStatus.FirstOrDefault();
            if (item != null) {
                CurrentStatus = item.valsl;
            }
            // Runs again so flags are recomputed even when the list is empty and CurrentStatus
            // keeps its previous value.
            CheckDate();
            this.RefreshScaleFactor();
        }

        /// <summary>
        /// Recomputes DateEnabled, StatusDate, IsVisibleForOrder and OrderInfo from TbName and
        /// CurrentStatus. Any exception is caught and ignored, leaving whichever properties were
        /// already set.
        /// </summary>
        private void CheckDate() {
            try {
                // Resets the order notice first, so only the matching branch below can turn it on.
                IsVisibleForOrder = false;
                OrderInfo = "";
                // "mgo_doc" and "mgo_kxo_or" always require a date set to now, whatever the
                // status.
                switch (TbName) {
                    case "mgo_doc":
                        DateEnabled = true;
                        StatusDate = DateTime.Now;
                        break;
                    case "mgo_kxo_or":
                        DateEnabled = true;
                        StatusDate = DateTime.Now;
                        break;
                    case "mgo_kli":
                        if (CurrentStatus == 1) {
                            DateEnabled = true;
                            StatusDate = DateTime.Now;
                            // A null tiporg counts as 0. For example, tiporg 5 shows the notice,
                            // while 2 or 132 show none; the date is still required in either case.
                            if ((ProgramContext.CurrentOrganization.tiporg ?? 0) != 2 && (ProgramContext.CurrentOrganization.tiporg ?? 0) != 132) {
                                IsVisibleForOrder = true;
                                OrderInfo = "Будет создан Приказ о приеме на работу";
                            }
                        } else if (CurrentStatus == 3) {
                            DateEnabled = true;
                            StatusDate = DateTime.Now;
                            // Status 3 hides the notice only for tiporg 2, unlike status 1, which
                            // also excludes 132.
                            if ((ProgramContext.CurrentOrganization.tiporg ?? 0) != 2) {
                                IsVisibleForOrder = true;
                                OrderInfo = "Будет создан Приказ об увольнении с работы";
                            }
                        } else {
                            // Any other status needs no date: the date is cleared, so the confirm
                            // check passes without one.
                            DateEnabled = false;
                            StatusDate = null;

                            IsVisibleForOrder = false;
                            OrderInfo = "";
                        }
                        break;
                    default:
                        // Outside "mgo_kli", only status 3 requires a date, and this branch never
                        // shows the order notice.
                        if (CurrentStatus == 3) {
                            DateEnabled = true;
                            StatusDate = DateTime.Now;
                        } else {
                            DateEnabled = false;
                            StatusDate = null;

                            IsVisibleForOrder = false;
                        }
                        break;
                }
            } catch (Exception) {
            }
        }

    }
}
