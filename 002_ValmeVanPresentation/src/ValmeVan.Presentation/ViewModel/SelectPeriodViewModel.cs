/*
 * Serves a dialog for choosing a date range. SetData must be called before each show: it resets
 * the range to January 1 of the current year through now and clears IsConfirmed. Confirm sets
 * IsConfirmed and closes the active dialog, while Cancel only closes it. After the dialog closes,
 * the caller reads IsConfirmed to decide whether to use DateBegin and DateEnd.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Presentation.ViewModel.Details;
using ValmeVan.Presentation.ViewModel.Send;

namespace ValmeVan.Presentation.ViewModel
{
    public class SelectPeriodViewModel : ScalableViewModel
    {
        public bool IsConfirmed { get; set; }

        #region DateBegin

        public const string DateBeginPropertyName = "DateBegin";

        private DateTime? _dateBegin;

        public DateTime? DateBegin
        {
            get { return _dateBegin; }

            set
            {
                // Skips the PropertyChanged notification when the value is unchanged, including
                // when null is set over null.
                if (_dateBegin == value)
                {
                    return;
                }

                _dateBegin = value;

                RaisePropertyChanged(DateBeginPropertyName);
            }
        }

        #endregion

        #region DateEnd

        public const string DateEndPropertyName = "DateEnd";

        private DateTime? _dateEnd;

        public DateTime? DateEnd
        {
            get { return _dateEnd; }

            set
            {
                if (_dateEnd == value)
                {
                    return;
                }

                _dateEnd = value;

                RaisePropertyChanged(DateEndPropertyName);
            }
        }

        #endregion

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ConfirmCommand { get; private set; }

        public SelectPeriodViewModel()
        {
            CancelCommand = new RelayCommand(() => ((App) Application.Current).WndManager.CloseCurrentActiveDialog());

            // Confirm can always run, and neither date is checked, even when one is null or
            // DateBegin is after DateEnd.
            ConfirmCommand = new RelayCommand(
                () =>
                    {
                        IsConfirmed = true;
                        ((App)Application.Current).WndManager.CloseCurrentActiveDialog();
                    },
                () => true);
        }

        public void SetData()
        {
            DateBegin = new DateTime(DateTime.Now.Year, 1, 1);
            // DateEnd keeps the current time of day, not midnight, so records later on the same
            // day fall outside the range.
            DateEnd = DateTime.Now;
            IsConfirmed = false;
            RefreshScaleFactor();
        }
    }
}
