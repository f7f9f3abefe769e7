/*
 * Builds template print data by copying two name strings from an mgo_kli record into the common
 * data of a new PrintDataWithTables, adding no table rows.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T123DataSource : ITemplateDataSource
    {
        readonly BellatorContext _context;

        public T123DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            // The nested initializer assigns through CommonData's indexer, so CommonData must
            // already be non-null after construction.
            var printData = new PrintDataWithTables
            {
                CommonData =
                {
                    ["zfio"] = kli.GetFIO(),
                    ["ziofam"] = kli.GetIOFam()
                }
            };
            return printData;
        }
    }
}
