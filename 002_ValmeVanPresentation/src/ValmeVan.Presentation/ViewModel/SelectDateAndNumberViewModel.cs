/*
 * View model for a dialog that asks for a date and a number, with an optional message shown.
 * Confirm stays disabled until both are filled. The caller calls FillDialog before showing the
 * dialog and checks OkResult afterwards.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight.Command;
    using System;
    using Domain.Repository;

    public class SelectDateAndNumberViewModel : ScalableViewModel {
        #region [ PROPERTIES ]
        readonly IMainDictionary _mainDict;

        public bool OkResult { get; set; }

        public const string DatePropertyName = "Date";
        private Nullable<DateTime> _date = null;
        /// <summary>
        /// Nullable so the dialog can open with no date chosen; the confirm check requires a value.
        /// </summary>
        public Nullable<DateTime> Date {
            get {
                return _date;
            }

            set {
                if (_date == value) {
                    return;
                }

                var oldValue = _date;
                _date = value;
                RaisePropertyChanged(DatePropertyName);
            }
        }

        public const string NumberPropertyName = "Number";
        private string _number = null;
        /// <summary>
        /// Starts as null and is reset to null by FillDialog, so each opening asks for a new
        /// number.
        /// </summary>
        public string Number {
            get {
                return _number;
            }

            set {
                if (_number == value) {
                    return;
                }

                var oldValue = _number;
                _number = value;
                RaisePropertyChanged(NumberPropertyName);
            }
        }

        public const string MessagePropertyName = "Message";
        private string _message = "";
        public string Message {
            get {
                return _message;
            }

            set {
                if (_message == value) {
                    return;
                }

                var oldValue = _message;
                _message = value;
                RaisePropertyChanged(MessagePropertyName);
            }
        }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ConfirmCommand { get; private set; }

        #endregion
        #region [ CTOR ]
        public SelectDateAndNumberViewModel(IMainDictionary mainDict) {
            _mainDict = mainDict;

            this.CancelCommand = new RelayCommand(() => {
                App.Current.WndManager.CloseCurrentActiveDialog();
            });

            this.ConfirmCommand = new RelayCommand(() => {
                OkResult = true;
                App.Current.WndManager.CloseCurrentActiveDialog();
            },
                () => {
                    // Enabled only when a date is set and the number has non-whitespace text; for
                    // example, "  " keeps it disabled.
                    return Date.HasValue && !String.IsNullOrWhiteSpace(Number);
                });
        }
        #endregion

        /// <summary>
        /// A null preselectedDate leaves Confirm disabled until the user picks a date. The message
        /// is shown as given, including null.
        /// </summary>
        public void FillDialog(DateTime? preselectedDate = null, string message = null) {
            OkResult = false;
            Date = preselectedDate;
            Number = null;
            Message = message;

            this.RefreshScaleFactor();
        }
    }
}
