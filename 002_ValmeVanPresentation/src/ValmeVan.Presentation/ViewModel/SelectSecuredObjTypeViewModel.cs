/*
 * Lets the user pick one secured-object type from a tree, with a flat table beside it that shows
 * either a subtree or search matches. FillItems loads every type from the repository and wraps
 * each in a TreeViewModel, kept flat in _allTypes. CreateTree then links those same wrappers into
 * one rooted tree, and setting Items fills the table from that root. Selection is not stored in a
 * field: it is read from and written to the IsSelected flags of the wrappers. Table selection,
 * tree selection and search therefore all meet in SelectedItem. Confirm and Cancel close the
 * active dialog, and the caller reads SelectedItem afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using GalaSoft.MvvmLight.Command;

namespace ValmeVan.Presentation.ViewModel
{
	public class SelectSecuredObjTypeViewModel : ScalableViewModel
	{
		private readonly ISecuredObjectsTipRepository _repository;
		public static string LastSearchPattern;

		/// <summary>
		/// Flat list of every wrapper, and the tree in Items is made of these same objects, so
		/// IsSelected and IsExpanded set through this list are what the tree shows.
		/// </summary>
		private List<TreeViewModel> _allTypes = new List<TreeViewModel>();

		#region SearchPattern

		public const string SearchPatternPropertyName = "SearchPattern";
		private string _searchPattern = "";

		public string SearchPattern
		{
			get
			{
				return _searchPattern;
			}
			set
			{
				if (_searchPattern == value)
				{
					return;
				}
				_searchPattern = value;
				RaisePropertyChanged(SearchPatternPropertyName);
			}
		}

		#endregion SearchPattern

		#region Items

		public const string TableItemsPropertyName = "TableItems";
		private ObservableCollection<mgo_tip_oh> _tableItems = new ObservableCollection<mgo_tip_oh>();

		public ObservableCollection<mgo_tip_oh> TableItems
		{
			get
			{
				return _tableItems;
			}
			set
			{
				if (_tableItems == value)
				{
					return;
				}
				_tableItems = value;
				RaisePropertyChanged(TableItemsPropertyName);
			}
		}

		#endregion Items

        #region TableSelectedItem

		public const string TableSelectedItemPropertyName = "TableSelectedItem";
		private mgo_tip_oh _tableSelectedItem;

		public mgo_tip_oh TableSelectedItem
		{
			get
			{
                return _tableSelectedItem;
			}
			set
			{
				if (_tableSelectedItem == value)
				{
					return;
				}
                _tableSelectedItem = value;
                RaisePropertyChanged(TableSelectedItemPropertyName);

                // Copies the table row into the tree selection through the SelectedItem setter, so
                // table and tree point at the same type; a null row clears every tree flag.
                SelectedItem = TableSelectedItem;
                RaisePropertyChanged(SelectedItemPropertyName);
			}
		}
		#endregion TableSelectedItem

		#region SelectedItem

		public const string SelectedItemPropertyName = "SelectedItem";
		private mgo_tip_oh _selectedItem;

		public mgo_tip_oh SelectedItem
		{
			get
			{
				// Returns the entity of the first wrapper flagged IsSelected, or null when none is
				// flagged.
				mgo_tip_oh res = null;
				foreach (var item in _allTypes)
				{
					if (item.IsSelected)
					{
						res = item.ContextObject as mgo_tip_oh;
						break;
					}
				}
				return res;
			}
			set
			{
				if (value == null)
				{
					foreach (var item in _allTypes)
					{
						item.IsSelected = false;
					}
				}
				else
				{
					// Clears all flags before setting one, so at most one node ends up selected; a
					// value found in no wrapper leaves nothing selected.
					foreach (var item in _allTypes)
					{
						item.IsSelected = false;
					}
					foreach (var item in _allTypes)
					{						
						if (item.ContextObject as mgo_tip_oh == value)
						{
							item.IsSelected = true;
							break;
						}
					}
				}
				RaisePropertyChanged(SelectedItemPropertyName);
			}
		}

		#endregion SelectedItem

		#region Items

		public const string ItemsPropertyName = "Items";
		private List<TreeViewModel> _items = new List<TreeViewModel>();

		public List<TreeViewModel> Items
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
				_items = value;
				RaisePropertyChanged(ItemsPropertyName);

			    // Each new tree list refills the table with everything under its first root.
			    if (Items != null && _items.Count > 0)
			    {
			        FillTableItems(_items[0]);
			    }
			}
		}
	

		#endregion Items

		#region SelectionChanged

		/// <summary>
		/// Gets or sets the SelectionChanged.
		/// </summary>
		/// <value>The SelectionChanged.</value>
		public RelayCommand SelectionChanged { get; private set; }

		#endregion SelectionChanged

		/// <summary>
		/// Gets or sets the CancelCommand.
		/// </summary>
		/// <value>The CancelCommand.</value>
		public RelayCommand CancelCommand { get; private set; }

		/// <summary>
		/// Gets or sets the ConfirmCommand.
		/// </summary>
		/// <value>The ConfirmCommand.</value>
		public RelayCommand ConfirmCommand { get; private set; }

		/// <summary>
		/// Gets or sets the ClearCommand.
		/// </summary>
		/// <value>The ClearCommand.</value>
		public RelayCommand ClearCommand { get; private set; }

        /// <summary>
        /// Gets or sets the SearchKeyUpCommand.
        /// </summary>
        public RelayCommand<KeyEventArgs> SearchKeyUpCommand { get; private set; }

        /// <summary>
        /// Gets or sets the FindCommand.
        /// </summary>
        public RelayCommand FindCommand { get; private set; }

        /// <summary>
        /// Gets or sets the TreeViewItemChangedCommand.
        /// </summary>
        public RelayCommand<RoutedPropertyChangedEventArgs<Object>> TreeViewItemChangedCommand { get; private set; }

        public SelectSecuredObjTypeViewModel(ISecuredObjectsTipRepository repository)
		{
            _repository = repository;
			// This runs before any command is assigned, which works only because a blank pattern
			// never reaches SearchKeyUpCommand.Execute in FillItems.
			FillItems("");
			ClearCommand = new RelayCommand(() =>
			{
				SearchPattern = "";
			});

            // The table follows the node picked in the tree; a NewValue that is not a
            // TreeViewModel becomes null and leaves the table empty.
            TreeViewItemChangedCommand = new RelayCommand<RoutedPropertyChangedEventArgs<Object>>((obj) =>{ FillTableItems(obj.NewValue as TreeViewModel); });
			SelectionChanged = new RelayCommand(() =>
			{
				// Re-raises the notification so bindings read the flag-based getter again after
				// the tree changed its flags directly.
				RaisePropertyChanged(SelectedItemPropertyName);
			});

			CancelCommand = new RelayCommand(() =>
			{
				// Clears the selection before closing, so code that reads SelectedItem after the
				// dialog sees null on cancel.
				SelectedItem = null;
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			});

			// Only closes the dialog, and the caller takes the result from SelectedItem; it is
			// enabled only for a type with a non-null icode_pre, so the root type cannot be
			// confirmed.
			ConfirmCommand = new RelayCommand(() =>
			{
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			}, () => SelectedItem != null && SelectedItem.icode_pre != null);

            // The key event arguments are ignored, which lets FillItems call this with null.
            SearchKeyUpCommand = new RelayCommand<KeyEventArgs>(args =>
            {
                TableItems = new ObservableCollection<mgo_tip_oh>();
                // A blank pattern restores the full table under the root; Items must hold at least
                // one node here.
                if (String.IsNullOrWhiteSpace(SearchPattern))
                {
                    SelectedItem = null;
                    FillTableItems(Items[0]);
                    return;
                }
                // Everything is collapsed first, so only the path to the new match ends up open.
                foreach (var i in _allTypes)
                {
                    i.IsExpanded = false;
                }
                foreach (var item in _allTypes)
                {
                    // The match is a case-insensitive substring test on the trimmed pattern. For
                    // example, " sc " becomes "sc", which matches "School" and "Disc"; only the
                    // first match is expanded and selected.
                    if (((mgo_tip_oh)item.ContextObject).namekrat.ToLower().Contains(SearchPattern.Trim().ToLower()))
                    {
                        ExpandToTheElement(item);
                        item.IsSelected = true;
                        break;
                    }
                }
                // A second pass puts every match, not just the first, into the table.
                foreach (var item in _allTypes)
                {
                    if (((mgo_tip_oh)item.ContextObject).namekrat.ToLower().Contains(SearchPattern.Trim().ToLower()))
                    {
                        TableItems.Add((mgo_tip_oh)item.ContextObject);
                    }
                }
                // Selecting the first row also moves the tree selection onto it through
                // TableSelectedItem, replacing the node picked just above.
                TableSelectedItem = TableItems.FirstOrDefault();
            });

            FindCommand = new RelayCommand(() =>
            {
                
            });
		}

		public void FillItems(string searchQuery)
		{
            SearchPattern = searchQuery;
			// Rebuilds all wrappers from the repository on every call, so earlier selection and
			// expansion flags are lost.
			_allTypes =
			_repository.Entities.ToList().Select(t => new TreeViewModel { ContextObject = t, Text = t.namekrat }).ToList();
			CreateTree();
		    RefreshScaleFactor();

            if(!String.IsNullOrWhiteSpace(SearchPattern))
            {
                // Reapplies the pattern to the rebuilt tree.
                SearchKeyUpCommand.Execute(null);
            }
		}

		private void CreateTree(string searchPattern = "")
		{
			// First throws when no type has a null icode_pre; if several have, only the first
			// becomes the root and the rest stay out of the tree.
			var root = _allTypes.First(t => ((mgo_tip_oh)t.ContextObject).icode_pre == null);
			root.Children.Clear();
			root.IsExpanded = true;
			// Children are cleared and rebuilt, so calling this again does not add duplicates.
			FillChildItems(root, _allTypes);
			Items = new List<TreeViewModel> { root };
		}

		private void FillChildItems(TreeViewModel parent, List<TreeViewModel> allTypes)
		{
			// Each level scans the whole list, so building the tree costs about n squared
			// comparisons for n types.
			var query = allTypes.Where(t => ((mgo_tip_oh)t.ContextObject).icode_pre == ((mgo_tip_oh)parent.ContextObject).icode);
			parent.Children.Clear();
			foreach (var type in query)
			{
				FillChildItems(type, allTypes);
				parent.Children.Add(type);
			    // These Parent links are what ExpandToTheElement climbs and what AddTableItems
			    // uses to skip a root.
			    type.Parent = parent;
			}
		}

        private void FillTableItems(TreeViewModel node) {
            TableItems = new ObservableCollection<mgo_tip_oh>();

            AddTableItems(node, TableItems);
            // The first row is selected at once, which also selects it in the tree.
            TableSelectedItem = TableItems.FirstOrDefault();
        }

        private void AddTableItems(TreeViewModel node, ObservableCollection<mgo_tip_oh> items) {
            if(node != null) {
                // Only nodes with a Parent are added, so a root built by CreateTree is skipped
                // while its whole subtree is listed in depth-first order.
                if (node.Parent != null) {
                    items.Add(node.ContextObject as mgo_tip_oh);
                }

                if (node.Children != null) {
                    foreach (var visitChild in node.Children) {
                        AddTableItems(visitChild, items);
                    }
                }
            }
        }

        private void ExpandToTheElement(TreeViewModel element)
        {
            // Walks up the Parent chain, opening every ancestor so the element becomes visible;
            // the element itself is left as it is.
            if(element.Parent != null)
            {
                element.Parent.IsExpanded = true;
                ExpandToTheElement(element.Parent);
            }
        }
	}
}
