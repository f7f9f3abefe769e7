/*
 * Lists dictionary entries (mgo_slov) for a picker dialog and reports the chosen one through
 * SelectedItem. SetItems fills Items from MainDictionary with the entries whose grup equals the
 * given table name, whose nomsl is 7021 and whose arc is false, sorted by rdescf. Cancel clears
 * the selection before closing so that the caller sees null, and Confirm is enabled only while
 * something is selected.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository.Concrete;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ValmeVan.Presentation.ViewModel
{
	public class SelectCreateAddrDialogViewModel : ScalableViewModel
	{
		private MainDictionary _dict;

		public const string ItemsPropertyName = "Items";

		private List<mgo_slov> _items = new List<mgo_slov>();

		public List<mgo_slov> Items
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

		public const string SelectedItemPropertyName = "SelectedItem";

		private mgo_slov _selectedItem;

		public mgo_slov SelectedItem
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

		public SelectCreateAddrDialogViewModel(MainDictionary dict)
		{
			_dict = dict;
			CancelCommand = new RelayCommand(delegate
			{
				SelectedItem = null;
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			});
			ConfirmCommand = new RelayCommand(delegate
			{
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			}, () => SelectedItem != null);
		}

		public void SetItems(string tbName)
		{
			// Each call replaces Items, so the same dialog can be reused for another table name.
			Items = _dict.Entities.Where((mgo_slov d) => d.grup == tbName && d.nomsl == 7021 && d.arc == false).ToList();
			if (Items.Count > 1)
			{
				// Sorting is skipped for zero or one entry, where the order cannot change.
				Items = Items.OrderBy((mgo_slov i) => i.rdescf).ToList();
			}
			RefreshScaleFactor();
		}
	}
}
