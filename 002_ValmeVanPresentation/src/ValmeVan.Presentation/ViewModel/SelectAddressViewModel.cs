/*
 * Backs a region-picking dialog. The constructor loads every mgo_region once into _allItems, and
 * Items is rebuilt from that cache whenever a tree selector node is chosen or a text search runs.
 * SelectorChanged and FindCommand both go through FilterItems, which remembers the last selector
 * tag in _selectedSelectorTag so that a later search filters within the same category. FillItems
 * resets the tag to "none" and, given a non-blank pattern, runs a search at once. Cancel clears
 * SelectedItem before closing, so callers read null as no choice, and Confirm is enabled only
 * while an item is selected.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValmeVan.Presentation.ViewModel
{
	public class SelectAddressViewModel : ScalableViewModel
	{
		private IRegionsRepository _repository;

		private IMainDictionary _mainDictionary;

		private string _searchPattern = "";

		/// <summary>
		/// A snapshot of all regions, taken once in the constructor; every filter reads from it, so
		/// regions added later are not seen until a new view model is built.
		/// </summary>
		private List<mgo_region> _allItems;

		public const string SearchPatternPropertyName = "SearchPattern";

		public string SearchPattern
		{
			get
			{
				return _searchPattern;
			}
			set
			{
				if (!(_searchPattern == value))
				{
					_searchPattern = value;
					RaisePropertyChanged("SearchPattern");
				}
			}
		}

		public const string ItemsPropertyName = "Items";

		private List<mgo_region> _items = new List<mgo_region>();

		public List<mgo_region> Items
		{
			get
			{
				return _items;
			}
			set
			{
				if (_items != value)
				{
					_items = value;
					RaisePropertyChanged("Items");
				}
			}
		}

		public const string SelectorItemsPropertyName = "SelectorItems";

		private List<SelectGunTypeSelectorItem> _selectorItems = new List<SelectGunTypeSelectorItem>();

		public List<SelectGunTypeSelectorItem> SelectorItems
		{
			get
			{
				return _selectorItems;
			}
			set
			{
				if (_selectorItems != value)
				{
					_selectorItems = value;
					RaisePropertyChanged("SelectorItems");
				}
			}
		}

		public const string SelectedItemPropertyName = "SelectedItem";

		private mgo_region _selectedItem;

		/// <summary>
		/// The last tag passed to FilterItems; FindCommand reuses it so that a search stays inside
		/// the chosen category.
		/// </summary>
		private string _selectedSelectorTag;

		public mgo_region SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				if (_selectedItem != value)
				{
					_selectedItem = value;
					RaisePropertyChanged("SelectedItem");
				}
			}
		}

		public RelayCommand CancelCommand { get; private set; }

		public RelayCommand ConfirmCommand { get; private set; }

		public RelayCommand<RoutedPropertyChangedEventArgs<object>> SelectorChanged { get; private set; }

		public RelayCommand<KeyEventArgs> SearchKeyUpCommand { get; private set; }

		public RelayCommand FindCommand { get; private set; }

		public SelectAddressViewModel(IRegionsRepository repository, IMainDictionary mainDictionary)
		{
			_repository = repository;
			_mainDictionary = mainDictionary;
			_allItems = GetAllItems();
			Items = new List<mgo_region>();
			// This call must keep an empty pattern, because FindCommand is assigned only below and
			// FillItems executes it for any non-blank pattern.
			FillItems("");
			CancelCommand = new RelayCommand(delegate
			{
				// Clearing the selection before closing lets the caller treat a null SelectedItem
				// as a cancelled dialog.
				SelectedItem = null;
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			});
			ConfirmCommand = new RelayCommand(delegate
			{
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			}, () => SelectedItem != null);
			SelectorChanged = new RelayCommand<RoutedPropertyChangedEventArgs<object>>(delegate(RoutedPropertyChangedEventArgs<object> item)
			{
				// The tree node's Tag string picks the FilterItems case; no search pattern is
				// passed, so switching category shows the whole category.
				FilterItems(((TreeViewItem)item.NewValue).Tag.ToString());
			});
			FindCommand = new RelayCommand(delegate
			{
				FilterItems(_selectedSelectorTag, SearchPattern);
			});
			SearchKeyUpCommand = new RelayCommand<KeyEventArgs>(delegate(KeyEventArgs args)
			{
				// Enter runs the search; marking the key handled stops it from being processed
				// further up the element tree.
				if (args.Key == Key.Return)
				{
					args.Handled = true;
					FindCommand.Execute(null);
				}
			});
		}

		private List<mgo_region> GetAllItems()
		{
			return mgo_region.AllItems.ToList();
		}

		public void FillItems(string searchPattern)
		{
			// Each call starts from the empty "none" category, so a search that follows runs over
			// all regions.
			if (_selectedSelectorTag != "none")
			{
				_selectedSelectorTag = "none";
			}
			RefreshScaleFactor();
			if (!string.IsNullOrWhiteSpace(searchPattern))
			{
				SearchPattern = searchPattern;
				FindCommand.Execute(null);
			}
		}

		/// <summary>
		/// Rebuilds Items for a category tag, then narrows it by name when a non-empty pattern is
		/// given, and selects the first result. An unknown tag leaves Items as it was before the
		/// call.
		/// </summary>
		public void FilterItems(string tag, string searchPattern = null)
		{
			_selectedSelectorTag = tag;
			switch (tag)
			{
			case "none":
				Items = new List<mgo_region>();
				break;
			case "all":
				Items = _allItems;
				break;
			case "domains":
			{
				// Regions whose p_tip is 2 through 6 count as domains; the cast lets each value be
				// compared with the nullable array.
				int?[] domainTips = new int?[5] { 2, 3, 4, 5, 6 };
				Items = (from i in _allItems
					where domainTips.Contains((int?)i.p_tip)
					select i).ToList();
				break;
			}
			case "countries":
				// Only regions whose na_cd_pre is exactly the empty string match; a null na_cd_pre
				// does not.
				Items = (from i in _allItems
					where i.na_cd_pre == ""
					select i).ToList();
				break;
			case "federalCities":
				// This category alone is sorted by rdesc; the others keep the order of _allItems.
				Items = (from i in _allItems
					where i.p_tip == 2 && i.na_cd_pre != null
					orderby i.rdesc
					select i).ToList();
				break;
			}
			if (!string.IsNullOrEmpty(searchPattern))
			{
				// With no category chosen, the search runs over all regions rather than over the
				// empty list.
				if (tag == "none")
				{
					Items = _allItems;
				}
				// The match is a case-insensitive substring test on rdesc against the trimmed
				// pattern. For example, " lak " matches "Salt Lake".
				Items = (from i in Items
					where i.rdesc.ToLower().Contains(SearchPattern.Trim().ToLower())
					select i).ToList();
			}
			// An empty result leaves SelectedItem unchanged.
			if (Items.Count > 0)
			{
				SelectedItem = Items.First();
			}
		}
	}
}
