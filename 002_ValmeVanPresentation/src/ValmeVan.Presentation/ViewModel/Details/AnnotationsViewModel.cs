/*
 * Drives a list of mgo_prim notes for the details panel. ApplyFilter builds a query from the base
 * class's AllEntitiesQuery, narrows it to one owner record and, on a field search, to notes whose
 * prim text contains the filter text. It then replaces EntityItems with the result. The owner
 * comes from the application's current organization when the view is a parent view, and from
 * ParentKey set by the caller otherwise. Two dictionary lists are loaded lazily from MainDict and
 * kept for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Services;
using ValmeVan.Domain.Validation;
using ValmeVan.Domain.Services.Printing;
using GalaSoft.MvvmLight;
using ValmeVan.Presentation.DataContextCommands;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using ValmeVan.Presentation.Classes;
using System.Windows.Controls;
using ValmeVan.Domain.Validation.Entities;
using ValmeVan.Domain.Entities.Validation;
using ValmeVan.Domain.Helpers;
using GalaSoft.MvvmLight.Messaging;
using ValmeVan.Presentation.Messages;
using ValmeVan.Presentation.Services.RapidTest;
using ValmeVan.Presentation.Classes.Collections;
using ValmeVan.Domain.Helpers.Xml;
using ValmeVan.Presentation.ViewModel.Grouping;
using System.Collections.ObjectModel;
using ValmeVan.Presentation.Services.Tabs;


namespace ValmeVan.Presentation.ViewModel.Details
{
    public class AnnotationsViewModel : DetailsBaseViewModel<mgo_prim>
    {
        #region Fields

        private IOrganizationsRepository _orgRepos;
        private IAddressesRepository _addrRepos;
        private IDocumentsRepository _docRepos;
        private IMainDictionary _dicRepos;                  // репозиторий справочников
        private IUvdRepository _uvdRepos;
        private IEmployeesRepository _kliRepos;
        private IWorkersRepository _workRepos;
        private IAnnotationsRepository _annotRepos;

        #endregion
        
        
        #region Properties

        #endregion

        public Guid ParentKey { get; set; }
        public object ParentObject { get; set; }
        public short SelectedNewAddrType { get; set; }

        private List<mgo_slov> _slovTipAdres;
        public List<mgo_slov> SlovTipAdres
        {
            // Loaded on first read from the entries of dictionary 7021 and cached in the instance
            // field, so later changes to MainDict are not picked up by this instance.
            get { return _slovTipAdres ??
                (_slovTipAdres = MainDict.Entities.Where(r => r.nomsl == 7021).ToList()); }
        }

        private List<mgo_slov> _slovStatus;
        public List<mgo_slov> SlovStatus
        {
            get
            {
                // Same lazy caching as SlovTipAdres, for dictionary 7035.
                return _slovStatus ??
                   (_slovStatus = MainDict.Entities.Where(r => r.nomsl == 7035).ToList()); }
        }


        #region Constructors

        /// <summary>
        /// Only annotRepos is handed to the base constructor; the other repositories are just kept
        /// in fields.
        /// </summary>
        public AnnotationsViewModel(
            IOrganizationsRepository orgRepos,
            IAddressesRepository addrRepos,
            IDocumentsRepository docRepos,
            IMainDictionary dicRepos,
            IUvdRepository uvdRepos,
            IEmployeesRepository kliRepos,
            IWorkersRepository workRepos,
            IAnnotationsRepository annotRepos
            )
            : base(annotRepos)
        {
            _orgRepos = orgRepos;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
            _dicRepos = dicRepos;               // репозиторий справочников
            _uvdRepos = uvdRepos;
            _kliRepos = kliRepos;
            _workRepos = workRepos;
            _annotRepos = annotRepos;
        }

        #endregion


        /// <summary>
        /// The base filter runs first with filterAll false, and owner and text scoping are done
        /// here. The final query is enumerated into a new ObservableCollection, so the list shows
        /// changed data only after this is called again.
        /// </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // Применим фильтр по главному полю
            base.ApplyFilter(false);

            // Выбор организации
            var q = AllEntitiesQuery;
            if (IsParentView)   // Если задано свойство Owner, значит мы видим записи только для конкретного юридического лица
            {
                // ParentObject and ParentKey are refreshed from the current organization on each
                // call; when there is none, ParentKey keeps its previous value.
                ParentObject = ((App)App.Current).CurrentOrganization;
                if (ParentObject != null) 
                    ParentKey = ((App)App.Current).CurrentOrganization.UidUl;

                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                {
                    // Without a current organization the a == null condition matches no row, so
                    // the list is empty rather than showing every organization's notes.
                    q = ((App)App.Current).CurrentOrganization != null
                        ? q.Where(i => i.ParentUid == ((App)App.Current).CurrentOrganization.UidUl)
                        : q.Where(a => a == null);
                }
                else
                {
                    // In all-database mode nothing is listed until a field search is requested;
                    // with filterByFields true, notes of every organization are kept.
                    q = filterByFields == false ? q.Where(a => a == null) : q;
                }
            }
            else
            {
                // Outside a parent view, an empty ParentKey selects notes with no ParentUid, and
                // any other key selects only notes under that key.
                q = ParentKey != Guid.Empty
                        ? q.Where(i => i.ParentUid == ParentKey)
                        : q.Where(i => i.ParentUid == null)
                    ;
            }


            // Blank or whitespace filter text adds no condition. Otherwise the match is a
            // substring test, so "abc" keeps a note whose prim is "xabcx".
            if (filterByFields && !string.IsNullOrWhiteSpace(MainFilter.prim))
            {
                q = q.Where(i => i.prim.Contains(MainFilter.prim));
            }

            EntityItems =
                        new ObservableCollection<mgo_prim>(
                        // Какой запрос
                        q
                        );
        }
    }
}
