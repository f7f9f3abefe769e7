using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IDataGridColumnDataRepository : ICrudRepository<mgo_datagrid_column_data>
    {
    }
}
