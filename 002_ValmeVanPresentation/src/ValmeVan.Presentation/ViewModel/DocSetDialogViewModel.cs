/*
 * Edits the list of mgo_docset settings for one UVD and keeps a pick-list of the setting types not
 * yet used. SetItems loads the stored rows into Items and fills Types. AddCommand and
 * DeleteCommand change Items in memory only, and after each change SetUnusedSettings rebuilds
 * Types from the cached AllSettings, so a type already present in Items is not offered again.
 * ConfirmCommand writes back by deleting every stored row of the current UVD and then adding or
 * updating each row in Items. CancelCommand closes without touching the repository.
 */
namespace ValmeVan.Presentation.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Repository;
    using ValmeVan.Domain.Services;

    public class DocSetDialogViewModel : ScalableViewModel
    {
        #region Data

        private readonly IMainDictionary _mainDict;
        private readonly IDocSetRepository _docSet;

        #endregion

        #region Binding Properties

        public const string SelectedTypePropertyName = "SelectedType";

        private ObservableCollection<mgo_slov> _types = new ObservableCollection<mgo_slov>();
        private mgo_slov _selectedType;

        public const string TypesPropertyName = "Types";

        private ObservableCollection<mgo_docset> _items = new ObservableCollection<mgo_docset>();

        /// <summary>
        /// Выбранное пользователем значение окна настроек
        /// </summary>
        public mgo_slov SelectedType
        {
            get
            {
                return _selectedType;
            }

            set
            {
                if (_selectedType == value)
                {
                    return;
                }

                var oldValue = _selectedType;
                _selectedType = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(SelectedTypePropertyName);
            }
        }

        /// <summary>
        /// Коллекция доступных настроек
        /// </summary>
        public ObservableCollection<mgo_slov> Types
        {
            get
            {
                return _types;
            }

            set
            {
                if (_types == value)
                {
                    return;
                }

                var oldValue = _types;
                _types = value;
                RaisePropertyChanged(TypesPropertyName);
            }
        }

        public const string ItemsPropertyName = "Items";
        /// <summary>
        /// Bindings for items
        /// </summary>
        public ObservableCollection<mgo_docset> Items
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

        private List<mgo_slov> _allSettings;

        /// <summary>
        /// Loaded on first read and cached for the life of the view model: the dictionary entries
        /// with nomsl 7005. Repository changes made after the first read are not picked up.
        /// </summary>
        public List<mgo_slov> AllSettings
        {
            get
            {
                return _allSettings ??
                        (_allSettings = _mainDict.Entities.Where(r => r.nomsl == 7005).ToList());
            }
        }

        #endregion

        #region Binding Commands

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        public RelayCommand AddCommand { get; private set; }

        public RelayCommand<short> DeleteCommand { get; private set; }
        #endregion

        #region Constructors

        // constructor
        public DocSetDialogViewModel(IMainDictionary mainDict, IDocSetRepository docSetRepos)
        {
            _mainDict = mainDict;
            _docSet = docSetRepos;

            #region command bindings

            CancelCommand = new RelayCommand(
                () =>
                {
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                });

            ConfirmCommand = new RelayCommand(
                () =>
                {
                    // ToList takes a snapshot of the stored rows before any deletion runs.
                    // Deleting first and then writing Items removes the rows the user dropped,
                    // while the kept rows are written again through AddOrUpdateEntity.
                    foreach (mgo_docset docSet in _docSet.Entities.Where(s => s.UidUvd == ProgramContext.CurrentUvd.UidUvd).ToList())
                    {
                        _docSet.DeleteEntityByKey(docSet);
                    }

                    foreach (mgo_docset docSet in Items)
                    {
                        _docSet.AddOrUpdateEntity(docSet);
                    }

                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                });

            AddCommand = new RelayCommand(
                () =>
                {
                    // A new row gets a fresh key, the current UVD, the selected type's valsl as
                    // tip and an empty vl. SetUnusedSettings then drops that type from Types.
                    Items.Add(new mgo_docset { UidDocset = Guid.NewGuid(), UidUvd = ProgramContext.CurrentUvd.UidUvd, tip = SelectedType.valsl, vl = "" });
                    SetUnusedSettings(Items);
                },
                () =>
                {
                    // Adding needs a selected type, because its valsl becomes the new row's tip.
                    return SelectedType != null;
                });

            DeleteCommand = new RelayCommand<short>(
                (short id) =>
                {
                    // Rows are matched by tip rather than by key, and only the first row whose tip
                    // equals id is removed.
                    mgo_docset docset = Items.FirstOrDefault(i => i.tip == id);
                    Items.Remove(docset);
                    SetUnusedSettings(Items);
                });

            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// инициализирует окно существующими настройками
        /// </summary>
        public void SetItems(Guid uidUvd)
        {
            RefreshScaleFactor();
            // Items gets a new collection rather than being edited in place, so its setter raises
            // the change notification for the bound list.
            Items = new ObservableCollection<mgo_docset>(_docSet.Entities.Where(s => s.UidUvd == uidUvd).ToList());
            SetUnusedSettings(Items);
        }

        /// <summary>
        /// Заполняет коллекцию настройками, которые ещё можно добавить
        /// </summary>
        private void SetUnusedSettings(ObservableCollection<mgo_docset> usedSettings)
        {
            // Starts from a copy of AllSettings and filters out every valsl that matches the tip
            // of a row in usedSettings. Example: AllSettings with valsl 1, 2 and 3 and rows with
            // tip 2 leave 1 and 3, ordered by rdesc.
            var staticAllSettings = new List<mgo_slov>();
            staticAllSettings.AddRange(AllSettings);
            foreach (mgo_slov allSetting in AllSettings)
            {
                foreach (mgo_docset usedSet in usedSettings)
                {
                    if (allSetting.valsl == usedSet.tip)
                    {
                        // The break stops at the first matching row, since the filter has already
                        // removed every entry with this valsl.
                        staticAllSettings = staticAllSettings.Where(s => s.valsl != usedSet.tip).ToList();
                        break;
                    }
                }
            }
            // Types is replaced rather than edited, which raises TypesPropertyName for the
            // pick-list.
            Types = new ObservableCollection<mgo_slov>(staticAllSettings.OrderBy(s => s.rdesc));
        }

        #endregion
    }
}
