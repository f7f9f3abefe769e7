/*
 * View model for a dialog that picks a numeric status. The status starts at 16 and is reset to 16
 * by FillDialog. Confirm sets OkResult and closes; the caller then reads Status.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight.Command;
    using Domain.Repository;
    using Domain.Entities;

    public class SelectRslaStatusViewModel : ScalableViewModel {
        #region [ PROPERTIES ]
        readonly IMainDictionary _mainDict;

        public bool OkResult { get; set; }

        public const string StatusPropertyName = "Status";
        /// <summary>
        /// Starting value, also restored by FillDialog on each opening.
        /// </summary>
        private short _status = 16;
        public short Status {
            get {
                return _status;
            }

            set {
                if (_status == value) {
                    return;
                }

                var oldValue = _status;
                _status = value;
                RaisePropertyChanged(StatusPropertyName);
            }
        }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ConfirmCommand { get; private set; }

        #endregion
        #region [ CTOR ]
        public SelectRslaStatusViewModel(IMainDictionary mainDict) {
            _mainDict = mainDict;

            this.CancelCommand = new RelayCommand(() => {
                App.Current.WndManager.CloseCurrentActiveDialog();
            });

            // No can-execute check is given, so Confirm is always enabled and accepts whatever
            // Status holds.
            this.ConfirmCommand = new RelayCommand(() => {
                OkResult = true;
                App.Current.WndManager.CloseCurrentActiveDialog();
            });
        }
        #endregion

        /// <summary>
        /// Must run before each showing: it clears a previous OkResult and restores the default
        /// status.
        /// </summary>
        public void FillDialog() {
            OkResult = false;
            Status = 16;
            this.RefreshScaleFactor();
        }
    }
}
