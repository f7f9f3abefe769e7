/*
 * Shows the mgo_plata_doc payment rows of a single document, ParentObject. ParentObject must be
 * set before ApplyFilter runs, because the filter reads its uidoc. Two dictionary lists, one
 * sorted by rdescf, are loaded from MainDict on first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.Services.Tabs;
using ValmeVan.Presentation.DataContextCommands;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Windows;
using ValmeVan.Presentation.Classes;
using ValmeVan.Domain.Services.Printing;
using System.Windows.Controls;
using ValmeVan.Domain.Validation.Entities;
using ValmeVan.Domain.Entities.Validation;
using ValmeVan.Domain.Validation;
using ValmeVan.Domain.Helpers;
using GalaSoft.MvvmLight.Messaging;
using ValmeVan.Presentation.Messages;
using ValmeVan.Presentation.Services.RapidTest;
using ValmeVan.Domain.Helpers.Xml;
using ValmeVan.Presentation.ViewModel.Grouping;


namespace ValmeVan.Presentation.ViewModel.Details
{
    public class DocPaymentViewModel : DetailsBaseViewModel<mgo_plata_doc>
    {
        #region Fields

        private IPlataDocsRepository _docPayRepos;
        /// <summary>
        /// Static, so both lists are loaded once and shared by every instance of this view model
        /// for the life of the process.
        /// </summary>
        private static List<mgo_slov> _slovTipDoc;
        private static List<mgo_slov> _slovPrTask;
        #endregion

        public Guid ParentKey { get; set; }
        public mgo_doc ParentObject { get; set; }
            

        #region Properties


        public List<mgo_slov> SlovTipDoc
        {
            get {
                // Entries of dictionary 7003 ordered by rdescf, computed only on the first read by
                // any instance.
                return _slovTipDoc ??
                       (_slovTipDoc =
                           MainDict.Entities.OrderBy(o => o.rdescf).Where(r => r.nomsl == 7003).ToList());
            }
        }
        public List<mgo_slov> SlovPrTask
        {
            get
            {
                // Entries of dictionary 7017, cached the same way.
                return _slovPrTask ?? (_slovPrTask = MainDict.Entities.Where(r => r.nomsl == 7017).ToList());
            }
        }

        #endregion
        
        #region Constructors

        public DocPaymentViewModel(
            IPlataDocsRepository docPayRepos
            )
            : base(docPayRepos)
        {
            _docPayRepos = docPayRepos;         // плательщика документа
        }
        #endregion


        /// <summary>
        /// The base filter runs with filterAll false, then only rows whose uidoc equals the parent
        /// document's uidoc are kept. No field search is applied, even when filterByFields is true.
        /// </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // Применим фильтр по главному полю
            base.ApplyFilter(false);
            RefreshScaleFactor();

            // Выбор организации
            var q = AllEntitiesQuery;
            q = q.Where(i => i.uidoc == ParentObject.uidoc);

            EntityItems =
                        new ObservableCollection<mgo_plata_doc>(
                        // Какой запрос
                        q
                        );
        }
    }

}
