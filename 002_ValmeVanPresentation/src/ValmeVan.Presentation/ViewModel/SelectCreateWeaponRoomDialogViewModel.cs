/*
 * Backs a dialog for choosing one non-archived dictionary entry with nomsl 7043. SetItems must be
 * called before the dialog is shown: it loads those entries, sorts them by rdescf and refreshes
 * the scale. After the dialog closes the caller reads SelectedItem. ConfirmCommand requires a
 * selection and closes with it still set, while CancelCommand sets it to null so the caller sees
 * that nothing was chosen.
 */
namespace ValmeVan.Presentation.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Repository;
    using ValmeVan.Domain.Repository.Concrete;

    public class SelectCreateWeaponRoomDialogViewModel : ScalableViewModel
    {
        #region Data

        MainDictionary _dict;
        
        #endregion

        #region Binding Properties

        public const string ItemsPropertyName = "Items";

        public const string SelectedItemPropertyName = "SelectedItem";

        private List<mgo_slov> _items = new List<mgo_slov>();     

        private mgo_slov _selectedItem;

        /// <summary>
        /// The setter compares references, so each newly assigned list raises ItemsPropertyName
        /// even when its contents match the old one.
        /// </summary>
        public List<mgo_slov> Items
        {
            get
            {
                return _items;
            }
            set
            {
                if (_items == value)
                {
                    return;
                }

                var oldValue = _items;
                _items = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(ItemsPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the SelectedItem property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public mgo_slov SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                if (_selectedItem == value)
                {
                    return;
                }

                var oldValue = _selectedItem;
                _selectedItem = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(SelectedItemPropertyName);
            }
        }

        #endregion

        #region Binding Commands

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        #endregion

        #region Constructors
        public SelectCreateWeaponRoomDialogViewModel(MainDictionary dict)
        {
            _dict = dict;                      

            bool isDesignMode = this.IsInDesignMode;

            CancelCommand = new RelayCommand(
                () =>
                {
                    SelectedItem = null;
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                });

            ConfirmCommand = new RelayCommand(
                () =>
                {
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                },
                () => SelectedItem != null);
        }
        #endregion


        public void SetItems()
        {
            // The empty list assigned here is replaced at once by the query result, and each of
            // the two assignments raises its own change notification.
            Items = new List<mgo_slov>();
            Items = _dict.Entities.Where(d => d.nomsl == 7043 && d.arc == false).ToList();
            // Sorting is skipped for zero or one entry, where the order cannot change.
            if (Items.Count > 1)
            {
                Items = Items.OrderBy(i => i.rdescf).ToList();
            }

            RefreshScaleFactor();
        }
    }
}
