/*
 * Runs a gun-code picker dialog: the constructor loads every gun code and a dictionary of weapon
 * kinds once, and FillItems builds a category tree for the chosen mode and selects a default node.
 * FilterItems then narrows the in-memory code list to that node, plus any text search, and picks
 * the first result. SelectorChanged and FindCommand both route through FilterItems, sharing the
 * remembered node in _selectedSelectorItem. ConfirmCommand is enabled only while SelectedItem is
 * set, and CancelCommand clears SelectedItem before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Presentation.ViewModel
{
    public class SelectGunTypeViewModel : ScalableViewModel
    {
        private readonly IGunCodesRepository _repository;
        private readonly IGunCalibrsRepository _guncalRepos;
        private readonly IMainDictionary _mainDictionary;
        /// <summary>
        /// Full code list, read from the repository once in the constructor; every filter starts
        /// from it rather than querying again.
        /// </summary>
        private List<mgo_gun_code> _allItems;
        /// <summary>
        /// Mode last passed to FillItems; it starts at 1, and the constructor uses that value to
        /// build the first tree.
        /// </summary>
        private int _prKxo = 1;
        public const string SearchPatternPropertyName = "SearchPattern";

        private string _searchPattern = "";

        public string SearchPattern
        {
            get { return _searchPattern; }
            set
            {
                // Strings compare by value here, so setting the same text again raises no
                // PropertyChanged.
                if (_searchPattern == value)
                {
                    return;
                }

                var oldValue = _searchPattern;
                _searchPattern = value;

                RaisePropertyChanged(SearchPatternPropertyName);
            }
        }

        public const string ItemsPropertyName = "Items";

        private List<mgo_gun_code> _items = new List<mgo_gun_code>();

        public List<mgo_gun_code> Items
        {
            get
            {
                return _items;
            }

            set
            {
                // Lists compare by reference, so assigning a different list with identical
                // contents still notifies the view.
                if (_items == value)
                {
                    return;
                }

                var oldValue = _items;
                _items = value;

                RaisePropertyChanged(ItemsPropertyName);
            }
        }

        /// <summary>
        /// Non-archived dictionary rows with nomsl 7030, the only rows GetSelectorItemByCode
        /// searches.
        /// </summary>
        private List<mgo_slov> _guns = new List<mgo_slov>();

        private List<SelectGunTypeSelectorItem> _selectorItems = new List<SelectGunTypeSelectorItem>();
        /// <summary>
        /// Node last applied by FilterItems; FindCommand reuses it so a text search stays within
        /// the current category.
        /// </summary>
        private SelectGunTypeSelectorItem _selectedSelectorItem;

        public const string SelectorItemsPropertyName = "SelectorItems";

        public List<SelectGunTypeSelectorItem> SelectorItems
        {
            get
            {
                return _selectorItems;
            }

            set
            {
                if (_selectorItems == value)
                {
                    return;
                }

                var oldValue = _selectorItems;
                _selectorItems = value;

                RaisePropertyChanged(SelectorItemsPropertyName);
            }
        }

        public const string SelectedItemPropertyName = "SelectedItem";

        private mgo_gun_code _selectedItem;

        public mgo_gun_code SelectedItem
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

                RaisePropertyChanged(SelectedItemPropertyName);
            }
        }


        /// <summary>
        /// Rebuilt from the repository on every read, not cached; rows with a null rnumber are
        /// skipped and the rest become dictionary-shaped entries with rnumber as valsl and code as
        /// rdesc.
        /// </summary>
        public List<mgo_slov> SlovCalibr
        {
            get
            {
                var res = _guncalRepos.Entities.Where(cal => cal.rnumber != null);
                var slovCalRes = new List<mgo_slov>();
                foreach (var calibr in res)
                {
                    var calValue = (short) calibr.rnumber;
                    slovCalRes.Add(new mgo_slov() {valsl = calValue, rdesc = calibr.code});
                }
                return slovCalRes;

            }
        }

        private List<mgo_slov> _slovGunKind;

        public List<mgo_slov> SlovGunKind
        {
            get
            {
                // Loaded on first read and cached; unlike _guns it keeps archived rows with nomsl
                // 7030.
                return _slovGunKind ??
                   (_slovGunKind = _mainDictionary.Entities.Where(r => r.nomsl == 7030).ToList());
            }
        }
        private List<mgo_slov> _slovGunType;

        public List<mgo_slov> SlovGunType
        {
            get
            {
                // Same lazy caching, for dictionary rows with nomsl 7029.
                return _slovGunType ??
                       (_slovGunType = _mainDictionary.Entities.Where(r => r.nomsl == 7029).ToList());
            }
        }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ConfirmCommand { get; private set; }
        public RelayCommand<RoutedPropertyChangedEventArgs<object>> SelectorChanged { get; private set; }
        public RelayCommand FindCommand { get; private set; }

        public SelectGunTypeViewModel(IGunCodesRepository repository, IMainDictionary mainDictionary,
            IGunCalibrsRepository guncalRepos)
        {
            _repository = repository;
            _mainDictionary = mainDictionary;
            _guncalRepos = guncalRepos;
            
            _guns = _mainDictionary.Entities.Where(d => d.arc == false && d.nomsl == 7030).ToList();
            _allItems = _repository.Entities.ToList();
            Items = new List<mgo_gun_code>();
            // An empty pattern means FillItems only builds the tree and applies the default node,
            // without running a search.
            FillItems(_prKxo, "");

            CancelCommand = new RelayCommand(() =>
            {
                // Clearing the selection first means a cancelled dialog ends with SelectedItem
                // null, while confirm leaves the chosen code in place.
                SelectedItem = null;
                (Application.Current as App).WndManager.CloseCurrentActiveDialog();
            });
            ConfirmCommand = new RelayCommand(() =>
            {
                (Application.Current as App).WndManager.CloseCurrentActiveDialog();
            },
                                                () => SelectedItem != null);
            SelectorChanged = new RelayCommand<RoutedPropertyChangedEventArgs<object>>(item =>
            {
                // A tree selection change passes no search text, so the list shows the whole
                // category even if SearchPattern holds text.
                FilterItems((SelectGunTypeSelectorItem)item.NewValue);
            });
            FindCommand = new RelayCommand(() =>
            {
                FilterItems(_selectedSelectorItem, SearchPattern);
            });
        }

        /// <summary>
        /// Rebuilds SelectorItems in place and applies the default node; a non-blank pattern then
        /// runs a search across the broadest node available.
        /// </summary>
        public void FillItems(int prKxo, string searchPattern)
        {
            _prKxo = prKxo;
            // Cleared and refilled on the same list instance, so no SelectorItemsPropertyName
            // notification is raised here.
            SelectorItems.Clear();
            SelectGunTypeSelectorItem allItem = null;
            SelectGunTypeSelectorItem selectedItem = null;

            // Other modes, apart from SpecialTech, leave the tree empty and selectedItem null.
            if (prKxo == (int)GunType.GunAmmos)
            {
                // GroupType 1 makes FilterItems show every code; 2 and 3 pick fixed code_gun sets,
                // and tree nodes left at 0 filter by kindgun_code.
                allItem = new SelectGunTypeSelectorItem() { Name = "ВСЕ", Value = null, GroupType = 1 };
                SelectorItems.Add(allItem);

                SelectorItems.Add(new SelectGunTypeSelectorItem() { Name = "ИНОЕ ОРУЖИЕ", Value = null, GroupType = 2 });

                // Group nodes carry a null Value, so they match codes only through their children,
                // collected by GetChildSelectorIds.
                var gunItem = new SelectGunTypeSelectorItem() { Name = "ОРУЖИЕ", Value = null, IsExpanded = true};
                gunItem.Children.Add(GetSelectorItemByCode("БЕССТВОЛЬНОЕ"));
                gunItem.Children.Add(GetSelectorItemByCode("БОЕВОЕ РУЧНОЕ СТРЕЛКОВОЕ"));
                gunItem.Children.Add(GetSelectorItemByCode("ГАЗОВОЕ"));
                gunItem.Children.Add(GetSelectorItemByCode("ЭЛЕКТРОШОКОВЫЕ УСТРОЙСТВА"));

                var kkInnerItem = new SelectGunTypeSelectorItem() { Name = "ОХОТНИЧЬЕ", Value = null };
                kkInnerItem.Children.Add(GetSelectorItemByCode("ОХОТНИЧЬЕ ГЛАДКОСТВОЛЬНОЕ"));
                kkInnerItem.Children.Add(GetSelectorItemByCode("ОХОТНИЧЬЕ КОМБИНИРОВАННОЕ"));
                kkInnerItem.Children.Add(GetSelectorItemByCode("ОХОТНИЧЬЕ ПНЕВМАТИЧЕСКОЕ"));
                kkInnerItem.Children.Add(GetSelectorItemByCode("ОХОТНИЧЬЕ С НАРЕЗНЫМ СТВОЛОМ"));
                gunItem.Children.Add(kkInnerItem);

                gunItem.Children.Add(GetSelectorItemByCode("СИГНАЛЬНОЕ"));

                var skkInnerItem = new SelectGunTypeSelectorItem() { Name = "СЛУЖЕБНОЕ", Value = null, IsExpanded = true};
                skkInnerItem.Children.Add(GetSelectorItemByCode("СЛУЖЕБНОЕ ГЛАДКОСТВОЛЬНОЕ"));
                // This leaf is the default selection, and both of its ancestors are built with
                // IsExpanded so it is visible on open.
                selectedItem = GetSelectorItemByCode("СЛУЖЕБНОЕ С НАРЕЗНЫМ СТВОЛОМ");
                selectedItem.IsSelected = true;
                skkInnerItem.Children.Add(selectedItem);
                skkInnerItem.Children.Add(GetSelectorItemByCode("ОГНЕСТРЕЛЬНОЕ ОРУЖИЕ ОГРАНИЧЕННОГО ПОРАЖЕНИЯ"));
                gunItem.Children.Add(skkInnerItem);

                var sportkkInnerItem = new SelectGunTypeSelectorItem() { Name = "СПОРТИВНОЕ", Value = null };
                sportkkInnerItem.Children.Add(GetSelectorItemByCode("СПОРТИВНОЕ ГЛАДКОСТВОЛЬНОЕ"));
                sportkkInnerItem.Children.Add(GetSelectorItemByCode("СПОРТИВНОЕ ПНЕВМАТИЧЕСКОЕ"));
                sportkkInnerItem.Children.Add(GetSelectorItemByCode("СПОРТИВНОЕ С НАРЕЗНЫМ СТВОЛОМ"));
                gunItem.Children.Add(sportkkInnerItem);

                SelectorItems.Add(gunItem);

                // Leaf with a literal Value of 5, so selecting it keeps codes whose kindgun_code
                // is 5.
                SelectorItems.Add(new SelectGunTypeSelectorItem() { Name = "ПАТРОНЫ", Value = 5 });
            }
            else
            {
                if (prKxo == (int) GunType.SpecialTech)
                {
                    selectedItem = new SelectGunTypeSelectorItem() { Name = "СПЕЦ. СРЕДСТВА", Value = null, GroupType = 3 };
                    selectedItem.IsSelected = true;
                    SelectorItems.Add(selectedItem);
                }
            }

            Items.Clear();
            Items = _allItems;
            // Applies the default node so the list is already narrowed before the dialog shows.
            FilterItems(selectedItem);
            RefreshScaleFactor();
            if (!string.IsNullOrWhiteSpace(searchPattern))
            {
                SearchPattern = searchPattern;
                // In GunAmmos mode the search uses the "ВСЕ" node, covering every code, instead of
                // the default leaf; in SpecialTech mode allItem is null and the special-means node
                // is used.
                _selectedSelectorItem = allItem ?? selectedItem;
                FindCommand.Execute(null);
            }
        }
        
        /// <summary>
        /// Builds Items from _allItems for the node's GroupType, optionally narrows it by text,
        /// sorts by model_title and selects the first entry.
        /// </summary>
        public void FilterItems(SelectGunTypeSelectorItem selectedSelectorItem, string searchPattern = null)
        {
            _selectedSelectorItem = selectedSelectorItem;
            if (selectedSelectorItem.GroupType == 0)
            {
                var selectedVal = selectedSelectorItem.Value;
                if (selectedVal != null)
                {
                    // A leaf matches codes whose kindgun_code equals its Value.
                    Items = _allItems.Where(i => i.kindgun_code == selectedSelectorItem.Value).ToList();
                }
                else
                {
                    Items = new List<mgo_gun_code>();
                }

                // A group adds codes for every value below it. Selecting "ОХОТНИЧЬЕ" starts from
                // an empty list, since its Value is null, then adds codes matching any of its four
                // children's values.
                if (selectedSelectorItem.Children.Count > 0)
                {
                    var downValues = GetChildSelectorIds(selectedSelectorItem);
                    Items.AddRange(
                        _allItems.Where(i => downValues.Contains(i.kindgun_code)).ToList());
                }
            }
            else if (selectedSelectorItem.GroupType == 1)
            {
                // ToList copies, so later sorting and text filtering never reorder _allItems
                // itself.
                Items = _allItems.ToList();
            }
            else if (selectedSelectorItem.GroupType == 2)
            {
                Items = _allItems.Where(i => i.code_gun == (short) GunType.OtherWeapon).ToList();
            }
            else if (selectedSelectorItem.GroupType == 3)
            {
                Items =
                    _allItems.Where(
                        i =>
                        i.code_gun == (short) GunType.VSK || i.code_gun == (short) GunType.Muscle ||
                        i.code_gun == (short) GunType.Gas || i.code_gun == (short) GunType.Taser).ToList();
            }

            // The parameter only decides whether to filter; the text matched is the SearchPattern
            // property, compared after ToLower on both sides as a substring of model_title.
            if (!string.IsNullOrEmpty(searchPattern))
            {
                Items = Items.Where(i => i.model_title.ToLower().Contains(SearchPattern.ToLower())).ToList();
            }

            Items = Items.OrderBy(i => i.model_title).ToList();

            // When nothing matches, SelectedItem keeps its previous value rather than becoming
            // null.
            if (Items.Count > 0)
            {
                SelectedItem = Items.First();
            }
        }

        /// <summary>
        /// Walks the tree depth-first and returns the Value of every descendant that has one, at
        /// any depth; group nodes with a null Value contribute only through their own children.
        /// </summary>
        public List<int?> GetChildSelectorIds(SelectGunTypeSelectorItem selectorItem)
        {
            List<int?> res = new List<int?>();
            foreach (var child in selectorItem.Children)
            {
                if (child.Value != null)
                {
                    res.Add(child.Value.Value);
                }
                if (child.Children.Count > 0)
                {
                    // Recursion lets the "ОРУЖИЕ" root gather leaves inside "ОХОТНИЧЬЕ",
                    // "СЛУЖЕБНОЕ" and "СПОРТИВНОЕ" as well as its direct leaves.
                    res.AddRange(GetChildSelectorIds(child));
                }    
            }
            return res;
        }

        public SelectGunTypeSelectorItem GetSelectorItemByCode(string code)
        {
            // Matches on rdescf but shows rdesc; First throws InvalidOperationException if no
            // non-archived 7030 row has this text, which would abort FillItems.
            var gun = _guns.First(g => g.rdescf == code);
            return new SelectGunTypeSelectorItem() { Name = gun.rdesc, Value = gun.valsl };
        }
    }
}
