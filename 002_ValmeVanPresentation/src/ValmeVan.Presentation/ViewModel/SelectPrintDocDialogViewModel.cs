/*
 * Lets the user pick one print template (mgo_shablons) from the templates repository. SetItems
 * loads the templates for a table name and an optional document type, keeps only those that are
 * not archived and are enabled for the current ProgramContext.ProgramType, and sorts them by
 * namedoc. Both commands close the current active dialog through the App's WndManager, and the
 * outcome stays in SelectedItem. When exactly one template matches, SetItems picks it and confirms
 * by itself, and it clears MustShowDialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository.Concrete;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.ViewModel
{
    public class SelectPrintDocDialogViewModel : ScalableViewModel
    {
        private ShablonsRepository _shablons;
        /// <summary>
        /// SetItems sets this to true and clears it only when exactly one template matches, so
        /// after SetItems it tells whether the user still has a choice to make.
        /// </summary>
        public bool MustShowDialog { get; set; }

        public const string ItemsPropertyName = "Items";

        private List<mgo_shablons> _items = new List<mgo_shablons>();

        public List<mgo_shablons> Items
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

                RaisePropertyChanged(ItemsPropertyName);
            }
        }

        public const string SelectedItemPropertyName = "SelectedItem";

        private mgo_shablons _selectedItem;

        /// <summary>
        /// Holds the chosen template: ConfirmCommand keeps it, CancelCommand sets it to null.
        /// </summary>
        public mgo_shablons SelectedItem
        {
            get { return _selectedItem; }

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
        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        public SelectPrintDocDialogViewModel(ShablonsRepository shablons)
        {
            _shablons = shablons;
            // Sample templates give the designer something to render, since no repository data is
            // loaded at design time.
            if (IsInDesignMode)
            {
                Items = new List<mgo_shablons>();
                Items.Add(new mgo_shablons() { namedoc = "test1" });
                Items.Add(new mgo_shablons() { namedoc = "test2" });
                Items.Add(new mgo_shablons() { namedoc = "test3" });
            }

            // Clearing the selection before closing makes a cancelled dialog end with SelectedItem
            // null, which cannot be told apart from no selection at all.
            CancelCommand = new RelayCommand(() =>
            {
                SelectedItem = null;
                (Application.Current as App).WndManager.CloseCurrentActiveDialog();
            });
            // The CanExecute check keeps Confirm disabled until a template is selected, so a
            // confirmed dialog always ends with a non-null SelectedItem.
            ConfirmCommand = new RelayCommand(() =>
            {
                (Application.Current as App).WndManager.CloseCurrentActiveDialog();
            },
                                                () => SelectedItem != null);
        }
        public void SetItems(string tbName, short? tipDoc = null)
        {
            MustShowDialog = true;
            // A template passes when tbname matches, tipDoc is null (any type) or equals tipdoc,
            // arc is anything but true (so null counts as active), and the flag for the current
            // ProgramType is true. For example, with ProgramType Hunting, only templates with
            // pr_chop true pass. Under any other ProgramType, nothing passes and the list is
            // empty.
            Items = _shablons.Entities.OrderBy(s=> s.namedoc).Where(
                s =>
                    s.tbname == tbName && (tipDoc == null || s.tipdoc == tipDoc) && s.arc !=true && 
                        (
                            (ProgramContext.ProgramType == ProgramType.Ldo && s.pr_bellator == true) ||
                            (ProgramContext.ProgramType == ProgramType.Hunting && s.pr_chop == true) ||
                            (ProgramContext.ProgramType == ProgramType.Recipe && s.pr_license == true) ||
                            (ProgramContext.ProgramType == ProgramType.PoliceDepartment && s.pr_PoliceDepartment == true)
                        )
                ).ToList();
            RefreshScaleFactor();
            // With exactly one match, no choice is needed: the match is selected and confirmed at
            // once. With zero matches, MustShowDialog stays true, the list is empty and Confirm
            // stays disabled.
            if (Items.Count == 1)
            {
                MustShowDialog = false;
                SelectedItem = Items.First();
                ConfirmCommand.Execute(null);
            }
        }
    }
}
