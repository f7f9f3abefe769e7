/*
 * Lets the user pick a service type from a dictionary list and saves it into the current services
 * record. After SetCurrentEntity, SetItems reads the entries from MainDictionary and narrows them
 * by the kind of view model that owns the services list. Confirm runs SaveCommandMethod, which
 * copies the chosen value and the parent key onto CurrentEntity before the base save. Cancel
 * clears the choice and closes the dialog without saving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Repository.Concrete;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.ViewModel
{
	public class SelectServiceTypeDialogViewModel : Editors.EditorBaseViewModel<mgo_services>
	{
		#region Items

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
				if (_items == value)
				{
					return;
				}
				_items = value;
				RaisePropertyChanged(ItemsPropertyName);
			}
		}

		#endregion Items

        #region SelectedItem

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
				if (_selectedItem == value)
				{
					return;
				}
                _selectedItem = value;
                RaisePropertyChanged(SelectedItemPropertyName);
			}
		}
		#endregion SelectedItem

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

        private readonly MainDictionary _dict;
        private readonly ServicesRepository _servRepos;

        public SelectServiceTypeDialogViewModel(ServicesRepository servRepos, MainDictionary dict)
            : base(servRepos)
		{
		    _dict = dict;

			CancelCommand = new RelayCommand(() =>
			{
				SelectedItem = null;
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			});

            ConfirmCommand = new RelayCommand(() =>
            {
                // Enabled only while an entry is chosen, so SaveCommandMethod never sees a null
                // SelectedItem.
                SaveCommandMethod();
            }, () => SelectedItem != null);
		}

        protected override void SaveCommandMethod()
        {
            // Stores the entry's valsl, not the entry itself, and binds the record to the
            // ParentKey of the owning ServicesViewModel; a ParentVm of any other type makes this
            // cast throw.
            CurrentEntity.tip = SelectedItem.valsl;
            CurrentEntity.UidOhrObj = ((ServicesViewModel)ParentVm).ParentKey;

            base.SaveCommandMethod();
        }

        public override void SetCurrentEntity(List<mgo_services> selectedKeys, object parentVm)
        {
            base.SetCurrentEntity(selectedKeys, parentVm);
            // The base call has to come first, because SetItems inspects ParentVm, which that call
            // receives.
            SetItems();
        }

        public void SetItems()
        {
            // Starts with every non-archived entry of dictionary 7047; when the services list is
            // owned by neither view model tested below, this full list is kept.
            Items = (from d in _dict.Entities where d.nomsl == 7047 && d.arc == false select d).ToList();

            // Organizations get only the "mgo_ul" group and secured objects only "mgo_ohrobj";
            // each branch runs a new query over the dictionary rather than filtering the list
            // above.
            if (((ServicesViewModel) ParentVm).ParentVm is OrganizationsViewModel)
            {
                Items = (from d in _dict.Entities where d.nomsl == 7047 && d.arc == false && d.grup == "mgo_ul" select d).ToList();
            }

            if (((ServicesViewModel)ParentVm).ParentVm is SecuredObjectsViewModel)
            {
                Items = (from d in _dict.Entities where d.nomsl == 7047 && d.arc == false && d.grup == "mgo_ohrobj" select d).ToList();
            }

            // Lists with one entry or none are left as they are; longer ones are ordered by
            // rdescf.
            if(Items.Count > 1)
            {
                Items = (from i in Items orderby i.rdescf select i).ToList();
            }
        }

	}
}
