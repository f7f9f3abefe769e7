/*
 * Lets the user pick one existing document of a given type. SetItems queries IDocumentsRepository
 * for documents with that tipdoc, limited to the organisation keyOrg unless allDbMode is set, and
 * sorts them newest datedoc first. It also appends the type's name from the dictionary to the
 * window title. Cancel clears SelectedItem before closing so that the caller sees null, and
 * Confirm needs a selection.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ValmeVan.Presentation.ViewModel
{
	public class SelectDocumentsByTypeViewModel : ScalableViewModel
	{
		private const string TitleConst = "Выбор документа";

		public const string TitlePropertyName = "Title";

		private string _title = "Выбор документа";

		private IMainDictionary _dict;

		private IDocumentsRepository _docRepos;

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				if (!(_title == value))
				{
					// The stored title is the fixed prefix plus the given text, so the getter
					// never returns the bare value. For example, setting "X" yields the prefix, a
					// dash and "X".
					_title = "Выбор документа - " + value;
					RaisePropertyChanged("Title");
				}
			}
		}

		public const string ItemsPropertyName = "Items";

		private List<mgo_doc> _items = new List<mgo_doc>();

		public List<mgo_doc> Items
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

		private mgo_doc _selectedItem;

		public mgo_doc SelectedItem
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

		public SelectDocumentsByTypeViewModel(IMainDictionary dict, IDocumentsRepository docRepos)
		{
			_dict = dict;
			_docRepos = docRepos;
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

		public void SetItems(short docType, Guid keyOrg, bool allDbMode)
		{
			// The filters compose into one query, and nothing is loaded until ToList below.
			IQueryable<mgo_doc> source = _docRepos.Entities.Where((mgo_doc d) => d.tipdoc == docType);
			if (!allDbMode)
			{
				// Only the documents whose ParentUid equals keyOrg remain.
				source = source.Where((mgo_doc d) => (Guid?)d.ParentUid == keyOrg);
			}
			Items = source.OrderByDescending((mgo_doc d) => d.datedoc).ToList();
			// Finds the type's name by matching valsl to docType among the non-archived entries
			// with nomsl 7003. If none is found, the title keeps its previous value.
			mgo_slov mgo_slov = _dict.Entities.FirstOrDefault((mgo_slov d) => d.valsl == docType && d.nomsl == 7003 && d.arc == false);
			if (mgo_slov != null)
			{
				Title = mgo_slov.rdesc;
			}
			RefreshScaleFactor();
		}
	}
}
