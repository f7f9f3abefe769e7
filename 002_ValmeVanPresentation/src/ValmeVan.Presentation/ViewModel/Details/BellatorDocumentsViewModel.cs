/*
 * Lists mgo_doc documents for the details panel, scoped to the application's current Uvd record
 * when shown as a parent view, optionally narrowed by the MainFilter fields, and sorted newest
 * first by datedoc. When the FirstSelectedTag selector is active, each document is loaded together
 * with two counts from the results repository, and the counts are written onto the document before
 * listing. CanCreateItem adds to the base rule a requirement that the parent object resolves to a
 * non-empty key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Domain.Services.Services;
using ValmeVan.Presentation.Services.Tabs;
using grid = GalaSoft.MvvmLight.Command;
using ValmeVan.Presentation.DataContextCommands;


namespace ValmeVan.Presentation.ViewModel.Details
{
    public class BellatorDocumentsViewModel : DocumentsBaseViewModel
    {
        #region Fields

        private IResultsRepository _resRepos;
        private IDocumentsRepository _docRepos;
        #endregion

        #region Constructors

        public BellatorDocumentsViewModel(
            IDocumentsRepository docRepos,
            IWorkersRepository workRepos,
            IResultsRepository resRepos,
            IDocPrintService docPrintService
            )
            : base(docRepos, workRepos, docPrintService)
        {
            _docRepos = docRepos;               // документы
            _resRepos = resRepos;               // результаты
        }

        #endregion


        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // Применим фильтр по главному полю
            base.ApplyFilter(false);

            var q = AllEntitiesQuery;

            if (IsParentView)
            {
                // In a parent view the parent is taken from CurrentUvd. Its Guid key is looked up
                // through the same context as the document query.
                ParentObject = ((App)App.Current).CurrentUvd;

                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                {
                    var parentKey = ParentObject.GetGuidKey(Repository.Context);
                    // An empty key gives a condition no document meets, so the list is empty.
                    q = parentKey != Guid.Empty
                            ? q.Where(i => i.ParentUid == parentKey)
                            : q.Where(i => i == null)
                        ;
                }
                else
                {
                    // In all-database mode documents appear only after a field search.
                    q = filterByFields == false ? q.Where(i => i == null) : q;
                }
            }
            if (filterByFields == true)
            {
                if (!String.IsNullOrWhiteSpace(MainFilter.nomdocstr))
                {
                    q = q.Where(i => i.nomdocstr.Contains(MainFilter.nomdocstr));
                }
                if (!String.IsNullOrWhiteSpace(MainFilter.seria))
                {
                    // A "!=" marker turns the series test into an exclusion, and "==" forces
                    // inclusion. For "!=AB", documents whose seria contains "AB" are dropped.
                    // Replace strips the marker wherever it occurs in the text.
                    if (MainFilter.seria.Contains("!="))
                        q = q.Where(i => !i.seria.Contains(MainFilter.seria.Replace("!=", "")));
                    else if (MainFilter.seria.Contains("=="))
                        q = q.Where(i => i.seria.Contains(MainFilter.seria.Replace("==", "")));
                    else
                        q = q.Where(i => i.seria.Contains(MainFilter.seria));
                }
                // A null or zero tipdoc adds no type filter.
                if (MainFilter.tipdoc.GetValueOrDefault() != 0)
                {
                    q = q.Where(i => i.tipdoc == MainFilter.tipdoc);
                }
                // Both date bounds are inclusive.
                if (MainFilter.DateDocFrom != null)
                {
                    q = q.Where(c => c.datedoc >= MainFilter.DateDocFrom);
                }

                if (MainFilter.DateDocTo != null)
                {
                    q = q.Where(c => c.datedoc <= MainFilter.DateDocTo);
                }

            }

            var q2 = new List<mgo_doc>();

            // Points the results repository at the document repository's context, so the counts
            // inside the projection are built against the same context.
            _resRepos.Context = Repository.Context;
            string tag = SelectedSelectorTag;
            switch (tag)
            {
                case "FirstSelectedTag":
                    // eCount is the number of results whose protocol_id equals the document's
                    // uidoc, and eCountNoProcessed is how many of those have IsDocCreated not
                    // true. ToList runs this query first, because the block lambda that copies the
                    // counts onto each document cannot become an expression tree.
                    q2 =
                    q
                        .Select(doc => new
                        {
                            doc = doc,
                            eCount = this._resRepos.Entities.Count(k => k.protocol_id != null && k.protocol_id == doc.uidoc),
                            eCountNoProcessed = this._resRepos.Entities.Count(k => k.protocol_id != null && k.protocol_id == doc.uidoc && k.IsDocCreated != true),
                        })
                        .ToList()
                        .Select(i =>
                        {
                            i.doc.KliCountProt = i.eCount;
                            i.doc.KliCountProtNoProcessed = i.eCountNoProcessed;
                            return i.doc;
                        })
                        .ToList()
                        ;
                    // From here q is an in-memory sequence, so the sorting below also runs in
                    // memory; any other tag value leaves q untouched.
                    q = q2.AsQueryable<mgo_doc>();
                    break;
            }

            q = q.OrderByDescending(i => i.datedoc);

            EntityItems =
                        new ObservableCollection<mgo_doc>(
                        // Какой запрос
                        q
                        );
        }

        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            // Creating is allowed only when the base rule allows it and the parent object has a
            // non-empty key.
            var p = ParentObject.GetGuidKey(Repository.Context);
            return base.CanCreateItem(allowCreateForAdmin) && p != Guid.Empty;
        }
    }

}
