/*
 * Searches streets by name and lists police department records, each labelled with its department
 * name and even and odd house ranges. The full department list, read without a street, is kept in
 * a static cache shared by every instance. A street with a nom_ozom value narrows the query, and
 * an empty result falls back to the full list.
 */
namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Data.Entity;
	using System.Linq;

	using ValmeVan.Domain.Entities;
	using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a StreetsRepository repository.
    /// </summary>
    public class StreetsRepository : CrudRepository<mgo_streets>, IStreetsRepository
    {
        /// <summary>
        /// Filled only by a call with a null street and never cleared here.
        /// </summary>
        private static List<mgo_slstrmom> _allPoliceDepartmentsCache = null;

        public ObservableCollection<mgo_streets> GetStreets(string pattern)
        {
            // Matches the trimmed, lower-cased pattern anywhere in rname, e.g. "  Ab " finds names
            // containing "ab"; grouping by rname keeps one street per name.
            return new ObservableCollection<mgo_streets>(Entities.Where(str => str.rname.ToLower().Contains(pattern.Trim().ToLower()))
                .GroupBy(s => s.rname).ToList()
                .Select(g => g.FirstOrDefault()));
        }

        public IQueryable<mgo_slstrmom> PoliceDepartments
        {
            // Read without tracking, so DepName and FullName set on these objects are not saved by
            // SaveChanges.
            get { return Context.Set<mgo_slstrmom>().AsNoTracking(); }
        }

        public IQueryable<mgo_slvnmo> PoliceDepartmentsNames
        {
            get { return Context.Set<mgo_slvnmo>().AsNoTracking(); }
        }

        public List<mgo_slstrmom> GetPoliceDepartmentsByStreet(mgo_streets street, string streetText = "")
        {
            var nom_ozom = default(int?);
            if (street != null)
            {
                if (street.nom_ozom.HasValue)
                {
                    nom_ozom = street.nom_ozom;
                }
            }

            List<mgo_slstrmom> lst;
            if (_allPoliceDepartmentsCache == null || street != null)
            {
                lst = new List<mgo_slstrmom>();
                // Acts as a join on mo_kod = kodnmo; when nom_ozom is null the second condition is
                // true for every row.
                var query = (from d in PoliceDepartments
                            from n in PoliceDepartmentsNames
                            select new {d, n}).Where(x => x.d.mo_kod == x.n.kodnmo &&
                            (nom_ozom != null ? x.d.nom_ozom == nom_ozom : true));

                foreach (var s in query.Select(x => new { d = x.d, n = x.n }))
                {
                    s.d.DepName = s.n;
                    lst.Add(s.d);
                }

                // When a street yields no departments, the recursive call with a null street
                // returns the cached or freshly built full list.
                if (street == null)
                    _allPoliceDepartmentsCache = lst;
                else if (lst.Count == 0)
                    lst = GetPoliceDepartmentsByStreet(null, street.rname);
            }
            else
            {
                lst = _allPoliceDepartmentsCache;
            }

            // FullName is recomputed on each call, cached objects included, e.g. name2 "X", chet
            // "2-10", nechet "1-9" gives "X | , четн.:2-10, нечетн.:1-9".
            foreach (var dep in lst)
            {
                var depName = dep.DepName;
                var fName = depName != null ? depName.name2 : "";
                if (!string.IsNullOrWhiteSpace(fName))
                    dep.FullName = fName + " | , четн.:" + dep.chet + ", нечетн.:" + dep.nechet;
                else
                    dep.FullName = "";
            }

            // Departments with equal FullName, including all with an empty one, collapse to the
            // first, and the result is sorted by FullName.
            return lst.GroupBy(d => d.FullName).Select(g => g.FirstOrDefault()).OrderBy(d => d.FullName).ToList();
        }
    }
}
