/*
 * View model for a column-selection dialog. It holds a list of column rows and an OkResult flag:
 * Confirm sets the flag to true, Cancel sets it to false, and both close the dialog.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight.Command;
    using System;
    using Domain.Entities;
    using System.Collections.Generic;

    public class SelectColumnsViewModel : ScalableViewModel {
        #region [ PROPERTIES ]
        /// <summary>
        /// Reset to false by FillDialog and by Cancel; only Confirm sets it to true.
        /// </summary>
        public bool OkResult { get; set; }

        public const string ItemsPropertyName = "Items";
        private List<mgo_datagrid_column_data> _items = new List<mgo_datagrid_column_data>();
        /// <summary>
        /// The setter compares by reference, so a notification is raised only when a different list
        /// instance is assigned. Edits to the existing list raise nothing.
        /// </summary>
        public List<mgo_datagrid_column_data> Items {
            get {
                return _items;
            }

            set {
                if (_items == value) {
                    return;
                }

                var oldValue = _items;
                _items = value;
                RaisePropertyChanged(ItemsPropertyName);
            }
        }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ConfirmCommand { get; private set; }

        #endregion
        #region [ CTOR ]
        public SelectColumnsViewModel() {

            this.CancelCommand = new RelayCommand(() => {
                OkResult = false;
                App.Current.WndManager.CloseCurrentActiveDialog();
            });

            this.ConfirmCommand = new RelayCommand(() => {
                OkResult = true;
                App.Current.WndManager.CloseCurrentActiveDialog();
            },
                () => {
                    return true;
                });
        }
        #endregion

        /// <summary>
        /// Resets only OkResult and the scale, leaving Items as the caller last set them.
        /// </summary>
        public void FillDialog(DateTime? preselectedDate = null) {
            OkResult = false;

            this.RefreshScaleFactor();
        }
    }
}
