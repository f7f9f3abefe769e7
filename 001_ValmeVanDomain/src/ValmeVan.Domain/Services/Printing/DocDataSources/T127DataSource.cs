/*
 * Fills just two name fields from the client entity itself, with no database lookup.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public class T127DataSource : ITemplateDataSource
    {
        private readonly BellatorContext _context;

        public T127DataSource(BellatorContext context)
        {
            _context = context;
        }

        public PrintDataWithTables GetTempladeData(mgo_kli kli)
        {
            PrintDataWithTables data = new PrintDataWithTables();
            // These keys carry a z prefix and are the only values set.
            data.CommonData["zfio"] = kli.GetFIO();
            data.CommonData["ziofam"] = kli.GetIOFam();
            return data;
        }
    }
}
