/*
 * Generic WPF view model for a CRUD grid over entities of type T. It loads T from its repository
 * into EntityItems, tracks single and multiple selection, and exposes relay commands for quick
 * search, filtering, create/edit/delete, status changes, printing, group documents, column layout
 * and background recalculation. ApplyFilter is the central refresh: it snapshots the selection and
 * reloads EntityItems untracked, and the EntityItems setter then re-sorts the view source and
 * restores the selection by comparing entity keys. Commands reach the view through Messenger
 * notification messages and reach dialogs through the application's WindowsManager. Permission
 * checks combine the license state with flags of the current user from ProgramContext.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ExportToExcelTools;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Helpers;
using ValmeVan.Presentation.Infrastructure;
using ValmeVan.Presentation.Model;
using ValmeVan.Presentation.UserControls;

#endregion

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    ///     Base Crud view model
    /// </summary>
    /// <typeparam name="T">Entity type</typeparam>
    public class DetailsBaseViewModel<T> : ScalableViewModel, ISelectorable, IEditable, IParentOrChild, IHaveDetailsBaseView, IFilterable where T : class, INotifyPropertyChanged, new()
    {
        /// <summary>
        /// Both lock objects are static on a generic class, so there is one pair per closed type T,
        /// shared by every view model of that T. They guard the SelectedEntity and SelectedEntities
        /// setters, including the notifications and virtual hooks those setters call.
        /// </summary>
        private static object _selectedEntityLock = new object();
        private static object _selectedEntitiesLock = new object();        
        /// <summary>
        /// AnybodyCanChangeStatus lets StatusCommand run without a license, as long as the other
        /// user checks pass. AdminCanCreate is passed to CanCreateItem as allowCreateForAdmin by
        /// ItemCreateCommand.
        /// </summary>
        public bool AnybodyCanChangeStatus = false;
        public bool AdminCanCreate = false;
        public bool AdminCanEdit = false;
        public bool NoLicenseNeeded = false;
        
        /// <summary>
        /// Quick search state. The last word is compared with the current one on the next search to
        /// tell the helper whether the word repeated. The index is what the helper last returned,
        /// where -1 means nothing was found.
        /// </summary>
        private string _lastQuickSearchWord = "";
        private int _lastQuickSearchIndex = 0;
        /// <summary>
        /// Selector tag for which AvailableColumns were last built from AllColumns. The AllColumns
        /// setter rebuilds only when SelectedSelectorTag differs from this value.
        /// </summary>
        private string _lastSelectedSelector;
        private ICrudRepository<T> _repository; //Crud Repository
        /// <summary>
        /// Copy of SelectedEntities taken by ApplyFilter before it reloads. The EntityItems setter
        /// reads it to reselect reloaded items whose entity keys match.
        /// </summary>
        private List<T> _temporarySelectedEntities = new List<T>();
        /// <summary>
        /// When true, ApplyFilter neither sends UncheckTopItems nor clears ChildContent, and
        /// ShowChildViewCommandExecute does nothing. Callers set it to true around an ApplyFilter
        /// call and reset it afterwards, so the checked child button and the open child grid
        /// survive the refresh.
        /// </summary>
        public bool LeaveCheckedTopItems { get; set; }
        /// <summary>
        /// Suppresses the ResetFocus call in ApplyFilter for parent views. ItemEditCommand sets it
        /// so that focus can return to the edited row instead of jumping to the first one.
        /// </summary>
        public bool DoNotSetFirstFocused { get; set; }
        /// <summary>
        /// The string form of ParentVm, joined with this view model's string form, makes the table
        /// name under which column layouts are stored. RefreshParentVm re-filters ParentVm when it
        /// implements ISelectorable.
        /// </summary>
        public object ParentVm { get; set; }
        public object ChildVm { get; set; }
        public bool CanRead
        {
            get
            {
                // Read straight from the current user on every access, so it reflects whoever is
                // logged in at that moment.
                return ProgramContext.CurrentUser.can_read;
            }
        }
        /// <summary>
        ///     last selected organization (for forward)
        /// </summary>
        public Guid LastBoundedOrganization { get; set; }
        /// <summary>
        ///     Collection of upper left tree view items
        /// </summary>
        public ObservableCollection<TreeViewModel> TopLevelItems { get; private set; }
        public WindowsManager WndManager
        {
            get
            {
                // Every dialog and message box in this class goes through this manager, which
                // requires Application.Current to be the App type; the cast throws otherwise.
                return ((App)Application.Current).WndManager;
            }
        }
        public bool IsParentView { get; set; }
        /// <summary>
        /// Set to true by every ApplyFilter call. No code in this class sets it back to false.
        /// </summary>
        public bool AlreadyFiltered { get; set; }

        public ICrudRepository<T> Repository
        {
            get
            {
                return _repository;
            }
            set
            {
                _repository = value;
            }
        }

        /// <summary>
        /// Unlike ApplyFilter, which wraps the same repository query in AsNoTracking, this property
        /// exposes the query as the repository provides it.
        /// </summary>
        public IQueryable<T> AllEntitiesQuery
        {
            get
            {
                return _repository.Entities;
            }
        }

        /// <summary>
        /// Filled by Ninject property injection, so it stays null until the kernel injects the
        /// instance.
        /// </summary>
        [Inject]
        public IMainDictionary MainDict { get; set; }

        /// <summary>
        ///     Type of child VM
        /// </summary>
        public Type ChildType { get; set; }


        /// <summary>
        /// ChangeStatus casts the repository to ICanChangeStatus&lt;T&gt;, so status changes work
        /// only when this property is true.
        /// </summary>
        public bool CanChangeStatus
        {
            get { return _repository is ICanChangeStatus<T>; }
        }
        /// <summary>
        ///     binding to collection just for sorting
        /// </summary>
        public CollectionViewSource EntityItemsVS { get; set; }
        /// <summary>
        /// Name of the property used for the ascending sort that the EntityItems setter puts on
        /// EntityItemsVS. When it is null or empty, the view source is neither rebound nor
        /// re-sorted.
        /// </summary>
        public String DefaultSortField { get; set; }
        public const string IsAdvancedSearchExpandedPropertyName = "IsAdvancedSearchExpanded";
        private bool _isAdvancedSearchExpanded = true;
        /// <summary>
        ///     Is advanced filter should be visible
        /// </summary>
        public bool IsAdvancedSearchExpanded
        {
            get
            {
                return _isAdvancedSearchExpanded;
            }

            set
            {
                // Like the other notifying setters here, assigning the current value returns early
                // and raises no PropertyChanged.
                if (_isAdvancedSearchExpanded == value)
                {
                    return;
                }

                var oldValue = _isAdvancedSearchExpanded;
                _isAdvancedSearchExpanded = value;
                RaisePropertyChanged(IsAdvancedSearchExpandedPropertyName);
            }
        }

        public String SelectClearAllText
        {
            // The label is computed from the selection: "Сброс" when any rows are selected, "Все"
            // otherwise. The SelectedEntities setter and SelectClearAllRowsCommand raise its
            // notification so the bound button relabels; the value stored by the setter is not
            // read by the getter.
            get
            { return (this.SelectedEntities.Count > 0) ? "Сброс" : "Все"; }
            set
            {
                if (_selectClearAllText == value)
                {
                    return;
                }

                var oldValue = _selectClearAllText;
                _selectClearAllText = value;
                RaisePropertyChanged(SelectClearAllTextPropertyName);
            }
        }

        public const string SelectClearAllTextPropertyName = "SelectClearAllText";
        private string _selectClearAllText = "";
        private object _focusedItem;
        /// <summary>
        /// Set by CreateItem and ShowChildViewCommandExecute just before the SetFocusOnRow message.
        /// It raises no change notification, so the view picks it up when that message arrives.
        /// </summary>
        public object FocusedItem
        {
            get
            {
                return _focusedItem;
            }
            set
            {
                _focusedItem = value;
            }
        }
        public const string QuickSearchWordPropertyName = "QuickSearchWord";
        private string _quickSearchWord = "";
        /// <summary>
        /// Bound to the quick search box. QuickSearchCommand reads it and compares it with the
        /// previous word.
        /// </summary>
        public string QuickSearchWord
        {
            get
            {
                return _quickSearchWord;
            }
            set
            {
                if (_quickSearchWord == value)
                {
                    return;
                }

                var oldValue = _quickSearchWord;
                _quickSearchWord = value;
                RaisePropertyChanged(QuickSearchWordPropertyName);
            }
        }

        public const string QuickSearchFocusedPropertyName = "QuickSearchFocused";
        private bool _quickSearchFocused;
        /// <summary>
        /// ResetQuickSearchFocus sets this false and then true, so a bound focus behaviour sees a
        /// change even if the value was already true.
        /// </summary>
        public bool QuickSearchFocused
        {
            get
            {
                return _quickSearchFocused;
            }
            set
            {
                if (_quickSearchFocused == value)
                {
                    return;
                }

                var oldValue = _quickSearchFocused;
                _quickSearchFocused = value;
                RaisePropertyChanged(QuickSearchFocusedPropertyName);
            }
        }
        public const string FirstFocusedPropertyName = "FirstFocused";
        private bool _firstFocused;
        /// <summary>
        /// ResetFocus toggles this false and then true; the double assignment is what makes the
        /// setter raise a notification each time.
        /// </summary>
        public bool FirstFocused
        {
            get
            {
                return _firstFocused;
            }
            set
            {
                if (_firstFocused == value)
                {
                    return;
                }
                var oldValue = _firstFocused;
                _firstFocused = value;
                RaisePropertyChanged(FirstFocusedPropertyName);
            }
        }
        /// <summary>
        /// Управляет видимостью панели контекстного поиска
        /// </summary>
        public const string IsContextSearchVisiblePropertyName = "IsContextSearchVisible";
        /// <summary>
        /// The quick search panel starts collapsed. ShowQuickSearch and HideQuickSearch switch it.
        /// </summary>
        private Visibility _isContextSearchVisible = Visibility.Collapsed;
        public Visibility IsContextSearchVisible
        {
            get
            {
                return _isContextSearchVisible;
            }
            set
            {
                if (_isContextSearchVisible == value)
                {
                    return;
                }

                var oldValue = _isContextSearchVisible;
                _isContextSearchVisible = value;
                RaisePropertyChanged(IsContextSearchVisiblePropertyName);
            }
        }

        /// <summary>
        ///     Main (quick) filter including EntityItems search
        /// </summary>
        public const string MainFilterPropertyName = "MainFilter";
        /// <summary>
        /// A blank T used as the holder of the quick filter values. The new() constraint on T makes
        /// this possible, and ClearFilters replaces it with a fresh instance.
        /// </summary>
        private T _mainFilter = new T();
        public T MainFilter
        {
            get
            {
                return _mainFilter;
            }
            set
            {
                if (_mainFilter == value)
                {
                    return;
                }

                var oldValue = _mainFilter;
                _mainFilter = value;
                RaisePropertyChanged(MainFilterPropertyName);
            }
        }
        
        /// <summary>
        ///     Detailed filter
        /// </summary>
        public const string AdvancedFilterPropertyName = "AdvancedFilter";
        /// <summary>
        /// ClearFilters replaces this instance together with MainFilter.
        /// </summary>
        private AdvancedFilterViewModel _advFilter = new AdvancedFilterViewModel();
        public AdvancedFilterViewModel AdvancedFilter
        {
            get
            {
                return _advFilter;
            }
            set
            {
                if (_advFilter == value)
                {
                    return;
                }

                var oldValue = _advFilter;
                _advFilter = value;
                RaisePropertyChanged(AdvancedFilterPropertyName);
            }
        }

        /// <summary>
        ///     центральная область таблицы
        /// </summary>
        public const string CenterContentPropertyName = "CenterContent";
        private object _centerContent;
        public object CenterContent
        {
            get
            {
                return _centerContent;
            }
            set
            {
                if (_centerContent == value)
                {
                    return;
                }

                var oldValue = _centerContent;
                _centerContent = value;
                RaisePropertyChanged(CenterContentPropertyName);
            }
        }
        public const string SelectedSelectorTagPropertyName = "SelectedSelectorTag";
        /// <summary>
        /// The default value matches the tag that SetDefaultSelector checks. SelectorChanged sets
        /// it from the chosen TreeViewItem's Tag, and it is also part of the key for stored column
        /// layouts.
        /// </summary>
        private string _selectedSelectorTag = "FirstSelectedTag";
        public string SelectedSelectorTag
        {
            get
            {
                return _selectedSelectorTag;
            }
            set
            {
                if (_selectedSelectorTag == value)
                {
                    return;
                }
                var oldValue = _selectedSelectorTag;
                _selectedSelectorTag = value;
                RaisePropertyChanged(SelectedSelectorTagPropertyName);
            }
        }
        /// <summary>
        /// Дочернее содержимое
        /// </summary>
        public const string ChildContentPropertyName = "ChildContent";
        /// <summary>
        /// Null means no child grid is shown. ApplyFilter and ShowChildViewCommandExecute set it to
        /// null unless LeaveCheckedTopItems is true.
        /// </summary>
        private UIElement _childContent = null;
        /// <summary>
        /// Дочернее содержимое
        /// </summary>
        public UIElement ChildContent
        {
            get
            {
                return _childContent;
            }

            set
            {
                if (_childContent == value)
                {
                    return;
                }
                var oldValue = _childContent;
                _childContent = value;
                RaisePropertyChanged(ChildContentPropertyName);
            }
        }
        /// <summary>
        ///     коллекция объектов
        /// </summary>
        public const string EntityItemsPropertyName = "EntityItems";
        private ObservableCollection<T> _entityItems = new ObservableCollection<T>();
        public ObservableCollection<T> EntityItems
        {
            get
            {
                return _entityItems;
            }

            set
            {
                if (_entityItems == value)
                {
                    return;
                }

                var oldValue = _entityItems;
                _entityItems = value;
                // The sort setup is queued onto the UI thread because ApplyFilter, and therefore
                // this setter, can run on a BackgroundWorker thread (BeginApplyFilter and the
                // recalc commands). The collection and field name are copied into locals so the
                // queued action uses the values from this assignment.
                if (!string.IsNullOrEmpty(this.DefaultSortField))
                {
                    var sortItems = _entityItems;
                    var sortField = this.DefaultSortField;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        EntityItemsVS.Source = sortItems;
                        EntityItemsVS.SortDescriptions.Clear();
                        SortDescription sd = new SortDescription(sortField, System.ComponentModel.ListSortDirection.Ascending);
                        EntityItemsVS.SortDescriptions.Add(sd);
                    });
                }                
                RaisePropertyChanged(EntityItemsPropertyName);
                // Restores the selection after a reload. Each new item is compared, by entity keys
                // from EntityKeyHelper using the repository context, with each snapshot item, and
                // the inner loop stops at the first match. Example: snapshot keys {A},{C} and
                // reloaded keys {A},{B},{C} give a new selection of the reloaded A and C items, in
                // EntityItems order. An empty snapshot gives an empty selection.
                var ientsel = new List<T>();
                foreach (var item in EntityItems)
                {
                    foreach (var ses in _temporarySelectedEntities)
                    {
                        var keys = EntityKeyHelper.GetKeys(item, _repository.Context);
                        var ses_keys = EntityKeyHelper.GetKeys(ses, _repository.Context);
                        if (keys.SequenceEqual(ses_keys))
                        {
                            ientsel.Add(item);
                            break;
                        }
                    }
                }
                // A new collection is always a new reference, so the SelectedEntities setter
                // always runs its notifications and both virtual hooks here.
                this.SelectedEntities = new ObservableCollection<T>(ientsel);
            }
        }
        /// <summary>
        ///     выбранный элемент
        /// </summary>
        public const string SelectedEntityPropertyName = "SelectedEntity";
        private T _selectedEntity = null;
        public T SelectedEntity
        {
            get
            {
                // The getter returns the first item of SelectedEntities, or null when that
                // collection is null or empty. The field written by the setter only serves the
                // setter's own equality check.
                return (this.SelectedEntities != null) ? this.SelectedEntities.FirstOrDefault() : null;
            }

            set
            {
                // The PropertyChanged event and the SelectedEntityChanged override both run while
                // the static lock is held. Monitor locks are reentrant, so a nested set on the
                // same thread does not block.
                lock (_selectedEntityLock)
                {
                    if (_selectedEntity == value)
                    {
                        return;
                    }
                    var oldValue = _selectedEntity;
                    _selectedEntity = value;
                    RaisePropertyChanged(SelectedEntityPropertyName);
                    SelectedEntityChanged();
                }
            }
        }

        /// <summary>
        ///     выбранные элементы для множественного выделения
        /// </summary>
        public const string SelectedEntitiesPropertyName = "SelectedEntities";
        private ObservableCollection<T> _selectedEntities = new ObservableCollection<T>();
        public ObservableCollection<T> SelectedEntities
        {
            get
            {
                return _selectedEntities;
            }
            set
            {
                lock (_selectedEntitiesLock)
                {
                    if (_selectedEntities == value)
                    {
                        return;
                    }
                    var oldValue = _selectedEntities;
                    _selectedEntities = value;
                    // Order of notifications: SelectedEntity and its hook first, then
                    // SelectedEntities and its hook, then the Select/Clear label. Overrides of
                    // SelectedEntityChanged already see the new collection.
                    RaisePropertyChanged(SelectedEntityPropertyName);
                    SelectedEntityChanged();
                    RaisePropertyChanged(SelectedEntitiesPropertyName);
                    SelectedEntitiesChanged();
                    RaisePropertyChanged(SelectClearAllTextPropertyName);
                }
            }
        }

        public const string AllColumnsPropertyName = "AllColumns";
        private List<mgo_datagrid_column_data> _allColumns = new List<mgo_datagrid_column_data>();
        /// <summary>
        /// Список всех колонок грида
        /// </summary>
        public List<mgo_datagrid_column_data> AllColumns
        {
            get
            {
                return _allColumns;
            }
            set
            {
                if (_allColumns == value)
                {
                    return;
                }
                var oldValue = _allColumns;
                _allColumns = value;
                RaisePropertyChanged(AllColumnsPropertyName);
                // AvailableColumns is rebuilt only for a non-empty list and a selector tag other
                // than the last one built. Reassigning columns under the same selector keeps the
                // current AvailableColumns.
                if (_allColumns != null && _allColumns.Count > 0 && this.SelectedSelectorTag != _lastSelectedSelector)
                {
                    _lastSelectedSelector = this.SelectedSelectorTag;
                    this.AvailableColumns = this.GetColumns();//собственно загружаем параметры
                }
            }
        }

        public const string AvailableColumnsPropertyName = "AvailableColumns";
        private List<mgo_datagrid_column_data> _availableColumns = new List<mgo_datagrid_column_data>();
        /// <summary>
        /// Список колонок грида
        /// </summary>
        public List<mgo_datagrid_column_data> AvailableColumns
        {
            get
            {
                return _availableColumns;
            }
            set
            {
                if (_availableColumns == value)
                {
                    return;
                }
                var oldValue = _availableColumns;
                _availableColumns = value;
                RaisePropertyChanged(AvailableColumnsPropertyName);
            }
        }
        public const string TitlePropertyName = "Title";
        private string _viewTitle = "";
        /// <summary>
        ///     Window title
        /// </summary>
        public string Title
        {
            get
            {
                return _viewTitle;
            }

            set
            {
                if (_viewTitle == value)
                {
                    return;
                }

                var oldValue = _viewTitle;
                _viewTitle = value;
                RaisePropertyChanged(TitlePropertyName);
            }
        }

        #region Commands
        public RelayCommand<DataGrid> QuickSearchCommand
        {
            get;
            protected set;
        }
        /// <summary>
        /// Show Quick search control
        /// </summary>
        public RelayCommand ShowQuickSearch
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// Hide (Collapse) Quick search control
        /// </summary>
        public RelayCommand HideQuickSearch
        {
            get;
            protected set;
        }

        /// <summary>
        /// Create new (mode = 0) or copy selected (mode = 1) item
        /// </summary>
        public RelayCommand<int?> ItemCreateCommand
        {
            get;
            protected set;
        }
        /// <summary>
        ///      Edit item command
        /// </summary>
        public RelayCommand<System.Windows.Input.MouseButtonEventArgs> ItemEditCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Delete item command
        /// </summary>
        public RelayCommand ItemDeleteCommand
        {
            get;
            protected set;
        }
        /// <summary>
        /// Print command
        /// </summary>
        public RelayCommand<ObservableCollection<T>> PrintCommand
        {
            get;
            protected set;
        }
        /// <summary>
        /// Set status command
        /// </summary>
        public RelayCommand<ObservableCollection<T>> StatusCommand
        {
            get;
            protected set;
        }
        /// <summary>
        /// CreateNewDocument
        /// </summary>
        public RelayCommand<ObservableCollection<T>> CreateNewDocumentCommand
        {
            get;
            protected set;
        }

        public RelayCommand<ObservableCollection<T>> AddToDocumentCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// show nested grid command
        /// </summary>
        public RelayCommand<List<FrameworkElement>> ShowChildViewCommand
        {
            get;
            private set;
        }

        public RelayCommand<IList> SelectionChangedCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Ручной поиск на кнопке
        /// </summary>
        public RelayCommand<KeyEventArgs> FindCommand
        {
            get;
            protected set;
        }

        public RelayCommand ClearFilterCommand
        {
            get;
            private set;
        }

        public RelayCommand<DataGridExtended> SelectClearAllRowsCommand
        {
            get;
            private set;
        }

        public RelayCommand<DataGrid> ExportToExcelCommand
        {
            get;
            private set;
        }

        public RelayCommand SelectColumnsCommand
        {
            get;
            private set;
        }

        public RelayCommand<RoutedPropertyChangedEventArgs<object>> SelectorChanged
        { get; private set; }

        public RelayCommand<System.Windows.RoutedEventArgs> ClearOneFilterCommand
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Пересчет периодичности проверок в зависимости от категории перевозимого оружия
        /// </summary>
        public RelayCommand<ObservableCollection<T>> RecalcPeriodicCheckTermCommand
        {
            get;
            protected set;
        }
        /// <summary>
        /// Пересчет флага наличия оружия у факт. предоставл. услуг
        /// </summary>
        public RelayCommand<ObservableCollection<T>> RecalcWithGunFlagCommand
        {
            get;
            protected set;
        }
        /// <summary>
        /// Обработка протоколов выбранных документов
        /// </summary>
        public RelayCommand<ObservableCollection<T>> ProtocolHandlerCommand
        { get; protected set; }
        #endregion

        public DetailsBaseViewModel(ICrudRepository<T> repository)
        {
            _repository = repository;
            this.ChildContent = null;
            this.EntityItemsVS = new CollectionViewSource();
            this.TopLevelItems = new ObservableCollection<TreeViewModel>();
            ClearFilters();
            if (IsInDesignMode)
            {
                IsAdvancedSearchExpanded = true;
            }
            else
            {
                IsAdvancedSearchExpanded = false;
            }

            //инициализируем и открываем контекстный поиск
            this.QuickSearchCommand = new RelayCommand<DataGrid>(
                grid =>
                {
                    // less is true when the word is unchanged since the last search. It is passed
                    // to DataGridSearchHelper.QuickSearch together with the grid's current
                    // SelectedIndex. A result of -1 shows a "nothing found" message.
                    bool less = _lastQuickSearchWord == this.QuickSearchWord;
                    _lastQuickSearchWord = this.QuickSearchWord;
                    _lastQuickSearchIndex = DataGridSearchHelper.QuickSearch(grid, this.QuickSearchWord, less, grid.SelectedIndex);
                    if (_lastQuickSearchIndex == -1)
                    {
                        this.WndManager.ShowInfoMessage("Ничего не найдено");
                    }
                });

            // After showing the panel, the focus toggle moves keyboard focus into the search box.
            this.ShowQuickSearch = new RelayCommand(() =>
            {
                this.IsContextSearchVisible = Visibility.Visible;
                this.ResetQuickSearchFocus();
            });

            this.HideQuickSearch = new RelayCommand(() =>
            {
                this.IsContextSearchVisible = Visibility.Collapsed;
                this.ResetFocus();
            });

            // Opens the column dialog seeded with the merged layout from GetColumns. On OK, the
            // stored layout for this user, selector and table is replaced: existing rows are
            // deleted and one row is added for every dialog item, then the grid columns switch to
            // the dialog's items.
            this.SelectColumnsCommand = new RelayCommand(() =>
            {
                //1) Вызываем диалог
                var curCol = this.GetColumns();
                var scVm = this.WndManager.ShowSelectColumnsDialog(curCol);
                //2) Если OK - то логин - текущий пользователь, остальное - заполняем и сохраняем информацию из диалога
                if (scVm.OkResult)
                {
                    var userId = ProgramContext.CurrentUser.uid;
                    var selector = SelectedSelectorTag;
                    // String concatenation treats a null ParentVm as empty, so a view model
                    // without a parent is stored under "." followed by its own string form.
                    var tableName = this.ParentVm + "." + this;
                    var dgcRep = InjectionKernelHelper.Get<IDataGridColumnDataRepository>();
                    var oldCols = dgcRep.Entities.Where(e => e.UserUid == userId && e.SelectorName == selector && e.TableName == tableName).ToList();
                    foreach (var c in oldCols)
                    {
                        dgcRep.DeleteForever(c);
                    }
                    foreach (var item in scVm.Items)
                    {
                        var col = new mgo_datagrid_column_data
                        {
                            Header = item.Header,
                            Order = item.Order,
                            SelectorName = selector,
                            IsEnabled = item.IsEnabled,
                            TableName = tableName,
                            UserUid = userId
                        };
                        dgcRep.AddOrUpdateEntityNoHistory(col);
                    }
                    this.AvailableColumns = scVm.Items;
                }
            });

            this.ItemCreateCommand = new RelayCommand<int?>(mode =>
            {
                // A null mode means 0, which creates a new item. In CanExecute, mode 1 (copy) also
                // needs a selection, and any other mode is never executable.
                mode = mode ?? 0;
                this.CreateItem((int)mode);
            }, mode =>
            {
                mode = mode ?? 0;
                switch (mode)
                {
                    case 1:
                        return this.SelectedEntity != null && CanCreateItem(AdminCanCreate);
                    case 0:
                        return CanCreateItem(AdminCanCreate);
                }
                return false;
            });

            this.ItemEditCommand = new RelayCommand<MouseButtonEventArgs>(args =>
            {
                // The editor receives every selected entity, mode 0 and no template. On success
                // the grid reloads with focus reset and the unchecking of top items suppressed,
                // both flags are cleared again, and the view is asked to focus the row.
                T newVal = default(T);
                List<T> selectedEntities = new List<T>();
                if (this.SelectedEntities != null)
                    selectedEntities = this.SelectedEntities.ToList();
                if (this.WndManager.ShowEditorDialog<T>(selectedEntities, 0, default(T), this, out newVal))
                {
                    this.DoNotSetFirstFocused = true;
                    this.LeaveCheckedTopItems = true;
                    this.ApplyFilter();
                    this.LeaveCheckedTopItems = false;
                    this.DoNotSetFirstFocused = false;
                    Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), @"SetFocusOnRow"));
                }
            }, args => this.CanEditItem());


            // Asks for confirmation first. CanExecute requires a selection and the CanDeleteItem
            // permissions.
            this.ItemDeleteCommand = new RelayCommand(() =>
            {
                if (this.SelectedEntity != null && this.WndManager.ShowQuestionMessage("Вы уверены?"))
                {
                    this.DeleteEntity();
                }
            }, () => this.SelectedEntity != null && this.CanDeleteItem());

            //comand for show child table (ex. for org > kli)
            this.ShowChildViewCommand = new RelayCommand<List<FrameworkElement>>(ShowChildViewCommandExecute, buttons => this.SelectedEntity != null);
            // Enter filters, Escape runs ClearFilterCommand, and other keys do nothing. A null
            // argument, such as a button click with no key event, filters directly.
            this.FindCommand = new RelayCommand<KeyEventArgs>(args =>
            {
                if (args != null)
                {
                    if (args.Key == Key.Return)
                    {
                        this.FilterItems();
                    }
                    else if (args.Key == Key.Escape)
                    {
                        this.ClearFilterCommand.Execute(null);
                    }
                }
                else
                {
                    this.FilterItems();
                }
            });

            // The items argument only gates CanExecute: it must be non-empty, the user must not be
            // an admin, and a license is required. Execution ignores the argument and works from
            // SelectedEntity.
            this.PrintCommand = new RelayCommand<ObservableCollection<T>>(
                items => this.PrintCommandExecute(),
                items => items != null
                        && items.Count > 0
                        && !ProgramContext.CurrentUser.IsAdmin
                        && ProgramContext.HaveLicense);
            
            // Requires a non-empty list, the can_full right and a non-admin user, plus either a
            // license or AnybodyCanChangeStatus.
            this.StatusCommand = new RelayCommand<ObservableCollection<T>>(
                items => this.StatusCommandExecute(items),
                items => items != null 
                        && items.Count > 0 
                        && ProgramContext.CurrentUser.can_full
                        && !ProgramContext.CurrentUser.IsAdmin
                        && (ProgramContext.HaveLicense
                            || this.AnybodyCanChangeStatus)
                        );

            // The view's selected rows are copied into a new collection, each cast to T; a row of
            // another type throws InvalidCastException. A null list clears the selection.
            this.SelectionChangedCommand = new RelayCommand<IList>(items =>
            {
                if (items == null)
                {
                    SelectedEntities = new ObservableCollection<T>();
                }
                else
                {
                    var newVals = new List<T>();
                    foreach (var item in items)
                    {
                        newVals.Add((T)item);
                    }
                    SelectedEntities = new ObservableCollection<T>(newVals);
                }
            });
            
            // Export needs only a license and works on whatever the grid control holds.
            this.ExportToExcelCommand = new RelayCommand<DataGrid>(g => DataGridExcelTools.ExportToExcel(g), g => ProgramContext.HaveLicense);

            this.SelectorChanged = new RelayCommand<RoutedPropertyChangedEventArgs<object>>(item =>
            {
                // NewValue is cast to TreeViewItem, so other item types throw. A null value, when
                // the tree selection is cleared, is ignored; otherwise the item's Tag must be
                // non-null for ToString.
                var tvi = (TreeViewItem)item.NewValue;
                if (tvi != null)
                {
                    SelectedSelectorTag = tvi.Tag.ToString();
                    this.ApplyFilter();
                }
            });

            this.ClearFilterCommand = new RelayCommand(() => this.ClearFilters());

            this.ClearOneFilterCommand = new RelayCommand<RoutedEventArgs>(ea => this.ButtonClearFilter(ea));


            // Progress text is marshalled onto the main window title. IsBusy is set on the calling
            // thread, and the facade call plus ApplyFilter run on the worker thread.
            // RunWorkerCompleted runs on the thread that started the worker, clears IsBusy and
            // rethrows any worker exception there.
            this.RecalcPeriodicCheckTermCommand = new RelayCommand<ObservableCollection<T>>(items =>
            {
                Action<string> logAction = log => DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.WndManager.SetMainTitle(log);
                });
                ViewModelLocator.MainStatic.IsBusy = true;
                var ef = InjectionKernelHelper.Get<EmployesFacade>();

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (s, e) =>
                {
                    ef.RecalcPeriodicCheckTerm(items.ToList(), logAction);
                    this.ApplyFilter();
                };
                // Specify what to do when the Operation is Complete
                bw.RunWorkerCompleted += (s, e) =>
                {
                    ViewModelLocator.MainStatic.IsBusy = false;
                    if (e.Error != null)
                    {
                        throw e.Error;
                    }
                };

                // Start the Asynchronous process.
                bw.RunWorkerAsync();                
            }, items => items != null && items.Count > 0 && ProgramContext.HaveLicense);

            // Four facades recalculate in sequence, each receiving its own copy of the items, then
            // the grid reloads on the worker thread. Busy handling and error rethrow work as in
            // RecalcPeriodicCheckTermCommand.
            this.RecalcWithGunFlagCommand = new RelayCommand<ObservableCollection<T>>(items =>
            {
                Action<string> logAction = log => DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.WndManager.SetMainTitle(log);
                });
                ViewModelLocator.MainStatic.IsBusy = true;
                var of = InjectionKernelHelper.Get<OrganizationsFacade>();
                var ef = InjectionKernelHelper.Get<EmployesFacade>();
                var sof = InjectionKernelHelper.Get<SecuredObjectsFacade>();
                var kf = InjectionKernelHelper.Get<WeaponRoomsFacade>();

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (s, e) =>
                {
                    of.RecalcWithGunFlag(items.ToList(), logAction);
                    ef.RecalcWithGunFlag(items.ToList(), logAction);
                    sof.RecalcWithGunFlag(items.ToList(), logAction);
                    kf.RecalcFlagForKxo(items.ToList(), logAction);
                    this.ApplyFilter();
                };
                // Specify what to do when the Operation is Complete
                bw.RunWorkerCompleted += (s, e) =>
                {
                    ViewModelLocator.MainStatic.IsBusy = false;
                    if (e.Error != null)
                    {
                        throw e.Error;
                    }
                };

                // Start the Asynchronous process.
                bw.RunWorkerAsync();

            }, items => items != null && items.Count > 0 && ProgramContext.HaveLicense);


            //ProtocolHandlerCommand
            this.ProtocolHandlerCommand = new RelayCommand<ObservableCollection<T>>( items =>
            {
                // Nothing starts unless the user confirms. HandleProtocols returns a string of
                // protocol ids that failed; an empty string shows success, otherwise the ids are
                // appended to an error message. These messages are shown from inside DoWork.
                if (!this.WndManager.ShowQuestionMessage("Подтверждаете запуск обработки?"))
                {
                    return;
                }

                Action<string> logAction = log => DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.WndManager.SetMainTitle(log);
                });
                ViewModelLocator.MainStatic.IsBusy = true;
                var df = InjectionKernelHelper.Get<DocumentsFacade>();
                
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (s, e) =>
                {
                    var protocolErrorGuids = df.HandleProtocols(items.ToList(), logAction);
                    if (string.IsNullOrEmpty(protocolErrorGuids))
                        this.WndManager.ShowInfoMessage("Обработка прошла успешно.");
                    else
                        this.WndManager.ShowErrorMessage("Возникли ошибки при обработке протокола(ов): " + protocolErrorGuids);
                };
                // Specify what to do when the Operation is Complete
                bw.RunWorkerCompleted += (s, e) =>
                {
                    ViewModelLocator.MainStatic.IsBusy = false;
                    if (e.Error != null)
                    {
                        throw e.Error;
                    }
                };

                // Start the Asynchronous process.
                bw.RunWorkerAsync();

            }, items =>
            {
                // items.ToList() is a List<T>, so the as cast yields a list only when T is
                // mgo_doc, and the command is disabled for every other T. At least one document
                // with tipdoc 31, 57 or 61 and a license are needed.
                bool res = false;
                if (items != null)
                {
                    var targetItems = items.ToList() as List<mgo_doc>;
                    res = targetItems != null && targetItems.Count(d =>
                    {
                        //только определенные документы
                        return d.tipdoc == 31
                        || d.tipdoc == 57
                        || d.tipdoc == 61;
                    }) > 0;
                }
                return res && ProgramContext.HaveLicense;
            });

            // Toggles the grid selection: any selected rows are unselected, otherwise all rows are
            // selected. The selection change then flows back through SelectionChangedCommand. The
            // null CanExecute makes the command always available.
            this.SelectClearAllRowsCommand = new RelayCommand<DataGridExtended>(dg =>
            {
                if (this.SelectedEntities.Count > 0)
                    dg.UnselectAll();
                else
                    dg.SelectAll();
                RaisePropertyChanged(SelectClearAllTextPropertyName);
            },
                null
            );
            // Group document creation. It starts from the application's current organization. For
            // mgo_doc, all items must share one tipdoc, which preselects the dialog. For mgo_kli,
            // all employees must share one UidUl, and the organization is looked up from that
            // value, which can yield null. Example: UidUl values {X,X,Y} give two distinct
            // organizations, so a message is shown and nothing is created.
            this.CreateNewDocumentCommand = new RelayCommand<ObservableCollection<T>>(
                items =>
                {
                    var docType = 0;
                    mgo_ul curOrg = null;
                    if (((App)Application.Current).CurrentOrganization != null)
                        curOrg = ((App)Application.Current).CurrentOrganization;
                    if (typeof(T) == typeof(mgo_doc))
                    {
                        var docTypes = (from object item in items.ToList()
                                        select (int)((mgo_doc)item).tipdoc).ToArray();
                        if (docTypes.Distinct().Count() > 1)
                        {
                            this.WndManager.ShowInfoMessage("Для создания группового документа необходимо выбирать документы одного типа!");
                            return;
                        }
                        // Indexing is safe because CanCreateGroupDocument only enables the command
                        // for a non-empty list.
                        docType = docTypes[0];
                    }
                    if (typeof(T) == typeof(mgo_kli))
                    {
                        var distinctOrgs = items.ToList().Cast<mgo_kli>().Select(k => k.UidUl).Distinct().ToList();
                        if (distinctOrgs.Count() > 1)
                        {
                            this.WndManager.ShowInfoMessage("Для создания группового документа необходимо выбирать сотрудников из одной организации!");
                            return;
                        }
                        var uidUl = distinctOrgs.Cast<Guid>().Select(k => k).FirstOrDefault();
                        curOrg = InjectionKernelHelper.Get<IUnitOfWork>().OrgsRepos.Entities.FirstOrDefault(s => s.UidUl == uidUl);
                    }
                    // The dialog returns the chosen document type record, or null on cancel; valsl
                    // holds the type code compared below.
                    var res = this.WndManager.ShowSelectCreateDocDialog(typeof(T).Name, docType, true);
                    if (res != null)
                    {
                        var tipDoc = res.valsl;
                        // For OPF on employees, every selected employee with kodkat 52 or 53 must
                        // have pr_med or pr_med2_chou set to true; a single offender aborts the
                        // whole operation.
                        if (tipDoc == (short)TipDocKeyKeyTypes.OPF)//outer only (существующидоки) for KP
                        {
                            if (typeof(T) == typeof(mgo_kli))
                            {
                                var werongKli = items.Cast<mgo_kli>().Where(w => (w.kodkat == 52 || w.kodkat == 53) && (w.pr_med != true && w.pr_med2_chou != true));
                                if (werongKli.Any())
                                {
                                    this.WndManager.ShowInfoMessage("Медсправка 'Форма № 002-О/у' или 'Форма № 002-ЧО/у' должна быть у всех выбранных сотрудников 5 и 6 разряда!");
                                    return;
                                }
                            }
                        }
                        // OPR requires the current organization to exist and be synced. For
                        // employees, every selected one must have PrPersonalData true.
                        if (tipDoc == (short)TipDocKeyKeyTypes.OPR)//kurs podg specialistov
                        {
                            var currOrg = ((App)System.Windows.Application.Current).CurrentOrganization;
                            if (currOrg == null || !currOrg.IsSynced)
                            {
                                this.WndManager.ShowWarningMessage("Необходимо сначала синхронизироваться с ОЛРР!");
                                return;
                            }
                            if (typeof(T) == typeof(mgo_kli))
                            {
                                var targetItems = items.Cast<mgo_kli>();
                                var nullPdKli = targetItems.Where(k => k.PrPersonalData != true);
                                if (nullPdKli.FirstOrDefault() != null)
                                {
                                    this.WndManager.ShowInfoMessage("Признак 'Согласен на обработку и передачу своих персональных данных' (ПД) должен быть установлен у всех выбранных сотрудников!");
                                    return;
                                }
                            }
                        }
                        // Exactly one of three creation branches runs, and each collects the
                        // created document keys for printing afterwards. Without an organization,
                        // only a message is shown.
                        if (curOrg != null)
                        {
                            List<Guid> createdDocKeys = new List<Guid>();
                            // OPI on mgo_kxo_or items takes a template document from a dialog,
                            // stamps it with the type and the organization as parent, and creates
                            // one document per item. Cancelling the dialog leaves the key list
                            // empty.
                            if (tipDoc == (short)TipDocKeyKeyTypes.OPI && typeof(T) == typeof(mgo_kxo_or))
                            {
                                var docOsmotrOpi = this.WndManager.ShowDirectionForSaleDialog(curOrg.UidUl);
                                if (docOsmotrOpi != null)
                                {
                                    docOsmotrOpi.tipdoc = tipDoc;
                                    docOsmotrOpi.ParentUid = curOrg.UidUl;
                                    docOsmotrOpi.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(curOrg);
                                    var df = InjectionKernelHelper.Get<DocumentsFacade>();
                                    var kxoOrs = items.ToList() as List<mgo_kxo_or>;
                                    createdDocKeys = df.CreateDocumentForEachGun(docOsmotrOpi, kxoOrs);
                                    if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                                        this.ApplyFilter();
                                }

                            }
                            else if (tipDoc == (short)TipDocKeyKeyTypes.KKxO_300 && typeof(T) == typeof(mgo_ohrobj))//создаем группу за схемой сразу - диалог не нужен
                            {
                                var df = InjectionKernelHelper.Get<DocumentsFacade>();
                                var ohrobjs = items.ToList() as List<mgo_ohrobj>;
                                createdDocKeys = df.CreateDocumentForEachSecuredObject(curOrg.UidUl, tipDoc, ohrobjs);
                                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                                    this.ApplyFilter();
                            }
                            else//ораганизация за О.
                            {
                                // Every other case opens the group documents editor. The new key
                                // is added and the grid refreshed only when the editor returns
                                // true.
                                Guid docKeyGuid;
                                if (this.WndManager.ShowGroupDocumentsEditorDialog<T>(null, this, curOrg, tipDoc, items, out docKeyGuid))
                                {
                                    if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                                        this.ApplyFilter();
                                    createdDocKeys.Add(docKeyGuid);
                                }
                            }
                            // Printing is skipped for OPR and SE_ganjaEgypt. Otherwise PrintDocs
                            // receives the collected keys, which may be an empty list when a
                            // dialog was cancelled.
                            if (tipDoc != (short)TipDocKeyKeyTypes.OPR && tipDoc != (short)TipDocKeyKeyTypes.SE_ganjaEgypt)
                                DocumentsBaseViewModel.PrintDocs(createdDocKeys);
                        }
                        else
                        {
                            this.WndManager.ShowInfoMessage("Для создания группового документа сначала надо выбрать предприятие!");
                        }
                    }
                },
                items => CanCreateGroupDocument(items, false)
            );

            // Adds the items to an existing document instead of creating one. The type check for
            // mgo_doc matches the create command. The document picker is filtered by the chosen
            // type, the current organization's UidUl (Guid.Empty when there is none) and the
            // all-database mode flag.
            this.AddToDocumentCommand = new RelayCommand<ObservableCollection<T>>(
                items =>
                {
                    var docType = 0;
                    if (typeof(T) == typeof(mgo_doc))
                    {
                        var docTypes = (from object item in items.ToList()
                                        select (int)((mgo_doc)item).tipdoc).ToArray();
                        if (docTypes.Distinct().Count() > 1)
                        {
                            this.WndManager.ShowInfoMessage("Для создания группового документа необходимо выбирать документы одного типа!");
                            return;
                        }
                        docType = docTypes[0];
                    }
                    var res = this.WndManager.ShowSelectCreateDocDialog(typeof(T).Name, docType, true);
                    if (res != null)
                    {
                        var tipDoc = res.valsl;
                        Guid orgUid = Guid.Empty;
                        if (((App)System.Windows.Application.Current).CurrentOrganization != null)
                        {
                            orgUid = ((App)System.Windows.Application.Current).CurrentOrganization.UidUl;
                        }
                        var doc = this.WndManager.ShowSelectDocumentsByType(tipDoc, orgUid, ViewModelLocator.TabsStatic.AllDatabaseModeOn);
                        if (doc != null)
                        {
                            var df = InjectionKernelHelper.Get<DocumentsFacade>();
                            var targetItems = items.Select(i => (object)i).ToList();
                            // Saves the link data, and for a document with tipdoc 1 also
                            // recalculates the with-gun flag of the items as mgo_kli. It then
                            // reloads this grid and switches to the organization documents tab
                            // with the document selected.
                            df.SaveGroupDataForDocument(doc.uidoc, typeof(T), targetItems);
                            var ef = InjectionKernelHelper.Get<EmployesFacade>();
                            if (doc.tipdoc == 1)
                            {
                                ef.RecalcWithGunFlag<mgo_kli>(targetItems.Select(kli => kli as mgo_kli).ToList());
                            }
                            this.ApplyFilter();
                            //идем к документам и выделяем созданный
                            this.GoToOrgDocumentsAndSelectDocs(new List<Guid> { doc.uidoc });
                        }
                    }
                },
                items => CanCreateGroupDocument(items, true)
            );

        }

        /// <summary>
        /// Requires a non-empty list. Outside all-database mode, the license decides. In
        /// all-database mode, only creating a new group document for mgo_kli is allowed. Example:
        /// all-database mode on and T mgo_kli gives the license value when addToGroup is false, and
        /// false when it is true.
        /// </summary>
        public virtual bool CanCreateGroupDocument(ObservableCollection<T> items, bool addToGroup)
        {
            if (items != null && items.Count > 0)
            {
                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn
                    || (!addToGroup && typeof(T) == typeof(mgo_kli)))
                    return ProgramContext.HaveLicense;
            }
            return false;
        }

        /// <summary>
        /// The order matters: all-database mode is turned off before the tab switch, the "all"
        /// selector is set and the keys are preset before the filter, and the documents are
        /// selected only after the reload. A null or empty list does nothing.
        /// </summary>
        protected void GoToOrgDocumentsAndSelectDocs(List<Guid> docKeys)
        {
            if (docKeys != null && docKeys.Count > 0)
            {
                ViewModelLocator.TabsStatic.AllDatabaseModeOn = false;
                ViewModelLocator.TabsStatic.SetOrganizationDocumentsTab();
                ViewModelLocator.OrganizationDocumentsStatic.SetAllSelector();
                ViewModelLocator.OrganizationDocumentsStatic.PreselectedDocKeys = docKeys;
                ViewModelLocator.OrganizationDocumentsStatic.ApplyFilter();
                ViewModelLocator.OrganizationDocumentsStatic.SelectTheseDocuments(docKeys);
            }
        }

        /// <summary>
        /// Deletes entity
        /// </summary>
        public virtual void DeleteEntity()
        {
            // Deletes every selected entity, not just the first. The repository may ask questions
            // through the callback and returns message text, which is concatenated. The grid
            // reloads only when all messages are empty; otherwise the combined text is shown and
            // the grid is not refreshed.
            string result = "";
            foreach (var item in SelectedEntities)
                result += _repository.DeleteEntityByKey(item, msg => this.WndManager.ShowQuestionMessage(msg));
            if (string.IsNullOrEmpty(result))
            {
                ApplyFilter();
            }
            else
            {
                this.WndManager.ShowWarningMessage(result);
            }
        }

        /// <summary>
        ///     Clear selector TreeView
        /// </summary>
        protected void ClearTreeViewSelection()
        {
            // Unlike the other messages in this class, this notification carries no target type,
            // and it is posted through the UI dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(new NotificationMessage(this, "ClearTreeView"));
            });
        }
        /// <summary>
        ///     Set condition "all" on left tree view
        /// </summary>
        public void SetAllSelector()
        {
            // The check is made before the message is sent. ApplyFilter runs here only when the
            // tag already was DataGrid_All; otherwise no filter is applied by this method.
            bool needApplyFilter = SelectedSelectorTag == "DataGrid_All";
            Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), @"SetTreeViewAll"));
            if (needApplyFilter)
            {
                this.ApplyFilter();
            }
        }

        /// <summary>
        ///     Set condition "by default" on left tree view
        /// </summary>
        public void SetDefaultSelector()
        {
            // Same pattern as SetAllSelector, checked against the default tag "FirstSelectedTag".
            bool needApplyFilter = SelectedSelectorTag == "FirstSelectedTag";
            Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), "SetDefaultSelector"));
            if (needApplyFilter)
            {
                this.ApplyFilter();
            }
        }

        /// <summary>
        ///     Filter items for grid
        /// </summary>
        private void FilterItems()
        {
            // Reloads everything with filterByFields set. The base ApplyFilter does not read that
            // flag, so it matters only to overrides.
            this.ApplyFilter(true, true);
        }

        /// <summary>
        ///     Called when SelectedEntity changed
        /// </summary>
        public virtual void SelectedEntityChanged()
        {
        }

        /// <summary>
        /// Replaces both filters with fresh instances. The constructor calls it before any command
        /// exists, so overrides must not rely on commands.
        /// </summary>
        public virtual void ClearFilters()
        {
            MainFilter = new T();
            AdvancedFilter = new AdvancedFilterViewModel();
        }

        /// <summary>
        /// Clears filter for a current control
        /// </summary>
        public void ButtonClearFilter(RoutedEventArgs e)
        {
            // The clear button moves focus to the previous element in tab order, then whichever
            // TextBox or ComboBox ends up focused is emptied. This relies on the button sitting
            // right after its field. Any exception is swallowed.
            try
            {
                var source = e.OriginalSource as FrameworkElement;

                if (source != null)
                {
                    source.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    var textBox = Keyboard.FocusedElement as TextBox;
                    if (textBox != null)
                        textBox.Text = "";
                    var comboBox = Keyboard.FocusedElement as ComboBox;
                    if (comboBox != null)
                        comboBox.SelectedIndex = -1;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        ///     Called when SelectedEntity changed
        /// </summary>
        public virtual void SelectedEntitiesChanged()
        {
        }

        /// <summary>
        ///     Creates new item with selected or new properties
        /// </summary>
        /// <param name="mode">0 - add new item, 1 - copy existing item</param>
        public virtual void CreateItem(int mode)
        {
            // The first selected entity becomes the template for copy mode. The editor gets an
            // empty list. A returned entity is inserted at the top of EntityItems without a reload
            // and is then focused through SetFocusOnRow.
            T newVal = default(T);
            T old = default(T);
            if (this.SelectedEntities != null)
                old = this.SelectedEntities.FirstOrDefault();
            if (this.WndManager.ShowEditorDialog<T>(new List<T>(), mode, old, this, out newVal))
            {
                if (newVal != null)
                {
                    EntityItems.Insert(0, newVal);
                    FocusedItem = newVal;
                }
                Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), @"SetFocusOnRow"));
            }
        }
        /// <summary>
        /// Set status command execute (can be overriden)
        /// </summary>
        /// <returns></returns>
        public virtual string StatusCommandExecute(ObservableCollection<T> items)
        {
            // The dialog is keyed by T's type name. On OK, ChangeStatus runs with an empty
            // starting result; the returned string is empty on success or holds the check message.
            string result = "";
            var changeStatusViewModel = this.WndManager.ShowChangeStatusDialog(typeof(T).Name);
            if (changeStatusViewModel.OkResult)
            {
                result = ChangeStatus(changeStatusViewModel, items, result);
            }
            return result;
        }

        public string ChangeStatus(ChangeStatusViewModel vm, ObservableCollection<T> items, string result)
        {
            // Only status 1 runs the StatusFacade data check over items. A non-empty result skips
            // every change and is shown as a warning.
            if (vm.CurrentStatus == 1)
            {
                result = InjectionKernelHelper.Get<StatusFacade>().CheckNeededDataForStatus<T>(items);
            }
            if (string.IsNullOrEmpty(result))
            {
                // The loop iterates SelectedEntities, not the items argument. Each failing guard
                // warns and skips only that item, while the others are still changed, and the grid
                // reloads once at the end.
                foreach (var item in SelectedEntities)
                {
                    var kli = item as mgo_kli;
                    var kxo = item as mgo_kxo;
                    var doc = item as mgo_doc;
                    // Archiving, or archiving as an error record, is refused for an employee with
                    // active RSLA records.
                    if (vm.CurrentStatus == (int)StatusCodes.StatusArhiv
                        || vm.CurrentStatus == (int)StatusCodes.StatusArhivError)
                    {
                        if (kli != null && InjectionKernelHelper.Get<EmployesFacade>().HaveActiveRsla(kli))
                        {
                            this.WndManager.ShowWarningMessage("Сотрудник " + kli.Fio + " не может быть отправлен в архив (ош. запись), т.к. у него есть действующие РСЛа.");
                            continue;
                        }
                    }
                    // Archiving an employee requires an order number unless the current
                    // organization's tiporg is 2.
                    if (kli != null && vm.CurrentStatus == (int)StatusCodes.StatusArhiv)
                    {
                        if (ProgramContext.CurrentOrganization.tiporg != 2
                            && string.IsNullOrWhiteSpace(vm.OrderNumber))
                        {
                            this.WndManager.ShowWarningMessage("Сотрудник " + kli.Fio + ": для перевода в Архив необходимо указать номер Приказа об увольнении с работы.");
                            continue;
                        }
                    }
                    if (kli != null && vm.CurrentStatus == (int)StatusCodes.StatusNone)//= 1,
                    {
                        // Applies to employees not currently in editing status: an order number is
                        // required unless tiporg is 2 or 132.
                        if (kli.pr_status != (int)StatusCodes.StatusEditing
                            && ProgramContext.CurrentOrganization.tiporg != 2
                            && ProgramContext.CurrentOrganization.tiporg != 132
                            && string.IsNullOrWhiteSpace(vm.OrderNumber))
                        {
                            this.WndManager.ShowWarningMessage("Сотрудник " + kli.Fio + ": для перевода в Действующий необходимо указать номер Приказа о приеме на работу.");
                            continue;
                        }
                    }

                    // A kxo that still has a gun on record per HaveActiveGun cannot be archived.
                    if (vm.CurrentStatus == (int)StatusCodes.StatusArhiv
                        || vm.CurrentStatus == (int)StatusCodes.StatusArhivError)
                    {
                        if (kxo != null && InjectionKernelHelper.Get<WeaponRoomsFacade>().HaveActiveGun(kxo))
                        {
                            this.WndManager.ShowWarningMessage("КХО " + kxo.kxo_name + " не может быть переведено в архив (ош. запись), т.к. есть на учете оружие (патроны или СС).");
                            continue;
                        }
                    }

                    // For AnnualReport documents, CheckForRsla on the parent returns a message; a
                    // non-empty message blocks the item. The facade is called again to get the
                    // text to show.
                    if (vm.CurrentStatus == (int)StatusCodes.StatusNone && doc != null && doc.tipdoc == (int)TipDocKeyKeyTypes.AnnualReport)
                    {
                        if (!string.IsNullOrEmpty(InjectionKernelHelper.Get<EmployesFacade>().CheckForRsla(doc.ParentUid)))
                        {
                            this.WndManager.ShowWarningMessage(InjectionKernelHelper.Get<EmployesFacade>().CheckForRsla(doc.ParentUid));
                            continue;
                        }
                    }
                    // For Udlo documents, the check runs only when the document is not in a task.
                    if (vm.CurrentStatus == (int)StatusCodes.StatusNone && doc != null && doc.tipdoc == (int)TipDocKeyKeyTypes.Udlo)
                    {
                        if (doc.pr_task != (int)IsDocumentInTask.InTask && !string.IsNullOrEmpty(InjectionKernelHelper.Get<EmployesFacade>().CheckForUdlo(doc.ParentUid)))
                        {
                            this.WndManager.ShowWarningMessage(InjectionKernelHelper.Get<EmployesFacade>().CheckForUdlo(doc.ParentUid));
                            continue;
                        }

                    }
                    // For OPW and OPK documents, CheckForAddAktPp is called with the parent and
                    // the document's kodkat.
                    if (vm.CurrentStatus == (int)StatusCodes.StatusNone && doc != null && (doc.tipdoc == (int)TipDocKeyKeyTypes.OPW || doc.tipdoc == (int)TipDocKeyKeyTypes.OPK))
                    {
                        if (!string.IsNullOrEmpty(InjectionKernelHelper.Get<EmployesFacade>().CheckForAddAktPp(doc.ParentUid, doc.kodkat)))
                        {
                            this.WndManager.ShowWarningMessage(InjectionKernelHelper.Get<EmployesFacade>().CheckForAddAktPp(doc.ParentUid, doc.kodkat));
                            continue;
                        }
                    }
                    ((ICanChangeStatus<T>)_repository).ChangeStatus(item,
                        new StatusData
                        {
                            Status = vm.CurrentStatus,
                            StatusDateDo = vm.StatusDate,
                            LoginStatus = ProgramContext.CurrentUser.login,
                            OrderNumber = vm.OrderNumber
                        });
                }
                ApplyFilter();
            }
            else
            {
                this.WndManager.ShowWarningMessage(result);
            }
            return result;
        }
        /// <summary>
        /// Must be declared in child classes
        /// </summary>
        /// <returns></returns>
        public virtual mgo_shablons PrintCommandExecute()
        {
            // The print dialog gets T's type name and, when the selection is a mgo_doc, its
            // tipdoc, so the offered templates can depend on both. PrintCommand ignores the
            // returned template.
            var entityTypeName = typeof(T).Name;
            short? docType = null;
            if (this.SelectedEntity is mgo_doc && this.SelectedEntity != null)
                docType = ((this.SelectedEntity as mgo_doc).tipdoc);
            return this.WndManager.ShowSelectPrintDocDialog(entityTypeName, docType);
        }

        /// <summary>
        ///     Show child command execute
        /// </summary>
        /// <param name="buttons">child buttons in view</param>
        private void ShowChildViewCommandExecute(List<FrameworkElement> buttons)
        {
            // Does nothing while LeaveCheckedTopItems is set. Otherwise it finds the first checked
            // ToggleButton; when there is none, including the null list passed by ClearItems, the
            // child area is cleared.
            if (!LeaveCheckedTopItems)
            {
                ToggleButton selectedBtn = null;
                if (buttons != null)
                    foreach (var item in buttons)
                    {
                        var btn = item as ToggleButton;
                        if (btn != null)
                        {
                            if (btn.IsChecked.GetValueOrDefault())
                            {
                                selectedBtn = btn;
                                break;
                            }
                        }
                    }
                if (selectedBtn != null)
                {
                    //контракт - фиксируем таблицы, привязанные к таблице mgo_doc
                    if (typeof(T) == typeof(mgo_doc) || typeof(T) == typeof(mgo_address))
                    {
                        this.WndManager.ShowChildDetails<T>(this, selectedBtn.Tag.ToString());
                        this.ChildType = null;
                    } 
                    else
                    {
                        var entityType = typeof(mgo_uvd);
                        var ns = entityType.Namespace;
                        var strAssemblyFullName = entityType.Assembly.FullName;
                        this.ChildType = Type.GetType(ns + "." + selectedBtn.Tag.ToString() + ", " + strAssemblyFullName);
                        this.WndManager.ShowChildDetails<T>(this, "");
                    }
                    // After the child opens, focus returns to the selected row of this grid.
                    if (this.SelectedEntity != null)
                    {
                        this.FocusedItem = this.SelectedEntity;
                        Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), @"SetFocusOnRow"));
                    }
                }
                else
                {
                    this.ChildContent = null;
                }
            }
        }

        /// <summary>
        /// A license, the can_write_delete right and DataFromChopVerified are always required.
        /// Admin users are refused unless allowCreateForAdmin is true.
        /// </summary>
        public virtual bool CanCreateItem(bool allowCreateForAdmin)
        {
            if (allowCreateForAdmin)
            {
                return ProgramContext.HaveLicense && ProgramContext.CurrentUser.can_write_delete && ProgramContext.DataFromChopVerified;
            }
            return !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense && ProgramContext.CurrentUser.can_write_delete && ProgramContext.DataFromChopVerified;
        }
        /// <summary>
        /// The admin exclusion compares the login with the literal "admin" rather than using
        /// IsAdmin.
        /// </summary>
        public virtual bool CanDeleteItem()
        {
            return ProgramContext.CurrentUser.login != @"admin" && ProgramContext.HaveLicense && ProgramContext.CurrentUser.can_write_delete;
        }
        /// <summary>
        /// Editing needs only a selection; there is no license or rights check here.
        /// </summary>
        public virtual bool CanEditItem()
        {
            return this.SelectedEntity != null;
        }

        /// <summary>
        /// Вызов применения фильтра в фоне
        /// </summary>
        /// <param name="filterAll"></param>
        /// <param name="filterByFields"></param>
        public void BeginApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // Runs ApplyFilter on a worker thread and clears IsBusy when it finishes, including
            // after a failure. The worker's exception is not read or rethrown here.
            ViewModelLocator.MainStatic.IsBusy = true;
            BackgroundWorker bw = new BackgroundWorker();

            bw.DoWork += (s, e) => this.ApplyFilter(filterAll, filterByFields);
            bw.RunWorkerCompleted += (s, e) => ViewModelLocator.MainStatic.IsBusy = false;
            bw.RunWorkerAsync();
        }
        /// <summary>
        ///     Filter all entities depend on search property
        /// </summary>
        /// <param name="filterAll">Refresh all filter</param>
        /// <param name="filterByFields">Применить фильтр по полям</param>
        public virtual void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // The snapshot is taken first because assigning EntityItems below overwrites
            // SelectedEntities while restoring the selection.
            _temporarySelectedEntities = new List<T>();
            foreach (var item in SelectedEntities)
            {
                _temporarySelectedEntities.Add(item);
            }

            // With filterAll false, nothing is reloaded. The snapshot is only used when
            // EntityItems is next assigned.
            if (filterAll)
            {
                // AsNoTracking loads detached entities, which is why selection restore compares
                // keys instead of references.
                EntityItems = new ObservableCollection<T>(_repository.Entities.AsNoTracking());
            }
            this.AlreadyFiltered = true;
            if (!LeaveCheckedTopItems)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), @"UncheckTopItems"));
                });
            }
            // Only parent views reset the focus to the first row, and only when
            // DoNotSetFirstFocused is false.
            if (IsParentView)
            {
                if (!DoNotSetFirstFocused)
                {
                    this.ResetFocus();
                }
            }
            if (!LeaveCheckedTopItems)
            {
                ChildContent = null;
            }

        }

        /// <summary>
        /// The setter ignores equal values, so the false-then-true toggle guarantees a change
        /// notification even when the value is already true.
        /// </summary>
        public void ResetFocus()
        {
            FirstFocused = false;
            FirstFocused = true;
        }

        public void ResetQuickSearchFocus()
        {
            QuickSearchFocused = false;
            QuickSearchFocused = true;
        }

        /// <summary>
        /// Starts from a new list holding the same column objects as AllColumns, so the IsEnabled
        /// and Order values written here also change the AllColumns items. Stored rows for this
        /// user, selector and table are matched by Header; columns with no stored row are enabled
        /// and keep their order. Example: stored {Name: off, 3} disables Name and gives it order 3.
        /// </summary>
        public List<mgo_datagrid_column_data> GetColumns()
        {
            List<mgo_datagrid_column_data> res = new List<mgo_datagrid_column_data>(this.AllColumns);
            var userId = ProgramContext.CurrentUser.uid;
            var selector = this.SelectedSelectorTag;
            var tableName = this.ParentVm + "." + this;
            var dgcFacRep = InjectionKernelHelper.Get<IDataGridColumnDataRepository>();
            var curCol = dgcFacRep.Entities.Where(e => e.UserUid == userId && e.SelectorName == selector && e.TableName == tableName).ToList();
            //применияем к базовой- добиваем разметкой
            foreach (var col in res)
            {
                var s = curCol.FirstOrDefault(c => c.Header == col.Header);
                if (s != null)
                {
                    col.IsEnabled = s.IsEnabled;
                    col.Order = s.Order;
                }
                else//значит колоки нет в базе, выводим  пользователю
                {
                    col.IsEnabled = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Empties the grid, clears the child area through ShowChildViewCommandExecute(null) unless
        /// LeaveCheckedTopItems is set, and sends UncheckTopItems directly rather than through the
        /// dispatcher.
        /// </summary>
        public virtual void ClearItems()
        {
            EntityItems.Clear();
            ShowChildViewCommandExecute(null);
            Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), @"UncheckTopItems"));
        }

        public void RefreshParentVm()
        {
            // Re-filters the parent grid while keeping its checked child buttons and child area. A
            // parent that is not ISelectorable is left alone.
            var selectorable = this.ParentVm as ISelectorable;
            if (selectorable != null)
            {
                selectorable.LeaveCheckedTopItems = true;
                selectorable.ApplyFilter();
                selectorable.LeaveCheckedTopItems = false;
            }
        }
    }
}
