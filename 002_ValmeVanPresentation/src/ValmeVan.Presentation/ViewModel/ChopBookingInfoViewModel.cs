/*
 * Lets a user pick a legal entity, an NOU and a date, fetches that entity's bookings for the date
 * from ChopBookingService, and offers to cancel a single booking. The list sources SlovUl, ListNou
 * and SlovBookingStatus are getters that query the shared BellatorContext or the NOU connector on
 * every read, so nothing is cached. The three Selected* properties feed both the fetch command's
 * enabled check and the service calls. GetChopBookingInfo and CancelBooking cast the nullable
 * selections to Guid and DateTime, so an unset selection throws inside their try blocks and ends
 * in a warning.
 */
using ValmeVan.Domain.Entities;
using System;
using ValmeVan.Domain.Services.NouServices;
using System.Windows;
using System.Runtime.Remoting.Messaging;
using System.Linq;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;

namespace ValmeVan.Presentation.ViewModel
{
    public class ChopBookingInfoViewModel: ScalableViewModel
    {
        private Domain.Entities.BellatorContext _context;
        /// <summary>
        /// Builds the legal-entity list from mgo_ul rows with tiporg 107 and pr_status 1, sorted by
        /// namekrat. Each row becomes an mgo_slov whose rdesc holds UidUl as text and whose rdescf
        /// holds the short name followed by the OGRN in parentheses.
        /// </summary>
        public List<Domain.Entities.mgo_slov> SlovUl
        {
            get
            {
                var ulName = _context.mgo_ul.Where(w => w.tiporg == 107 &&
                                                        w.pr_status == 1)
                    .OrderBy(o => o.namekrat);
                List<Domain.Entities.mgo_slov> SlovUl = new List<Domain.Entities.mgo_slov>();
                foreach (var item in ulName)
                {
                    SlovUl.Add(new Domain.Entities.mgo_slov()
                    {
                        rdesc = item.UidUl.ToString(),
                        rdescf = item.namekrat + " (ОГРН: " + item.ogrn + ")",
                    });
                }
                return SlovUl;
            }
        }
        /// <summary>
        /// Asks the NOU connector for its list on every read. Any exception is shown in a message
        /// box with the full exception text, and an empty list is returned instead.
        /// </summary>
        public List<NouObj> ListNou
        {
            get
            {
                List<NouObj> ListNou = new List<NouObj>();
                
                try
                {
                    ListNou = new NouChopConnectorService().GetData();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
                return ListNou;
            }
        }
        public List<Domain.Entities.mgo_slov> SlovBookingStatus
        {
            get
            {
                // Takes dictionary entries with nomsl 7055 that are not marked archived.
                var SlovBookingStatus = _context.mgo_slov.Where(r => r.arc == false && r.nomsl == 7055).ToList();
                    
                return SlovBookingStatus;
                    
            }
        }
        
        public const string ChopBookingInfoPropertyName = "ChopBookingInfo";
        private List<ChopBookingInformation> _chopBookingInfo;

        public List<ChopBookingInformation> ChopBookingInfo
        {
            get
            {
                return this._chopBookingInfo;
            }

            set
            {
                // Compares references, so assigning a new list with the same contents still raises
                // the change.
                if (this._chopBookingInfo == value)
                {
                    return;
                }

                var oldValue = this._chopBookingInfo;
                this._chopBookingInfo = value;

                // Update bindings, no broadcast
                this.RaisePropertyChanged(ChopBookingInfoPropertyName);
            }
        }
        public const string SelectedUidUlPropertyName = "SelectedUidUl";
        private Guid? _selectedUidUl;
        public Guid? SelectedUidUl
        {
            get { return this._selectedUidUl; }
            set
            {
                if (this._selectedUidUl == value)
                {
                    return;
                }

                var oldValue = this._selectedUidUl;
                this._selectedUidUl = value;

                this.RaisePropertyChanged(SelectedUidUlPropertyName);
            }
        }

        public const string SelectedNouCodePropertyName = "SelectedNouCode";
        private string _selectedNouCode;
        public string SelectedNouCode
        {
            get { return this._selectedNouCode; }
            set
            {
                if (this._selectedNouCode == value)
                {
                    return;
                }

                var oldValue = this._selectedNouCode;
                this._selectedNouCode = value;

                this.RaisePropertyChanged(SelectedNouCodePropertyName);
            }
        }

        public const string SelectedDatePropertyName = "SelectedDate";
        private DateTime? _selectedDate;
        public DateTime? SelectedDate
        {
            get { return this._selectedDate; }
            set
            {
                if (this._selectedDate == value)
                {
                    return;
                }

                var oldValue = this._selectedDate;
                this._selectedDate = value;

                this.RaisePropertyChanged(SelectedDatePropertyName);
            }
        }

        public RelayCommand ChopBookingInfoCommand { get; private set; }

        public RelayCommand<Guid> CancelBookingCommand { get; private set; }

        public ChopBookingInfoViewModel(BellatorContext context)
        {
            _context = context;
            // Executing replaces ChopBookingInfo with a fresh fetch, which raises its change
            // notification. The can-execute check needs a non-empty NOU code, a date, and a UID
            // that differs from Guid.Empty.
            ChopBookingInfoCommand = new RelayCommand(
                () =>
                {
                    ChopBookingInfo = GetChopBookingInfo();
                },
                () =>
                {
                    return this.SelectedUidUl != Guid.Empty && !string.IsNullOrEmpty(this.SelectedNouCode) && this.SelectedDate != null;
                });
            // The booking id arrives as the command parameter, while the legal entity comes from
            // SelectedUidUl.
            this.CancelBookingCommand = new RelayCommand<Guid>(
                (bookingId) =>
                {
                    this.CancelBooking(bookingId);
                });
        }

        private List<ChopBookingInformation> GetChopBookingInfo()
        {
            List<ChopBookingInformation> ChopBookingInfo = new List<ChopBookingInformation>();
            
            try
            {
                // First throws when no NOU in the freshly fetched list has SelectedNouCode, which
                // sends control to the catch before any booking request. If the connector itself
                // fails, ListNou shows its message box, returns an empty list, and this line then
                // throws as well.
                ListNou.First(n => n.NouCode == SelectedNouCode);

                ChopBookingInfo = new ChopBookingService().GetDateBookings((Guid)SelectedUidUl, (DateTime)SelectedDate);
            }
            catch (Exception)
            {
                ((App)Application.Current).WndManager.ShowWarningMessage("Нет доступа к информации по заданным параметрам.");
            }
            // On any failure the empty list created above is returned, so the bound results are
            // replaced by an empty list.
            return ChopBookingInfo;
        }

        public void CancelBooking(Guid bookingId)
        {
            // Declining the confirmation returns before any service call.
            if (!((App)Application.Current).WndManager.ShowQuestionMessage("ВНИМАНИЕ! Будет отправлен запрос в НОУ на отмену брони. Продолжить?"))
            { return; }
            try
            {
                ListNou.First(n => n.NouCode == SelectedNouCode);
                var result = new ChopBookingService().CancelBooking((Guid)SelectedUidUl, bookingId, "");

                // A null or empty result string counts as success; any other text is shown to the
                // user as it is.
                if (string.IsNullOrEmpty(result))
                {
                    ((App)Application.Current).WndManager.ShowWarningMessage("Запрос отправлен в НОУ. Изменения отобразятся после обновления информации.");
                }
                else
                {
                    ((App)Application.Current).WndManager.ShowWarningMessage(result);
                }

            }
            catch (Exception)
            {
                ((App)Application.Current).WndManager.ShowWarningMessage("Нет доступа к выбранному НОУ.");
            }

        }
    }
}
