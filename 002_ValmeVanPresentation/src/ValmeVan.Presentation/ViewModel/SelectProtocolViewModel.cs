/*
 * Lets the user pick an exam protocol, first choosing between two protocol kinds: key 0 for
 * qualification exams and key 1 for periodic checks. Setting SelectedProtocolType reloads Items
 * from the results repository. Each result is projected to its serial, number and date, repeats
 * are dropped with Distinct, and the newest protocols come first. SetItems starts the dialog on
 * kind 0. Cancel and Confirm close the current active dialog through the App's WndManager and
 * leave the choice, or null, in SelectedItem.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Presentation.ViewModel
{
    public class SelectProtocolViewModel : ScalableViewModel
    {
        private readonly IResultsRepository _resultRepos;
        public const string ItemsPropertyName = "Items";

        private List<Protocol> _items = new List<Protocol>();

        public List<Protocol> Items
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

        private Protocol _selectedItem;

        public Protocol SelectedItem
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

        public const string ProtocolTypesPropertyName = "ProtocolTypes";
        /// <summary>
        /// The keys are the values that SelectedProtocolType takes, and the strings are the labels
        /// shown for them.
        /// </summary>
        private Dictionary<int, string> _protocolTypes = new Dictionary<int, string>();

        public Dictionary<int, string> ProtocolTypes
        {
            get
            {
                return _protocolTypes;
            }

            set
            {
                if (_protocolTypes == value)
                {
                    return;
                }

                _protocolTypes = value;

                RaisePropertyChanged(ProtocolTypesPropertyName);
            }
        }
        public const string SelectedProtocolTypePropertyName = "SelectedProtocolType";
        private int _selectedProtocolType;
        public int SelectedProtocolType
        {
            get
            {
                return _selectedProtocolType;
            }

            // SetProtocols runs before the equality check, so assigning the value the property
            // already holds still reloads the list. SetItems relies on this: it assigns 0 while
            // the field already defaults to 0, and without this order that first call would load
            // nothing.
            set
            {
                SetProtocols(value);
                if (_selectedProtocolType == value)
                {
                    return;
                }

                _selectedProtocolType = value;

                RaisePropertyChanged(SelectedProtocolTypePropertyName);
            }
        }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        public SelectProtocolViewModel(IResultsRepository resultRepos)
        {
            _resultRepos = resultRepos;
            Items = new List<Protocol>();
            ProtocolTypes = new Dictionary<int, string>();
            ProtocolTypes.Add(0, "квалификационному экзамену");
            ProtocolTypes.Add(1, "периодическим проверкам");

            // Clearing the selection before closing makes a cancelled dialog end with SelectedItem
            // null.
            CancelCommand = new RelayCommand(() =>
            {
                SelectedItem = null;
                (Application.Current as App).WndManager.CloseCurrentActiveDialog();
            });
            // The CanExecute check keeps Confirm disabled until a protocol is selected.
            ConfirmCommand = new RelayCommand(() =>
            {
                (Application.Current as App).WndManager.CloseCurrentActiveDialog();
            },
                                                () => SelectedItem != null);
        }

        /// <summary>
        /// Call this before showing the dialog: it resets the kind to 0, which loads the
        /// qualification-exam protocols, and then refreshes the scale factor.
        /// </summary>
        public void SetItems()
        {
            SelectedProtocolType = 0;
            RefreshScaleFactor();
        }

        private void SetProtocols(int protType)
        {
            // Only key 1 selects periodic-check results; key 0 and any other value select the
            // rest. For example, SetProtocols(1) keeps results whose IsPeriodicCheckResult is
            // true.
            bool isPeriodicCheckResult = protType == 1;
            // Many results can share one protocol's serial, number and date, so the projection
            // yields repeats before Distinct. OrderByDescending then puts the latest ProtocolDate
            // at the top of the list.
            Items =
                _resultRepos.Entities.Where(r => r.IsPeriodicCheckResult == isPeriodicCheckResult)
                    .Select(r => new Protocol { ProtocolSerial = r.ProtocolSerial, ProtocolNumber = r.ProtocolNumber, ProtocolDate = r.ProtocolDate })
                    .Distinct().OrderByDescending(p => p.ProtocolDate).ToList();
        }
    }
}
