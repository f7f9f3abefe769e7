/*
 * Keeps the BellatorContext passed to its constructor for this template data source to use.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    public partial class T62DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Readonly, so it is assigned only in the constructor.
        /// </summary>
        private readonly BellatorContext _context;

        public T62DataSource(BellatorContext context)
        {
            _context = context;
        }
    }
}
