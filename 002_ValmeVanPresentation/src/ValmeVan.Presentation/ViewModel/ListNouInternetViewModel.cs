/*
 * Lets the user pick an NOU and a date range of at most one week, and shows that NOU's free exam
 * schedule for the current organization. ListNou and SchedulesFromNou are computed getters that
 * call ChopBookingService on each read. Every selection setter raises a change for
 * "SchedulesFromNou", so bound views read it again and a new request is made. The range starts as
 * today through six days later.
 */
using System.Collections.Generic;
using System;
using ValmeVan.Domain.Entities;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Services;
using System.Windows;
using ValmeVan.Domain.Services.NouServices;

namespace ValmeVan.Presentation.ViewModel
{
    public class ListNouInternetViewModel : ScalableViewModel
    {
        public const string SelectedNouCodePropertyName = "SelectedNouCode";
        private Guid _selectedNouCode;

        public const string SelectedDateFromPropertyName = "SelectedDateFrom";
        private DateTime? _selectedDateFrom = DateTime.Today;

        public const string SelectedDateToPropertyName = "SelectedDateTo";
        private DateTime? _selectedDateTo = DateTime.Today.AddDays(6);

        public List<Domain.Entities.mgo_slov> ListNou 
        {
            get
            {
                List<Domain.Entities.mgo_slov> ListNou = new List<Domain.Entities.mgo_slov>();
                try
                {
                    // The region is the current UVD's region text parsed as an integer. A
                    // non-numeric value throws FormatException, which is handled like a service
                    // failure: the exception text is shown and the list stays empty. Each key
                    // becomes rdesc as text and each value becomes rdescf.
                    foreach (var item in new ChopBookingService().GetEducationalOrgs(ProgramContext.CurrentOrganization.UidUl, Int32.Parse(ProgramContext.CurrentUvd.region)))
                    {
                        ListNou.Add(new Domain.Entities.mgo_slov()
                        {
                            rdesc = item.Key.ToString(),
                            rdescf = item.Value,
                        });
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
                return ListNou;
            }
        }

        public List<ExamScheduleData> SchedulesFromNou
        {
            get
            {
                var result = new List<ExamScheduleData>();
                // Returns an empty list unless an NOU is chosen and both dates are set. Service
                // exceptions are discarded without a message, which also yields an empty list.
                if (SelectedNouCode != Guid.Empty)
                {
                    if (SelectedDateFrom.HasValue)
                    {
                        if (SelectedDateTo.HasValue)
                        {
                            try
                            {
                                result = new ChopBookingService().GetFreeSchedule(ProgramContext.CurrentOrganization.UidUl, SelectedNouCode, SelectedDateFrom.Value, SelectedDateTo.Value);
                            }
                            catch
                            {
                            }
                        }

                    }
                }
                return result;
            }
        }

        public Guid SelectedNouCode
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
                this.RaisePropertyChanged("SchedulesFromNou");
            }
        }

        public DateTime? SelectedDateFrom
        {
            get { return this._selectedDateFrom; }
            set
            {
                if (this._selectedDateFrom == value)
                {
                    return;
                }

                var oldValue = this._selectedDateFrom;
                this._selectedDateFrom = value;
                // Moving the start also moves the end to the start plus six days through the
                // SelectedDateTo setter. A null start uses DateTime's default value as the base.
                this.SelectedDateTo = _selectedDateFrom.GetValueOrDefault().AddDays(6); //1 неделя

                this.RaisePropertyChanged(SelectedDateFromPropertyName);
                this.RaisePropertyChanged("SchedulesFromNou");
            }
        }

        public DateTime? SelectedDateTo
        {
            get { return this._selectedDateTo; }
            set
            {
                if (this._selectedDateTo == value)
                {
                    return;
                }

                var oldValue = this._selectedDateTo;
                this._selectedDateTo = value;

                // Caps the end at the start plus six days: for example, start D and end D+10
                // stores D+6 and shows a warning. An end before the start is not checked here.
                if (_selectedDateTo > SelectedDateFrom.GetValueOrDefault().AddDays(6))
                {
                    this._selectedDateTo = SelectedDateFrom.GetValueOrDefault().AddDays(6);
                    ((App)Application.Current).WndManager.ShowWarningMessage("Максимальный период 1 неделя.");
                }

                this.RaisePropertyChanged(SelectedDateToPropertyName);
                this.RaisePropertyChanged("SchedulesFromNou");
            }
        }
    }
}
