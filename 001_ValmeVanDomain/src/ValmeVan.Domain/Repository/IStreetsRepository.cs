/*
 * Street repository that searches streets by pattern into an observable collection. It exposes the
 * mgo_slstrmom and mgo_slvnmo department tables as queries and lists the departments for a street.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{    
    public interface IStreetsRepository : ICrudRepository<mgo_streets>
    {
        ObservableCollection<mgo_streets> GetStreets(string pattern);

        IQueryable<mgo_slstrmom> PoliceDepartments { get; }
        IQueryable<mgo_slvnmo> PoliceDepartmentsNames { get; }

        List<mgo_slstrmom> GetPoliceDepartmentsByStreet(mgo_streets street, string streetText = "");
    }
}
