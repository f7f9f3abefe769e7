/*
 * Backs a date-picking dialog. FillDialog resets OkResult to false and preselects the given date,
 * which may be null. ConfirmCommand is enabled only when Date has a value, and it sets OkResult to
 * true before closing. CancelCommand closes without touching OkResult or Date, so the caller must
 * check OkResult before using Date.
 */
namespace ValmeVan.Presentation.ViewModel
{
    using System;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using ValmeVan.Domain.Repository;

    public class SelectDateViewModel : ScalableViewModel
    {
        #region Data

        private readonly IMainDictionary _mainDict;

        #endregion

        #region Binding Properties

        public const string DatePropertyName = "Date";
        private DateTime? _date;

        /// <summary>
        /// Plain auto-property that raises no change notification; the caller reads it after the
        /// dialog closes.
        /// </summary>
        public bool OkResult { get; set; }
        public DateTime? Date
        {
            get
            {
                return _date;
            }

            set
            {
                if (_date == value)
                {
                    return;
                }

                var oldValue = _date;
                _date = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(DatePropertyName);
            }
        }
        #endregion

        #region Binding Commands

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        #endregion

        #region Constructors

        public SelectDateViewModel(IMainDictionary mainDict)
        {
            _mainDict = mainDict;

            CancelCommand = new RelayCommand(
                () =>                 
                    {
                        App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                    });

            ConfirmCommand = new RelayCommand(
                () =>
                {
                    OkResult = true;
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                },
                () => Date != null);
        }

        #endregion

        public void FillDialog(DateTime? preselectedDate = null)
        {            
            OkResult = false;
            Date = preselectedDate;

            RefreshScaleFactor();
        }
    }
}
