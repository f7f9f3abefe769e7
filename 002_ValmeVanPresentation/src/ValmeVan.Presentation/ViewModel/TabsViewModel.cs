/*
 * Tracks which tab is open and prepares the view model behind the tab's content whenever
 * SelectedTab changes. ProceedCurrentTab reads the content's DataContext and, depending on
 * all-database mode, the current organization and the one-shot FromBellatorTransition flag, either
 * clears the selector's items, resets it to its default, or applies its filter. All-database mode
 * is not kept here: it is read from and written to the main view model through ViewModelLocator.
 * Several read-only properties map program type, database and user rights to visibility or flags
 * for the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.ViewModel
{
	public class TabsViewModel : ViewModelBase
	{
		#region SelectedTabIndex

		public const string SelectedTabIndexPropertyName = "SelectedTabIndex";
		private int _seletedTabIndex;

		public int SelectedTabIndex
		{
			get
			{
				return _seletedTabIndex;
			}
			set
			{
				if (_seletedTabIndex == value)
				{
					return;
				}
				_seletedTabIndex = value;
				RaisePropertyChanged(SelectedTabIndexPropertyName);
			}
		}

		#endregion SelectedTabIndex

	    #region SelectedTab

		public const string SelectedTabPropertyName = "SelectedTab";
		private TabItem _selectedTab;

		public TabItem SelectedTab
		{
			get
			{
                return _selectedTab;
			}
			set
			{
				if (_selectedTab == value)
				{
					return;
				}
                _selectedTab = value;
                RaisePropertyChanged(SelectedTabPropertyName);
                // Raises the change before preparing the tab, so the new tab is already the one
                // reported when its view model is set up.
                ProceedCurrentTab();
			}
		}
	    #endregion SelectedTab

		/// <summary>
		/// Gets or sets the TabChangedCommand.
		/// </summary>
		/// <value>The TabChangedCommand.</value>
		public RelayCommand<SelectionChangedEventArgs> TabChangedCommand { get; private set; }

	    /// <summary>
	    /// Computed on each read and never raised as changed, so a binding sees the database kind
	    /// as it was when it was first read.
	    /// </summary>
	    public Visibility IsCollapsedForChopNou
	    {
	        get
	        {
                return  DatabaseHelper.IsChopNouDb ? Visibility.Collapsed : Visibility.Visible;
	        }
	    }

        public Visibility VisibleForBellator
        {
            get
            {
                return IsBellatorProgram ? Visibility.Visible : Visibility.Collapsed;
            }
        }

		/// <summary>
		/// True only for the Bars program type; VisibleForBellator turns this into Visible or
		/// Collapsed.
		/// </summary>
		public bool IsBellatorProgram
		{
			get
			{
				return ProgramContext.ProgramType == Domain.Models.Enums.ProgramTypes.Bars;
			}
		}

	    /// <summary>
	    /// Holds the selector of the last prepared tab, or null when that tab's view model is not
	    /// an ISelectorable.
	    /// </summary>
	    public ISelectorable LastSelectorableVm { get; set; }

		public bool CanRead
		{
			get
			{
				return ProgramContext.CurrentUser.can_read;
			}
		}

        /// <summary>
        /// Shared with the main view model, so switching the mode here also switches it there.
        /// </summary>
        public bool AllDatabaseModeOn
        {
            get
            {
                return ViewModelLocator.MainStatic.AllDatabaseModeOn;
            }
            set
            {
                ViewModelLocator.MainStatic.AllDatabaseModeOn = value;
            }
        }

		public TabsViewModel()
		{
			TabChangedCommand = new RelayCommand<SelectionChangedEventArgs>(t =>
			{
			});
		}

		public void SetOrganizationsTab()
		{
			// Index 0 and the index 2 below depend on the order of tabs in the view.
			SelectedTabIndex = 0;
		}

		public void SetOrganizationDocumentsTab()
		{
			SelectedTabIndex = 2;
		}

        /// <summary>
        /// Когда вкладка не создана, не обновляет фильтры и не показывает данные
        /// </summary>
        internal void ProceedCurrentTab(bool executedFromAllDatabaseModeCommand = false)
        {
            if (SelectedTab != null)
            {
                var contObj = SelectedTab.Content as Control; // получения данных из контента элемента TabItem

                if (contObj != null)
                {
                    // Content shown in a tab is marked as the parent view, as opposed to a child
                    // view embedded elsewhere.
                    var detailsVm = contObj.DataContext as IParentOrChild;

                    if (detailsVm != null)
                    {
                        detailsVm.IsParentView = true;
                    }

                    // In all-database mode the tab's items are only cleared and no filter is
                    // applied; FromBellatorTransition, when set, resets the selector first and is
                    // then consumed.
                    if (AllDatabaseModeOn)
                    {
                        var selectorable = contObj.DataContext as ISelectorable;
                        LastSelectorableVm = selectorable;
                        if (selectorable != null)
                        {
                            if (FromBellatorTransition)
                            {
                                selectorable.SetDefaultSelector();
                                FromBellatorTransition = false;
                            }
                            selectorable.ClearItems();
                        }
                    }
                    else
                    {
                        var selectorable = contObj.DataContext as ISelectorable;
                        LastSelectorableVm = selectorable;

                        // After the all-database command turns the mode off, the filter is applied
                        // to whichever tab is open, whatever its type.
                        if (executedFromAllDatabaseModeCommand)
                        {
                            if (selectorable != null)
                            {
                                if (FromBellatorTransition)
                                {
                                    selectorable.SetDefaultSelector();
                                    FromBellatorTransition = false;
                                }
                                selectorable.ApplyFilter(true, false);
                            }
                        }
                        else if (!(contObj.DataContext is OrganizationsViewModel) && !(contObj.DataContext is BellatorDivisionsViewModel))
                        {

                            if (selectorable != null)
                            {
                                // Guid.Empty stands for "no current organization" throughout the
                                // comparison below.
                                var lastOrg = Guid.Empty;

                                if (((App)Application.Current).CurrentOrganization != null)
                                {
                                    lastOrg = ((App)Application.Current).CurrentOrganization.UidUl;
                                }

                                // The selector is reset only when both organizations are known and
                                // differ; otherwise the filter is applied again. For example, if
                                // the tab was last bound to organization A and B is current, the
                                // selector is reset. With no current organization the filter is
                                // applied, and the stored organization becomes Guid.Empty.
                                if (selectorable.LastBoundedOrganization != Guid.Empty && lastOrg != Guid.Empty
                                    && lastOrg != selectorable.LastBoundedOrganization)
                                {
                                    selectorable.SetDefaultSelector();
                                }
                                else
                                {
                                    selectorable.ApplyFilter(true, false);
                                }

                                selectorable.LastBoundedOrganization = lastOrg;
                            }

                            ClearFilters(contObj);
                        }
                        else if (!selectorable.AlreadyFiltered || FromBellatorTransition)
                        {
                            // The organizations and divisions tabs are filtered only on their
                            // first showing or right after a transition; FromBellatorTransition is
                            // cleared once used.
                            if (FromBellatorTransition)
                            {
                                selectorable.SetDefaultSelector();
                                FromBellatorTransition = false;
                            }
                            selectorable.ApplyFilter(true, false);
                            ClearFilters(contObj);
                        }

                    }
                    // Focus is reset on every tab change that reaches content, whichever branch
                    // ran above.
                    var filterable = contObj.DataContext as IFilterable;

                    if (filterable != null)
                    {
                        filterable.ResetFocus();
                    }
                }
            }
        }

        private static void ClearFilters(Control details)
        {
            var filterableVm = details.DataContext as IFilterable;

            if (filterableVm != null)
            {
                filterableVm.ClearFilters();
            }
        }

        /// <summary>
        /// One-shot flag: the branches that honour it reset the selector and then set it back to
        /// false.
        /// </summary>
        public bool FromBellatorTransition { get; set; }
	}
}
