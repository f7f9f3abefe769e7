/*
 * Drives a searchable pick-list dialog over a dictionary of labelled values. SetItems resets the
 * header, search text and result, sorts the input by key into Items, keeps a separate copy in
 * _allItems as the unfiltered source, and preselects the first entry. Each change to SearchText
 * rebuilds Items from _allItems by a case-insensitive substring match on the keys, or restores the
 * full set when the text is blank. After the dialog closes the caller reads IsOkResult and
 * SelectedItem. ConfirmCommand, which the Return key also reaches, sets IsOkResult to true, and
 * CancelCommand clears SelectedItem.
 */
namespace ValmeVan.Presentation.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    public class HintDialogViewModel : ScalableViewModel
    {
        #region Data

        #endregion

        #region Binding Properties

        /// <summary>
        /// Master copy that filtering reads from. Items is either a filtered new dictionary or this
        /// same instance.
        /// </summary>
        private Dictionary<string, object> _allItems = new Dictionary<string, object>();

        public const string HeaderPropertyName = "Header";

        private string _header = "";

        public const string SearchTextPropertyName = "SearchText";

        private string _searchText = "";

        public const string IsOkResultPropertyName = "IsOkResult";

        private bool _isOkResult = false;

        public const string ItemsPropertyName = "Items";
        private Dictionary<string, object> _items = new Dictionary<string, object>();

        public const string SelectedItemPropertyName = "SelectedItem";

        /// <summary>
        /// Nullable, so that having no selection can be told apart from a chosen pair.
        /// </summary>
        private KeyValuePair<string, object>? _selectedItem = null;

        /// <summary>
        /// Sets and gets the Header property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Header
        {
            get
            {
                return _header;
            }

            set
            {
                _header = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(HeaderPropertyName);
            }
        }


        public string SearchText
        {
            get
            {
                return _searchText;
            }

            // This setter has no equality check, so every assignment raises the change and filters
            // again. Example: with keys Alpha and beta, the text AL is lowered to al and matched
            // against alpha and beta, which leaves only Alpha.
            set
            {
                _searchText = value;
                RaisePropertyChanged(SearchTextPropertyName);

                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    Items = _allItems.Where(i => i.Key.ToLower().Contains(_searchText.ToLower())).ToDictionary(i => i.Key, i => i.Value);
                    return;
                }
                
                // Blank or whitespace-only text shows every item by pointing Items at _allItems
                // itself.
                Items = _allItems;
            }
        }

        /// <summary>
        /// Устанавливает, было ли закрыто окно по кнопке "Выбрать" или "Отмена"
        /// true - По кнопке "Выбрать"
        /// false - По кнопке "Отмена"
        /// </summary>
        public bool IsOkResult
        {
            get
            {
                return _isOkResult;
            }

            set
            {

                if (_isOkResult == value)
                {
                    return;
                }

                var oldValue = _isOkResult;
                _isOkResult = value;
                RaisePropertyChanged(IsOkResultPropertyName);
            }

        }

        /// <summary>
        /// Список отображаемых вариантов
        /// </summary>
        public Dictionary<string, object> Items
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

        public KeyValuePair<string, object>? SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                _selectedItem = value;
                RaisePropertyChanged(SelectedItemPropertyName);
            }
        }

        #endregion

        #region Binding Commands

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ConfirmCommandEnter { get; private set; }

        #endregion

        #region Constructors

        public HintDialogViewModel()
        {
            CancelCommand = new RelayCommand(
                () =>
                {
                    // Clearing the selection, together with IsOkResult staying false, lets the
                    // caller treat cancel as no choice.
                    SelectedItem = null;
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                });

            ConfirmCommand = new RelayCommand(
                () =>
                {
                    IsOkResult = true;
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                },
                () => SelectedItem != null);

            ConfirmCommandEnter = new RelayCommand<KeyEventArgs>(
                (KeyEventArgs args) =>
                    {
                        // Only Return with a selection is handled; other keys, and Return with
                        // nothing selected, go on to the control.
                        if (args.Key == Key.Return)
                        {
                            if (this.SelectedItem != null)
                            {
                                args.Handled = true;
                                this.ConfirmCommand.Execute(null);
                            }                            
                        }
            });
        }
        #endregion

        public void SetItems(Dictionary<string, object> items, string header = "")
        {
            Header = header;
            // SearchText is reset before Items is assigned, because its setter also sets Items to
            // _allItems, which at this point still holds the previous list.
            SearchText = "";
            IsOkResult = false;

            // OrderBy throws if items is null. The input keys are already unique, so ToDictionary
            // cannot meet a duplicate.
            Items = items.OrderBy(i => i.Key).ToDictionary(i => i.Key, i => i.Value);

            // _allItems is refilled by copying rather than made the same instance as Items, so the
            // Clear here leaves the newly assigned Items intact.
            _allItems.Clear();
            foreach (var item in Items)
            {
                _allItems.Add(item.Key, item.Value);
            }

            // Preselecting the first entry enables ConfirmCommand straight away; an empty list
            // leaves SelectedItem unchanged.
            if (Items.Count > 0)
            {
                SelectedItem = Items.First();
            }            

            RefreshScaleFactor();
        }
    }
}
