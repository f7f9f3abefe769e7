/*
 * Builds the list of document types offered when a document is created, from non-archived
 * MainDictionary entries with nomsl 7003. In normal mode an entry matches when its grup equals the
 * table name. In group mode grup holds several names joined by '+', and for mgo_doc the entry's
 * valsl must also pair with the given tipDoc. The result is then sorted by rdescf and restricted
 * by the flag that matches ProgramContext.ProgramType. Entries with valsl 24 or 35 are also
 * removed unless the current user has can_full. Cancel clears SelectedItem before closing, and
 * Confirm needs a selection.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository.Concrete;
using ValmeVan.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ValmeVan.Presentation.ViewModel
{
	public class SelectCreateDocDialogViewModel : ScalableViewModel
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

		public SelectCreateDocDialogViewModel(MainDictionary dict)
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

		public void SetItems(string tbName, int? tipDoc, bool groupOperation = false)
		{
			if (groupOperation)
			{
				List<mgo_slov> list = (from d in _dict.Entities
					where d.grup != null && d.nomsl == 7003 && d.arc == false
					select d).ToList();
				List<mgo_slov> list2 = new List<mgo_slov>();
				foreach (mgo_slov item in list)
				{
					// Entries whose grup holds a single table name are never offered in group
					// mode.
					if (!item.grup.Contains("+"))
					{
						continue;
					}
					// For example, grup "mgo_doc+mgo_x" splits into two names, and the entry is
					// added once if either of them equals tbName.
					string[] array = item.grup.Split('+');
					foreach (string text2 in array)
					{
						if (!(text2 == tbName))
						{
							continue;
						}
						// For mgo_doc only the listed tipDoc/valsl pairs pass; for example, tipDoc
						// 16 allows valsl 4 or 9. A null or unlisted tipDoc rejects every entry,
						// and break leaves the inner loop so that each entry is considered only
						// once.
						if (tbName == "mgo_doc" && !((tipDoc == 16 && (item.valsl == 4 || item.valsl == 9)) || (tipDoc == 17 && item.valsl == 304) || (tipDoc == 217 && item.valsl == 52) || (tipDoc == 40 && item.valsl == 53) || (tipDoc == 55 && item.valsl == 65) || (tipDoc == 14 && item.valsl == 302) || (tipDoc == 58 && item.valsl == 303)))
						{
							break;
						}
						list2.Add(item);
						break;
					}
				}
				Items = list2;
			}
			else
			{
				Items = _dict.Entities.Where((mgo_slov d) => d.grup == tbName && d.nomsl == 7003 && d.arc == false).ToList();
			}
			if (Items.Count > 1)
			{
				Items = Items.OrderBy((mgo_slov i) => i.rdescf).ToList();
			}
			// Any program type other than Chop, PoliceDepartment or License uses pr_bellator. An
			// entry is kept only when its flag is true.
			Items = (from i in Items
				where (ProgramContext.ProgramType == ProgramTypes.Chop) ? (i.pr_chop == true) : ((ProgramContext.ProgramType == ProgramTypes.PoliceDepartment) ? (i.pr_PoliceDepartment == true) : ((ProgramContext.ProgramType == ProgramTypes.License) ? (i.pr_license == true) : (i.pr_bellator == true)))
				select i).ToList();
			// Users without can_full never see the entries with valsl 24 or 35.
			Items = (from i in Items
				where ProgramContext.CurrentUser.can_full || (i.valsl != 24 && i.valsl != 35)
				select i).ToList();
			RefreshScaleFactor();
		}
	}
}
