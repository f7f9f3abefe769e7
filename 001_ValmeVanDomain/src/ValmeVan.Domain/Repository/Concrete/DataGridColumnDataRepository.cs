/*
 * Exposes stored mgo_datagrid_column_data records through the inherited CrudRepository operations,
 * adding nothing.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class DataGridColumnDataRepository : CrudRepository<mgo_datagrid_column_data>, IDataGridColumnDataRepository
    {
    }
}
